internal partial class PlayerState {
    internal byte Fitness;
    internal short Seed;
    internal short CurrentLocation;
    internal short TourNum;
    internal short TrainingSurface;
    internal sbyte Fatigue;
    internal sbyte Morale;
    internal sbyte NbTrainingHour;
    internal sbyte TrainingLoad;
    internal float Confidence;
    internal float Weight;
    internal byte Strength;
    internal byte Speed;
    /// <summary>
    /// Compet, BestRank and Partner each hold two entries. WriteTo and Load walk Compet and
    /// BestRank together by index.
    /// </summary>
    internal TournamentData.CompetitorSlot[] Compet = ArrayFactory.CreateCompetitorSlots(2);
    internal short[] BestRank = new short[2];
    internal short[] Partner = new short[2];

    public PlayerState() {
    }

    /// <summary>
    /// With a mask of several flags, this is true when any one of them is set.
    /// </summary>
    internal bool HasFlag(PlayerState.Flag a) {
        return (byte)((byte)this.flags & (byte)a) != 0;
    }

    /// <summary>
    /// Flags are combined as bytes, so only the low eight bits of a flag value take effect.
    /// </summary>
    internal void Set(PlayerState.Flag a) {
        this.flags = (PlayerState.Flag)(byte)((byte)this.flags | (byte)a);
    }

    internal void ClearFlag(PlayerState.Flag a) {
        this.flags = (PlayerState.Flag)(byte)((byte)this.flags & (byte)~(byte)a);
    }

    /// <summary>
    /// Always reads 0. The setter stores nothing and only asserts that 0 is passed.
    /// </summary>
    internal int CoachNum {
        get {
            return 0;
        }
        set {
            Assert.IsTrue(value == 0, string.Empty);
        }
    }

    /// <summary>
    /// Each bool property below maps to one bit of flags. The getter tests that bit, and setting
    /// true or false sets or clears just that bit.
    /// </summary>
    internal bool Human {
        get {
            return this.HasFlag(PlayerState.Flag.Human);
        }
        set {
            if (value) {
                this.Set(PlayerState.Flag.Human);
            }
            else {
                this.ClearFlag(PlayerState.Flag.Human);
            }
        }
    }

    internal bool Incapacitated {
        get {
            return this.HasFlag(PlayerState.Flag.Incapacitated);
        }
        set {
            if (value) {
                this.Set(PlayerState.Flag.Incapacitated);
            }
            else {
                this.ClearFlag(PlayerState.Flag.Incapacitated);
            }
        }
    }

    internal bool InCoachCenter {
        get {
            return this.HasFlag(PlayerState.Flag.InCoachCenter);
        }
        set {
            if (value) {
                this.Set(PlayerState.Flag.InCoachCenter);
            }
            else {
                this.ClearFlag(PlayerState.Flag.InCoachCenter);
            }
        }
    }

    internal bool Active {
        get {
            return this.HasFlag(PlayerState.Flag.Active);
        }
        set {
            if (value) {
                this.Set(PlayerState.Flag.Active);
            }
            else {
                this.ClearFlag(PlayerState.Flag.Active);
            }
        }
    }

    internal bool YearOff {
        get {
            return this.HasFlag(PlayerState.Flag.YearOff);
        }
        set {
            if (value) {
                this.Set(PlayerState.Flag.YearOff);
            }
            else {
                this.ClearFlag(PlayerState.Flag.YearOff);
            }
        }
    }

    internal bool LastYear {
        get {
            return this.HasFlag(PlayerState.Flag.LastYear);
        }
        set {
            if (value) {
                this.Set(PlayerState.Flag.LastYear);
            }
            else {
                this.ClearFlag(PlayerState.Flag.LastYear);
            }
        }
    }

    internal bool WasHuman {
        get {
            return this.HasFlag(PlayerState.Flag.WasHuman);
        }
        set {
            if (value) {
                this.Set(PlayerState.Flag.WasHuman);
            }
            else {
                this.ClearFlag(PlayerState.Flag.WasHuman);
            }
        }
    }

    public override string ToString() {
        return this.TourNum.ToString();
    }

    /// <summary>
    /// Load reads back exactly this sequence, so any change here must be mirrored there. Apart from
    /// the two competitor slots, the record is 32 bytes: flags and Fitness 2, the two BestRank
    /// values 4, the two partners 4, Seed 2, Fatigue and Morale 2, Confidence 4, CurrentLocation
    /// and TourNum 4, training hours and load 2, Strength and Speed 2, Weight 4, and
    /// TrainingSurface 2.
    /// </summary>
    internal int WriteTo(SaveStream a) {
        a.dup((byte)this.flags);
        a.dup(this.Fitness);
        // For each index the competitor slot is written just before its BestRank, so the two
        // arrays are interleaved in the stream.
        for (int i = 0; i < 2; i++) {
            this.Compet[i].Write(a);
            a.duh(this.BestRank[i]);
        }
        for (int j = 0; j < this.Partner.Length; j++) {
            a.duh(this.Partner[j]);
        }
        a.duh(this.Seed);
        a.duq(this.Fatigue);
        a.duq(this.Morale);
        a.dug(this.Confidence);
        a.duh(this.CurrentLocation);
        a.duh(this.TourNum);
        a.duq(this.NbTrainingHour);
        a.duq(this.TrainingLoad);
        a.dup(this.Strength);
        a.dup(this.Speed);
        a.dug(this.Weight);
        a.duh(this.TrainingSurface);
        return 1;
    }

    /// <summary>
    /// The version b only goes to the competitor slots' Load; the player's own fields are read in
    /// one fixed layout.
    /// </summary>
    internal void Load(SaveStream a, int b) {
        // flags comes back from the raw byte, so every stored bit is restored whether or not the
        // enum names it.
        this.flags = (PlayerState.Flag)a.dty();
        this.Fitness = a.dty();
        for (int i = 0; i < this.Compet.Length; i++) {
            this.Compet[i].Load(a, b);
            this.BestRank[i] = a.dtq();
        }
        for (int j = 0; j < this.Partner.Length; j++) {
            this.Partner[j] = a.dtq();
        }
        this.Seed = a.dtq();
        this.Fatigue = a.dtz();
        this.Morale = a.dtz();
        this.Confidence = a.dtp();
        this.CurrentLocation = a.dtq();
        this.TourNum = a.dtq();
        this.NbTrainingHour = a.dtz();
        this.TrainingLoad = a.dtz();
        this.Strength = a.dty();
        this.Speed = a.dty();
        this.Weight = a.dtp();
        this.TrainingSurface = a.dtq();
    }

    /// <summary>
    /// Position of the first rank entry for tour kind b in competitor slot a.
    /// </summary>
    internal int GetRank(int a, TourKind b) {
        return this.Compet[a].Rank[(int)b][0].Pos;
    }
}
internal partial class MatchState {
    internal short PointsWon;
    internal short Partner;
    internal sbyte LostRound;
    internal int Gain;
    /// <summary>
    /// Points, Pos and Faults are two-by-two arrays, written and read element by element in the
    /// same i, j order.
    /// </summary>
    internal short[][] Points = ArrayUtil.chr<short>(2, 2, true);
    internal short[][] Pos = ArrayUtil.chr<short>(2, 2, true);
    internal sbyte[][] Faults = ArrayUtil.chr<sbyte>(2, 2, true);

    public MatchState() {
    }

    internal void Set(MatchState.ContractFlag a) {
        this.flags = (MatchState.ContractFlag)(byte)((byte)this.flags | (byte)a);
    }

    /// <summary>
    /// The flag is shifted left by the mode's numeric value before the OR, so each mode has its own
    /// copy of the bits. For example, a flag of 1 with a mode of value 2 sets the value 4. Bits
    /// shifted past the eighth are lost in the byte cast.
    /// </summary>
    internal void Set(MatchState.ContractFlag a, SetMode b) {
        this.flags = (MatchState.ContractFlag)(byte)((byte)this.flags | (byte)((byte)a << (int)b));
    }

    internal void Clear(MatchState.ContractFlag a) {
        this.flags = (MatchState.ContractFlag)(byte)((byte)this.flags & (byte)~(byte)a);
    }

    /// <summary>
    /// Clears only the bits of a shifted for mode b, so the same flag stays as it was for the other
    /// modes.
    /// </summary>
    internal void ClearFor(MatchState.ContractFlag a, SetMode b) {
        this.flags = (MatchState.ContractFlag)(byte)((byte)this.flags & (byte)~(byte)((byte)a << (int)b));
    }

    internal bool Has(MatchState.ContractFlag a) {
        return (byte)((byte)this.flags & (byte)a) != 0;
    }

    /// <summary>
    /// Tests the flag at the same shifted position that Set(a, b) uses.
    /// </summary>
    internal bool HasFor(MatchState.ContractFlag a, SetMode b) {
        return (byte)((byte)this.flags & (byte)((byte)a << (int)b)) != 0;
    }

    /// <summary>
    /// Thirty bytes in all: twenty for the four Points, Pos and Faults triples, then PointsWon 2,
    /// Partner 2, flags 1, LostRound 1 and Gain 4.
    /// </summary>
    internal int WriteTo(SaveStream a) {
        for (int i = 0; i < 2; i++) {
            for (int j = 0; j < 2; j++) {
                a.duh(this.Points[i][j]);
                a.duh(this.Pos[i][j]);
                a.duq(this.Faults[i][j]);
            }
        }
        a.duh(this.PointsWon);
        a.duh(this.Partner);
        a.dup((byte)this.flags);
        a.duq(this.LostRound);
        a.duj(this.Gain);
        return 0;
    }

    internal void Load(SaveStream a, int b) {
        for (int i = 0; i < 2; i++) {
            for (int j = 0; j < 2; j++) {
                this.Points[i][j] = a.dtq();
                this.Pos[i][j] = a.dtq();
                this.Faults[i][j] = a.dtz();
            }
        }
        this.PointsWon = a.dtq();
        this.Partner = a.dtq();
        this.flags = (MatchState.ContractFlag)a.dty();
        this.LostRound = a.dtz();
        this.Gain = a.dts();
    }

    /// <summary>
    /// Pos, PointsWon, Partner and LostRound are set to -1 rather than 0, while flags and Gain go
    /// to zero.
    /// </summary>
    internal void Reset() {
        this.flags = default(MatchState.ContractFlag);
        ArrayUtil.cic<short>(this.Points);
        ArrayUtil.Fill2D<short>(this.Pos, (short)(-1));
        ArrayUtil.cic<sbyte>(this.Faults);
        this.PointsWon = -1;
        this.Partner = -1;
        this.LostRound = -1;
        this.Gain = 0;
    }

    /// <summary>
    /// Each row here is filled from the matching row of a through ArrayUtil.cih. This instance
    /// keeps its own arrays rather than taking a's.
    /// </summary>
    internal void CopyFrom(MatchState a) {
        for (int i = 0; i < this.Points.Length; i++) ArrayUtil.cih<short>(this.Points[i], a.Points[i], 0);
        for (int i = 0; i < this.Pos.Length; i++) ArrayUtil.cih<short>(this.Pos[i], a.Pos[i], 0);
        for (int i = 0; i < this.Faults.Length; i++) ArrayUtil.cih<sbyte>(this.Faults[i], a.Faults[i], 0);
        this.PointsWon = a.PointsWon;
        this.Partner = a.Partner;
        this.flags = a.flags;
        this.LostRound = a.LostRound;
        this.Gain = a.Gain;
    }
}
internal class PresetSet {
    internal string Name;
    internal int NbPreset;
    internal bool IsLocked;
    internal float Scale;
    internal float Offset;
    /// <summary>
    /// Two slots, picked by index directly or through Telemetry.Index from a bool.
    /// </summary>
    internal PresetSet.Slot[] Slots = ArrayUtil.chq<PresetSet.Slot>(2, true);

    public PresetSet() {
    }

    /// <summary>
    /// A negative Index marks the slot as unset.
    /// </summary>
    internal bool IsSlotUnset(int a) {
        return this.Slots[a].Index < 0;
    }

    internal bool IsSlotUnsetFor(bool a) {
        return this.IsSlotUnset(Telemetry.Index(a));
    }

    internal class Slot {
        internal int Level;
        internal int Count;
        internal int Index;
        internal int[] Values;
        internal bool Enabled;
        internal Localizer.MatchStat Target;
        internal Localizer.MatchStat[] Targets;

        public Slot() {
        }

        /// <summary>
        /// Values and Targets are copied by reference, so afterwards both slots share the same
        /// arrays, and a change to their contents shows in both.
        /// </summary>
        internal void CopyFrom(PresetSet.Slot a) {
            this.Level = a.Level;
            this.Count = a.Count;
            this.Index = a.Index;
            this.Values = a.Values;
            this.Enabled = a.Enabled;
            this.Target = a.Target;
            this.Targets = a.Targets;
        }
    }
}
