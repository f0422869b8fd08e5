internal partial class PlayerController : ActorBase
{
    /// <summary>
    /// Runs once, before any PlayerController is created or any static member is used, and fills
    /// the static tables below. Because these fields are static, every controller reads the same
    /// arrays and objects, and a write into one of them is seen by all instances. A few values are
    /// derived from fields set earlier in this body (pushLimit from pushBonus, and gfq through gfs
    /// from gfp), so those assignments must keep their order.
    /// </summary>
    static PlayerController()
    {
        // Holds one Facing for each of the first 25 names in gbs, in the same order. The three
        // forehand variants map to Forehand, the three backhand ones to Backhand, and both smashes
        // to Smash. The Slide- and Stretch- rows repeat the forehand/backhand pattern, and the
        // list ends with the two stretch volleys.
        fpw = new Facing[] { Facing.Forehand, Facing.Forehand, Facing.Forehand, Facing.Backhand, Facing.Backhand, Facing.Backhand, Facing.Smash, Facing.Smash, Facing.Service, Facing.VolleyFH, Facing.VolleyBH, Facing.Forehand, Facing.Forehand, Facing.Forehand, Facing.Backhand, Facing.Backhand, Facing.Backhand, Facing.Forehand, Facing.Forehand, Facing.Forehand, Facing.Backhand, Facing.Backhand, Facing.Backhand, Facing.VolleyFH, Facing.VolleyBH };
        // Uses the same 25-position order as fpw but holds Reaction values: forehand rows become
        // Front and Service becomes Serve. Two more entries, Front at index 25 and Other at index
        // 26, make this table two longer than fpw.
        fpx = new Reaction[] { Reaction.Front, Reaction.Front, Reaction.Front, Reaction.Backhand, Reaction.Backhand, Reaction.Backhand, Reaction.Smash, Reaction.Smash, Reaction.Serve, Reaction.VolleyFH, Reaction.VolleyBH, Reaction.Front, Reaction.Front, Reaction.Front, Reaction.Backhand, Reaction.Backhand, Reaction.Backhand, Reaction.Front, Reaction.Front, Reaction.Front, Reaction.Backhand, Reaction.Backhand, Reaction.Backhand, Reaction.VolleyFH, Reaction.VolleyBH, Reaction.Front, Reaction.Other };
        eno = new string[] { "Forehand", "Backhand", "VolleyFH", "VolleyBH", "Service", "Smash", "Form" };
        // StyleBaseCost and StyleSlopeCost each hold nine entries. That is the same length as the
        // other per-style tables below (gcx, gcy, gcz, StyleOffsets, StyleFactors, gdj, gdk, gds,
        // gdt, gdv, gdw, gdx, styleBonus, StyleWeights, StyleGains, gfh and StyleWeights2), so an
        // index that is in range for one of them is in range for all of them.
        StyleBaseCost = new int[] { MaxSpeedGap, MaxSpeedGap, BaseOffset, 100, HalfScale, HalfScale, 200, 125, 225 };
        StyleSlopeCost = new int[] { 200, 175, BaseOffset, 100, HalfScale, MaxSpeedGap, 200, 125, 200 };
        fqa = FixedConst.cyk(MaxSpeedGap);
        fqb = FixedConst.cyk(5);
        fqc = FixedConst.cyk(100);
        fqd = FixedConst.cyk(100);
        ExtraScale = FixedConst.cyk(85);
        fqf = FixedConst.cyk(125);
        fqg = FixedConst.cyk(90);
        // fqh, gdl and ggj are all built from the same argument, DivisorB, and pushLimit further
        // down starts from that value too.
        fqh = FixedConst.cyk(DivisorB);
        // LaneBiasTable gets BaseMultiplier slots and ModifierTable gets 43 slots. Nothing is
        // stored in either array here, so every slot holds the default Fixed value until other
        // code fills it.
        LaneBiasTable = new Fixed[BaseMultiplier];
        ModifierTable = new Fixed[43];
        // WeightTable, fqm and fqn are written out in full. In all three, the first six entries
        // follow the same pattern: a cyk-built value, then two ones, repeated twice.
        WeightTable = new Fixed[] { FixedConst.cyk(DecayRate), (Fixed)1, (Fixed)1, FixedConst.cyk(DecayRate), (Fixed)1, (Fixed)1, FixedConst.cyk(DecayRate), (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)0, (Fixed)0, (Fixed)1, (Fixed)0, (Fixed)0, (Fixed)1, (Fixed)0, (Fixed)0, (Fixed)0, (Fixed)1, (Fixed)0, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)0, (Fixed)0, (Fixed)0, (Fixed)0, (Fixed)0, (Fixed)0, (Fixed)0 };
        fqm = new Fixed[] { FixedConst.cyk(HalfScale), (Fixed)1, (Fixed)1, FixedConst.cyk(HalfScale), (Fixed)1, (Fixed)1, (Fixed)0, (Fixed)0, (Fixed)0, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)0, FixedConst.cyk(HalfScale), (Fixed)0, FixedConst.cyk(HalfScale), FixedConst.cyk(HalfScale), (Fixed)1, (Fixed)0, (Fixed)0, (Fixed)0, FixedConst.cyk(HalfScale), FixedConst.cyk(HalfScale), (Fixed)0, FixedConst.cyk(HalfScale), FixedConst.cyk(HalfScale), FixedConst.cyk(HalfScale), FixedConst.cyk(HalfScale), FixedConst.cyk(HalfScale), (Fixed)0, (Fixed)0, (Fixed)0, (Fixed)0, (Fixed)0, (Fixed)0, (Fixed)0 };
        fqn = new Fixed[] { FixedConst.cyk(HalfScale), (Fixed)1, (Fixed)1, FixedConst.cyk(HalfScale), (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)0, (Fixed)1, (Fixed)0, (Fixed)0, (Fixed)0, (Fixed)0, FixedConst.cyk(HalfScale), (Fixed)0, (Fixed)1, (Fixed)0, (Fixed)0, (Fixed)1, (Fixed)0, (Fixed)0, (Fixed)0, (Fixed)0, (Fixed)0, (Fixed)0, (Fixed)0, (Fixed)0 };
        // PendingEnemy, fqp and ScratchPoint are single objects created once here. Any controller
        // that writes into them changes what every other controller reads from them.
        PendingEnemy = new AthleteStats();
        fqp = new AthleteStats();
        ScratchPoint = new RallyState();
        // Holds ten shot-type names, then "--Max--" at index 10 and "None" at index 11.
        fro = new string[] { "ShortStrike", "Normal", "TopSpin", "ShortAcceleration", "Acceleration", "AttackLob", "DropShot", "Slice", "DefenseLob", "SafeStrike", "--Max--", "None" };
        // Holds ten input entries. Buttons 1, 2 and 3 each appear with AxisId 0, -1 and 1, in that
        // order, and the last entry pairs Button 0 with AxisId 2. SteerTable, ActionTable, gdq and
        // gdr below have the same length of ten.
        gbh = new ControllerInput[] { new ControllerInput(){ Button = 1, AxisId = 0 }, new ControllerInput(){ Button = 1, AxisId = -1 }, new ControllerInput(){ Button = 1, AxisId = 1 }, new ControllerInput(){ Button = 2, AxisId = 0 }, new ControllerInput(){ Button = 2, AxisId = -1 }, new ControllerInput(){ Button = 2, AxisId = 1 }, new ControllerInput(){ Button = 3, AxisId = 0 }, new ControllerInput(){ Button = 3, AxisId = -1 }, new ControllerInput(){ Button = 3, AxisId = 1 }, new ControllerInput(){ Button = 0, AxisId = 2 } };
        // Holds twenty-five rows of three numbers kept as decimal strings, the same row count as
        // the 25-entry fpw and gbw tables. gbn below repeats these values row for row.
        gbl = new string[][] { new string[] { "-60.44", "-27.79", "110.11" }, new string[] { "-37.91", "-16.03", "103.49" }, new string[] { "-64.52", "-23.69", "96.82" }, new string[] { "35.13", "-25.68", "88.16" }, new string[] { "23.73", "-47.56", "95.03" }, new string[] { "39.74", "-39.79", "91.89" }, new string[] { "0.21", "18.08", "236.28" }, new string[] { "35.08", "10.58", "224.31" }, new string[] { "-30.54", "-3.77", "225.94" }, new string[] { "-66.37", "-18.48", "99.49" }, new string[] { "59.28", "-12.82", "93.41" }, new string[] { "-64.38", "-25.69", "77" }, new string[] { "-36.33", "-17.96", "66.13" }, new string[] { "-68.47", "-24.94", "78.5" }, new string[] { "56", "-16.49", "55.45" }, new string[] { "31.67", "-28.77", "61.9" }, new string[] { "56.12", "-33.53", "62.75" }, new string[] { "-92.04", "-4.78", "117.37" }, new string[] { "-5.97", "-28.35", "93.5" }, new string[] { "-6.08", "-28.97", "87.24" }, new string[] { "76.2", "-30.36", "104.52" }, new string[] { "-5.38", "-28.35", "88.6" }, new string[] { "-6.08", "-28.97", "88.56" }, new string[] { "-5.97", "-27.52", "87.2" }, new string[] { "-5.97", "-27.52", "88.16" } };
        // Holds twenty-five rows of three decimal strings, each component between -1 and 1. gbo
        // below repeats these rows exactly.
        gbm = new string[][] { new string[] { "-0.97", "0.18", "-0.14" }, new string[] { "-0.99", "0.16", "-0.06" }, new string[] { "-0.98", "0.11", "-0.18" }, new string[] { "0.98", "-0.17", "0.08" }, new string[] { "0.98", "-0.16", "0.12" }, new string[] { "0.95", "-0.19", "0.26" }, new string[] { "0.13", "0.05", "0.99" }, new string[] { "0.19", "-0.05", "0.98" }, new string[] { "0.03", "0", "1" }, new string[] { "-0.99", "0.11", "0.08" }, new string[] { "0.97", "-0.12", "0.21" }, new string[] { "-0.99", "0.06", "0.13" }, new string[] { "-0.99", "0.03", "-0.1" }, new string[] { "-0.99", "0.1", "0" }, new string[] { "0.99", "0.05", "-0.1" }, new string[] { "0.99", "0.01", "0.11" }, new string[] { "1", "-0.02", "0.01" }, new string[] { "-1", "0.06", "-0.04" }, new string[] { "0.52", "-0.85", "0.12" }, new string[] { "0.52", "-0.85", "0.1" }, new string[] { "0.99", "0.03", "-0.15" }, new string[] { "0.5", "-0.82", "0.27" }, new string[] { "0.5", "-0.82", "0.27" }, new string[] { "0.52", "-0.85", "0.1" }, new string[] { "0.52", "-0.85", "0.1" } };
        gbn = new string[][] { new string[] { "-60.44", "-27.79", "110.11" }, new string[] { "-37.91", "-16.03", "103.49" }, new string[] { "-64.52", "-23.69", "96.82" }, new string[] { "35.13", "-25.68", "88.16" }, new string[] { "23.73", "-47.56", "95.03" }, new string[] { "39.74", "-39.79", "91.89" }, new string[] { "0.21", "18.08", "236.28" }, new string[] { "35.08", "10.58", "224.31" }, new string[] { "-30.54", "-3.77", "225.94" }, new string[] { "-66.37", "-18.48", "99.49" }, new string[] { "59.28", "-12.82", "93.41" }, new string[] { "-64.38", "-25.69", "77" }, new string[] { "-36.33", "-17.96", "66.13" }, new string[] { "-68.47", "-24.94", "78.5" }, new string[] { "56", "-16.49", "55.45" }, new string[] { "31.67", "-28.77", "61.9" }, new string[] { "56.12", "-33.53", "62.75" }, new string[] { "-92.04", "-4.78", "117.37" }, new string[] { "-5.97", "-28.35", "93.5" }, new string[] { "-6.08", "-28.97", "87.24" }, new string[] { "76.2", "-30.36", "104.52" }, new string[] { "-5.38", "-28.35", "88.6" }, new string[] { "-6.08", "-28.97", "88.56" }, new string[] { "-5.97", "-27.52", "87.2" }, new string[] { "-5.97", "-27.52", "88.16" } };
        gbo = new string[][] { new string[] { "-0.97", "0.18", "-0.14" }, new string[] { "-0.99", "0.16", "-0.06" }, new string[] { "-0.98", "0.11", "-0.18" }, new string[] { "0.98", "-0.17", "0.08" }, new string[] { "0.98", "-0.16", "0.12" }, new string[] { "0.95", "-0.19", "0.26" }, new string[] { "0.13", "0.05", "0.99" }, new string[] { "0.19", "-0.05", "0.98" }, new string[] { "0.03", "0", "1" }, new string[] { "-0.99", "0.11", "0.08" }, new string[] { "0.97", "-0.12", "0.21" }, new string[] { "-0.99", "0.06", "0.13" }, new string[] { "-0.99", "0.03", "-0.1" }, new string[] { "-0.99", "0.1", "0" }, new string[] { "0.99", "0.05", "-0.1" }, new string[] { "0.99", "0.01", "0.11" }, new string[] { "1", "-0.02", "0.01" }, new string[] { "-1", "0.06", "-0.04" }, new string[] { "0.52", "-0.85", "0.12" }, new string[] { "0.52", "-0.85", "0.1" }, new string[] { "0.99", "0.03", "-0.15" }, new string[] { "0.5", "-0.82", "0.27" }, new string[] { "0.5", "-0.82", "0.27" }, new string[] { "0.52", "-0.85", "0.1" }, new string[] { "0.52", "-0.85", "0.1" } };
        // gbp, gbq and, further down, gct are separate AnimationTrack instances, each created once
        // and shared by every controller.
        gbp = new AnimationTrack();
        gbq = new AnimationTrack();
        // Holds 82 animation names. The first 25 line up by index with fpw, gbw and gbv. The next
        // 25 are the "_Acc" variants in the same stroke order, with null in the slots of the Slice
        // strokes and of Service, so code indexing this table has to allow for null. After them
        // come the waiting, movement, reaction, judge and crowd names.
        gbs = new string[] { "Forehand", "Forehand-2H", "Forehand-Slice", "Backhand-1H", "Backhand-2H", "Backhand-Slice", "Smash", "SmashBH", "Service", "VolleyFH", "VolleyBH", "Slide-Forehand", "Slide-Forehand-2H", "Slide-Forehand-Slice", "Slide-Backhand-1H", "Slide-Backhand-2H", "Slide-Backhand-Slice", "Stretch-Forehand", "Stretch-Forehand-2H", "Stretch-Forehand-Slice", "Stretch-Backhand-1H", "Stretch-Backhand-2H", "Stretch-Backhand-Slice", "Stretch-VolleyFH", "Stretch-VolleyBH", "Forehand_Acc", "Forehand-2H_Acc", null, "Backhand-1H_Acc", "Backhand-2H_Acc", null, "Smash_Acc", "SmashBH_Acc", null, "VolleyFH_Acc", "VolleyBH_Acc", "Slide-Forehand_Acc", "Slide-Forehand-2H_Acc", null, "Slide-Backhand-1H_Acc", "Slide-Backhand-2H_Acc", null, "Stretch-Forehand_Acc", "Stretch-Forehand-2H_Acc", null, "Stretch-Backhand-1H_Acc", "Stretch-Backhand-2H_Acc", null, "Stretch-VolleyFH_Acc", "Stretch-VolleyBH_Acc", "Waiting", "ServiceWaiting", "ReturnWaiting", "ReturnWaiting&FlipR", "MoveLeft", "MoveRight", "MoveForward", "MoveBackward", "Idle", "ThrowRacquet", "HitRacket", "Stupid", "Applause", "RagingFist", "CheerFist", "CheerJump", "Sorry", "Victory", "VictoryGreat", "JudgeDown", "JudgeGoDown", "JudgeGoUp", "JudgeIn", "JudgeOutLeft", "JudgeOutRight", "JudgeChairGoDown", "JudgeChairGoUp", "JudgeChairIn", "JudgeChairOutLeft", "JudgeChairOutRight", "CrowdApplause", "CrowdIdle" };
        // Holds fifty flags in the order of the first fifty gbs names. A flag is true exactly at
        // the two-handed "-2H" names, including their Slide-, Stretch- and _Acc forms, and false
        // everywhere else, including the null slots.
        gbu = new bool[] { false, true, false, false, true, false, false, false, false, false, false, false, true, false, false, true, false, false, true, false, false, true, false, false, false, false, true, false, false, true, false, false, false, false, false, false, false, true, false, false, true, false, false, true, false, false, true, false, false, false };
        // Holds twenty-five flags in fpw's order: false for the eleven plain strokes at indices 0
        // to 10, and true for the fourteen Slide- and Stretch- entries at indices 11 to 24.
        gbv = new bool[] { false, false, false, false, false, false, false, false, false, false, false, true, true, true, true, true, true, true, true, true, true, true, true, true, true };
        // Holds one MotionGroup per fpw position. Smash, service and volley rows map to None, and
        // the Slide- rows copy the six plain groups. Among the Stretch- rows only the two-handed
        // and slice ones get a group; Stretch-Forehand, Stretch-Backhand-1H and both stretch
        // volleys map to None.
        gbw = new PlayerController.MotionGroup[] { PlayerController.MotionGroup.Forehand, PlayerController.MotionGroup.Forehand2H, PlayerController.MotionGroup.ForehandSlice, PlayerController.MotionGroup.Backhand, PlayerController.MotionGroup.Backhand2H, PlayerController.MotionGroup.BackhandSlice, PlayerController.MotionGroup.None, PlayerController.MotionGroup.None, PlayerController.MotionGroup.None, PlayerController.MotionGroup.None, PlayerController.MotionGroup.None, PlayerController.MotionGroup.Forehand, PlayerController.MotionGroup.Forehand2H, PlayerController.MotionGroup.ForehandSlice, PlayerController.MotionGroup.Backhand, PlayerController.MotionGroup.Backhand2H, PlayerController.MotionGroup.BackhandSlice, PlayerController.MotionGroup.None, PlayerController.MotionGroup.Forehand2H, PlayerController.MotionGroup.ForehandSlice, PlayerController.MotionGroup.None, PlayerController.MotionGroup.Backhand2H, PlayerController.MotionGroup.BackhandSlice, PlayerController.MotionGroup.None, PlayerController.MotionGroup.None };
        // Forehand and Forehand-2H share ShotStat.Forehand but carry different labels, and the
        // same holds for the two topspin backhands, so Label cannot be derived from Index. Near
        // the end, MaxServe, two MaxReturn entries and MaxIdle are followed by ten reaction stats
        // (ThrowRacquet through VictoryGreat) whose Label is null. A null Label therefore does not
        // imply ShotStat.None.
        gbx = new PlayerController.AnimationLimit[] { new PlayerController.AnimationLimit(){ Index = ShotStat.Forehand, Label = "MaxForehand" }, new PlayerController.AnimationLimit(){ Index = ShotStat.Forehand, Label = "MaxForehand_2H" }, new PlayerController.AnimationLimit(){ Index = ShotStat.ForehandSlice, Label = "MaxForehand_Slice" }, new PlayerController.AnimationLimit(){ Index = ShotStat.Backhand, Label = "MaxBackhand" }, new PlayerController.AnimationLimit(){ Index = ShotStat.Backhand, Label = "MaxBackhand_2H" }, new PlayerController.AnimationLimit(){ Index = ShotStat.BackhandSlice, Label = "MaxBackhand_Slice" }, new PlayerController.AnimationLimit(){ Index = ShotStat.SmashFH, Label = "MaxSmashFH" }, new PlayerController.AnimationLimit(){ Index = ShotStat.SmashBH, Label = "MaxSmashBH" }, new PlayerController.AnimationLimit(){ Index = ShotStat.Service, Label = "MaxServe" }, new PlayerController.AnimationLimit(){ Index = ShotStat.VolleyFH, Label = "MaxVolleyFH" }, new PlayerController.AnimationLimit(){ Index = ShotStat.VolleyBH, Label = "MaxVolleyBH" }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.Service, Label = "MaxServe" }, new PlayerController.AnimationLimit(){ Index = ShotStat.Return, Label = "MaxReturn" }, new PlayerController.AnimationLimit(){ Index = ShotStat.Return, Label = "MaxReturn" }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.None, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.Idle, Label = "MaxIdle" }, new PlayerController.AnimationLimit(){ Index = ShotStat.ThrowRacquet, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.HitRacket, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.Stupid, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.Applause, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.RagingFist, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.CheerFist, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.CheerJump, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.Sorry, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.Victory, Label = null }, new PlayerController.AnimationLimit(){ Index = ShotStat.VictoryGreat, Label = null } };
        // Has 69 slots, the number of gbs names that come before the first Judge entry. Each slot
        // starts as a null inner array until other code assigns it.
        gcd = new CAnimList[69][];
        // Each bone entry has a name, a Rank of 0, 1 or 2, and a Score between 0 and 1. Only the
        // two clavicle entries set IsBest to true; every other entry keeps false.
        gce = new PlayerController.BoneInfo[] { new PlayerController.BoneInfo(){ Title = "Base", Rank = 2, Score = 1f }, new PlayerController.BoneInfo(){ Title = "Pelvis", Rank = 0, Score = 0f }, new PlayerController.BoneInfo(){ Title = "HandL", Rank = 0, Score = 0.5f }, new PlayerController.BoneInfo(){ Title = "HandR", Rank = 0, Score = 0.5f }, new PlayerController.BoneInfo(){ Title = "Racket", Rank = 1, Score = 0f }, new PlayerController.BoneInfo(){ Title = "RacketVisible", Rank = 2, Score = 0f }, new PlayerController.BoneInfo(){ Title = "RacketVisiMesh", Rank = 2, Score = 0f }, new PlayerController.BoneInfo(){ Title = "Neck", Rank = 0, Score = 0.8f }, new PlayerController.BoneInfo(){ Title = "Head", Rank = 0, Score = 0.4f }, new PlayerController.BoneInfo(){ Title = "Finger0L", Rank = 0, Score = 0.5f }, new PlayerController.BoneInfo(){ Title = "Finger1L", Rank = 0, Score = 0.5f }, new PlayerController.BoneInfo(){ Title = "Finger0R", Rank = 0, Score = 0.5f }, new PlayerController.BoneInfo(){ Title = "Finger1R", Rank = 0, Score = 0.5f }, new PlayerController.BoneInfo(){ Title = "FootL", Rank = 1, Score = 0.5f }, new PlayerController.BoneInfo(){ Title = "FootR", Rank = 1, Score = 0.5f }, new PlayerController.BoneInfo(){ Title = "ToeL", Rank = 1, Score = 0.5f }, new PlayerController.BoneInfo(){ Title = "ToeR", Rank = 1, Score = 0.5f }, new PlayerController.BoneInfo(){ Title = "UpperArmL", Rank = 0, Score = 0f }, new PlayerController.BoneInfo(){ Title = "UpperArmR", Rank = 0, Score = 0f }, new PlayerController.BoneInfo(){ Title = "ClavicleL", Rank = 2, Score = 0f, IsBest = true }, new PlayerController.BoneInfo(){ Title = "ClavicleR", Rank = 2, Score = 0f, IsBest = true } };
        gci = null;
        gcj = FixedConst.cyk(80);
        // Holds seven rows of BalanceConfig values, with two to four members per row. The third
        // row starts with a value cast from an integer rather than a named member. gcl below has
        // the same length of seven.
        gck = new BalanceConfig[][]{new BalanceConfig[]{BalanceConfig.eek, BalanceConfig.eel, BalanceConfig.eem}, new BalanceConfig[]{BalanceConfig.een, BalanceConfig.eeo, BalanceConfig.eep}, new BalanceConfig[]{(BalanceConfig)14, BalanceConfig.eey}, new BalanceConfig[]{BalanceConfig.eex, BalanceConfig.eey}, new BalanceConfig[]{BalanceConfig.eeq, BalanceConfig.eer, BalanceConfig.ees}, new BalanceConfig[]{BalanceConfig.yb, BalanceConfig.eey}, new BalanceConfig[]{BalanceConfig.efa, BalanceConfig.efc, BalanceConfig.efb, BalanceConfig.efd}};
        gcl = new float[]{3f, 3f, 1.5f, 1.5f, 3f, 1.5f, 1.5f};
        // pushLimit is cyk(DivisorB) minus pushBonus, so pushBonus must be assigned first. Raising
        // pushBonus lowers pushLimit by the same amount, and the two always sum to cyk(DivisorB).
        pushBonus = FixedConst.cyk(5);
        pushLimit = FixedConst.cyk(DivisorB) - pushBonus;
        // strideTableA, strideTableB, kickTableA and kickTableB each hold seven cyk-built values.
        strideTableA = new Fixed[] { FixedConst.cyk(120), FixedConst.cyk(100), FixedConst.cyk(100), FixedConst.cyk(75), FixedConst.cyk(HalfScale), FixedConst.cyk(33), FixedConst.cyk(DivisorB) };
        strideTableB = new Fixed[] { FixedConst.cyk(BaseMultiplier), FixedConst.cyk(35), FixedConst.cyk(HalfScale), FixedConst.cyk(100), FixedConst.cyk(BaseOffset), FixedConst.cyk(200), FixedConst.cyk(300) };
        kickTableA = new Fixed[] { FixedConst.cyk(160), FixedConst.cyk(90), FixedConst.cyk(75), FixedConst.cyk(70), FixedConst.cyk(75), FixedConst.cyk(80), FixedConst.cyk(85) };
        kickTableB = new Fixed[] { FixedConst.cyk(130), FixedConst.cyk(175), FixedConst.cyk(180), FixedConst.cyk(BaseOffset), FixedConst.cyk(125), FixedConst.cyk(115), FixedConst.cyk(105) };
        // Holds two rows of four values. The first row uses cyk, and its last entry is cyi(1)
        // divided by 3000. The second row uses cym throughout, so the two rows are not built by
        // the same conversion.
        effectTables = new Fixed[][]{new Fixed[] { FixedConst.cyk(35), FixedConst.cyk(70), FixedConst.cyk(HalfScale), FixedConst.cyi(1) / 3000 }, new Fixed[] { FixedConst.cym(LastStatIndex), FixedConst.cym(100), FixedConst.cym(HalfScale), FixedConst.cym(0) }};
        fatigueFloor = FixedConst.cyk(-10);
        gct = new AnimationTrack();
        gcu = FixedConst.cyk(350);
        // gcx, gcy and gcz are nine-entry tables read with the same style index as StyleBaseCost.
        gcx = new int[] { 8, 8, 6, 5, 2, 8, 8, 6, 8 };
        gcy = new int[] { 2, 2, 4, 5, 8, 8, 2, 4, 2 };
        gcz = new int[] { 225, 175, 160, BaseOffset, 140, BaseOffset, 200, 170, 225 };
        // Holds seven members taken from the gck rows: eek, eem, een and eep from the first two
        // rows, and efa, efc and efd from the last row.
        gda = new BalanceConfig[] { BalanceConfig.eek, BalanceConfig.een, BalanceConfig.efa, BalanceConfig.efc, BalanceConfig.efd, BalanceConfig.eem, BalanceConfig.eep };
        // Holds eight values, one longer than the seven-entry tables and one shorter than the
        // style tables: four plain ones, then cyk(75) and three cyk(HalfScale).
        gdb = new Fixed[] { (Fixed)1, (Fixed)1, (Fixed)1, (Fixed)1, FixedConst.cyk(75), FixedConst.cyk(HalfScale), FixedConst.cyk(HalfScale), FixedConst.cyk(HalfScale) };
        PenaltyStep = FixedConst.cyk(BaseMultiplier);
        gdd = FixedConst.cyk(20);
        StrategyBuffer = ArrayUtil.chr<int>(2, 18, true);
        // StyleOffsets, StyleFactors, gdj and gdk are further nine-entry tables on the same index
        // as StyleBaseCost.
        StyleOffsets = new int[] { 5, 140, 90, 80, 60, DecayRate, 95, 70, 20 };
        // Holds seven cym-built values, starting at cym(0). Entries 2 and 3 are equal.
        LevelFactors = new Fixed[] { FixedConst.cym(0), FixedConst.cym(100), FixedConst.cym(175), FixedConst.cym(175), FixedConst.cym(200), FixedConst.cym(225), FixedConst.cym(MaxSpeedGap) };
        StyleFactors = new int[] { 1, 1, 2, 2, 3, 2, 1, 2, 1 };
        gdj = new int[] { BaseMultiplier, BaseMultiplier, 8, 6, 4, 4, BaseMultiplier, 6, BaseMultiplier };
        gdk = new int[] { 2, 2, 4, 4, 8, 8, 2, 6, 2 };
        gdl = FixedConst.cyk(DivisorB);
        BaseOffset2 = FixedConst.cyk(500);
        // SteerTable repeats -1, 0, 1 three times and ends with 0. ActionTable gives 1, 3 and 2 to
        // its three groups of three and 0 to the last entry. Both share gbh's layout of three
        // groups of three plus one final entry.
        SteerTable = new int[] { -1, 0, 1, -1, 0, 1, -1, 0, 1, 0 };
        ActionTable = new byte[] { 1, 1, 1, 3, 3, 3, 2, 2, 2, 0 };
        // gdq and gdr differ only at index 0 (Default against Push) and index 3 (Push against
        // Drive), and both end with two None entries.
        gdq = new ActionKind[] { ActionKind.Default, ActionKind.Lift, ActionKind.Default, ActionKind.Push, ActionKind.Default, ActionKind.Cut, ActionKind.Lift, ActionKind.Lob, ActionKind.None, ActionKind.None };
        gdr = new ActionKind[] { ActionKind.Push, ActionKind.Lift, ActionKind.Default, ActionKind.Drive, ActionKind.Default, ActionKind.Cut, ActionKind.Lift, ActionKind.Lob, ActionKind.None, ActionKind.None };
        // gds, gdt, gdv, gdw, gdx and styleBonus each hold nine entries. Every gdw value is zero
        // or negative, and styleBonus is the only one of these int tables with a negative first
        // entry.
        gds = new int[] { 1, 3, 2, 2, 2, 1, 3, 2, 1 };
        gdt = new Fixed[] { FixedConst.cyk(MaxSpeedGap), FixedConst.cyk(300), FixedConst.cyk(500), FixedConst.cyk(600), FixedConst.cyk(800), FixedConst.cyk(500), FixedConst.cyk(300), FixedConst.cyk(550), FixedConst.cyk(275) };
        // Holds four rows of seven values each, the same width as the stride and kick tables.
        gdu = new Fixed[][]{new Fixed[] { FixedConst.cyk(-10), FixedConst.cyk(BaseMultiplier), FixedConst.cyk(20), FixedConst.cyk(DivisorB), FixedConst.cyk(DivisorB), FixedConst.cyk(20), FixedConst.cyk(BonusRate) }, new Fixed[] { FixedConst.cyk(BaseMultiplier), FixedConst.cyk(20), FixedConst.cyk(DecayRate), FixedConst.cyk(35), FixedConst.cyk(35), FixedConst.cyk(40), FixedConst.cyk(AimLimitRatio) }, new Fixed[] { FixedConst.cyk(-10), FixedConst.cyk(0), FixedConst.cyk(BonusRate), FixedConst.cyk(DecayRate), FixedConst.cyk(HalfScale), FixedConst.cyk(55), FixedConst.cyk(60) }, new Fixed[] { FixedConst.cyk(0), FixedConst.cyk(BaseMultiplier), FixedConst.cyk(BonusRate), FixedConst.cyk(BonusRate), FixedConst.cyk(20), FixedConst.cyk(BonusRate), FixedConst.cyk(BaseMultiplier) }};
        gdv = new int[] { 7, 9, 7, 6, 5, 4, 8, 8, 8 };
        gdw = new int[] { -4, 0, 0, -2, -1, 0, -2, -1, -3 };
        gdx = new int[] { HalfScale, 60, HalfScale, 40, DecayRate, 20, HalfScale, HalfScale, 75 };
        styleBonus = new int[] { -1, 3, 2, 1, 0, 0, 2, 1, 1 };
        StyleWeights = new Fixed[] { FixedConst.cyk(90), FixedConst.cyk(110), FixedConst.cyk(120), FixedConst.cyk(160), FixedConst.cyk(200), FixedConst.cyk(115), FixedConst.cyk(105), FixedConst.cyk(140), FixedConst.cyk(100) };
        StyleGains = new Fixed[] { FixedConst.cyk(35), FixedConst.cyk(HalfScale), FixedConst.cyk(75), FixedConst.cyk(90), FixedConst.cyk(120), FixedConst.cyk(70), FixedConst.cyk(AimLimitRatio), FixedConst.cyk(80), FixedConst.cyk(40) };
        NeutralSteer = FixedConst.cyk(65);
        // gec and ged each hold nine rows of three cym-built values, matching the nine-entry style
        // tables in row count.
        gec = new Fixed[][]{new Fixed[] { FixedConst.cym(0), FixedConst.cym(0), FixedConst.cym(20) }, new Fixed[] { FixedConst.cym(0), FixedConst.cym(BaseMultiplier), FixedConst.cym(HalfScale) }, new Fixed[] { FixedConst.cym(0), FixedConst.cym(DecayRate), FixedConst.cym(100) }, new Fixed[] { FixedConst.cym(HalfScale), FixedConst.cym(100), FixedConst.cym(MaxSpeedGap) }, new Fixed[] { FixedConst.cym(100), FixedConst.cym(205), FixedConst.cym(750) }, new Fixed[] { FixedConst.cym(DivisorB), FixedConst.cym(HalfScale), FixedConst.cym(200) }, new Fixed[] { FixedConst.cym(0), FixedConst.cym(5), FixedConst.cym(40) }, new Fixed[] { FixedConst.cym(DivisorB), FixedConst.cym(70), FixedConst.cym(200) }, new Fixed[] { FixedConst.cym(0), FixedConst.cym(0), FixedConst.cym(DecayRate) }};
        ged = new Fixed[][]{new Fixed[] { FixedConst.cym(0), FixedConst.cym(5), FixedConst.cym(40) }, new Fixed[] { FixedConst.cym(0), FixedConst.cym(DecayRate), FixedConst.cym(100) }, new Fixed[] { FixedConst.cym(DivisorB), FixedConst.cym(75), FixedConst.cym(BaseOffset) }, new Fixed[] { FixedConst.cym(HalfScale), FixedConst.cym(MaxSpeedGap), FixedConst.cym(750) }, new Fixed[] { FixedConst.cym(100), FixedConst.cym(1000), FixedConst.cym(1000) }, new Fixed[] { FixedConst.cym(DivisorB), FixedConst.cym(BaseOffset), FixedConst.cym(300) }, new Fixed[] { FixedConst.cym(0), FixedConst.cym(20), FixedConst.cym(75) }, new Fixed[] { FixedConst.cym(35), FixedConst.cym(BaseOffset), FixedConst.cym(300) }, new Fixed[] { FixedConst.cym(0), FixedConst.cym(BaseMultiplier), FixedConst.cym(60) }};
        // Holds two rows of seven cyk-built values.
        gee = new Fixed[][]{new Fixed[] { FixedConst.cyk(5), FixedConst.cyk(20), FixedConst.cyk(35), FixedConst.cyk(100), FixedConst.cyk(200), FixedConst.cyk(300), FixedConst.cyk(400) }, new Fixed[] { FixedConst.cyk(BaseMultiplier), FixedConst.cyk(DecayRate), FixedConst.cyk(AimLimitRatio), FixedConst.cyk(BaseOffset), FixedConst.cyk(MaxSpeedGap), FixedConst.cyk(350), FixedConst.cyk(500) }};
        // Has three ArmState slots, created empty here.
        gef = new PlayerController.ArmState[3];
        // Holds the world up direction (0, 1, 0), the same value as UnityEngine.Vector3.up.
        defaultAxis = new UnityEngine.Vector3(0f, 1f, 0f);
        // Holds eight transform names for a chain that starts at "Pelvis-AHR-SweetSpot" and ends
        // at "SweetSpot".
        gej = new string[] { "Pelvis-AHR-SweetSpot", "Spine", "Spine1", "Spine2", "Forearm", "Hand", "Racket", "SweetSpot" };
        ger = false;
        gfh = new Fixed[] { FixedConst.cyk(0), FixedConst.cyk(0), FixedConst.cyk(55), FixedConst.cyk(80), FixedConst.cyk(100), FixedConst.cyk(65), FixedConst.cyk(0), FixedConst.cyk(60), FixedConst.cyk(0) };
        // MaxY and MaxX hold three entries each, and both rise by the same argument step of 40
        // (140, 180, 220 and 90, 130, 170).
        MaxY = new Fixed[] { FixedConst.cyk(140), FixedConst.cyk(180), FixedConst.cyk(220) };
        MaxX = new Fixed[] { FixedConst.cyk(90), FixedConst.cyk(130), FixedConst.cyk(170) };
        // Holds a 3×3 grid of commands. The first row fires 1 with Remaining 0, 1 and -1; the
        // second fires 2 with 0, 1 and 0; the third fires 2 with 0, -1 and 0.
        gfk = new PlayerController.StrokeCommand[][]{new PlayerController.StrokeCommand[] { new PlayerController.StrokeCommand(){ Fire = 1, Remaining = 0 }, new PlayerController.StrokeCommand(){ Fire = 1, Remaining = 1 }, new PlayerController.StrokeCommand(){ Fire = 1, Remaining = -1 } }, new PlayerController.StrokeCommand[] { new PlayerController.StrokeCommand(){ Fire = 2, Remaining = 0 }, new PlayerController.StrokeCommand(){ Fire = 2, Remaining = 1 }, new PlayerController.StrokeCommand(){ Fire = 2, Remaining = 0 } }, new PlayerController.StrokeCommand[] { new PlayerController.StrokeCommand(){ Fire = 2, Remaining = 0 }, new PlayerController.StrokeCommand(){ Fire = 2, Remaining = -1 }, new PlayerController.StrokeCommand(){ Fire = 2, Remaining = 0 } }};
        Ceiling2 = (Fixed)4;
        gfp = FixedConst.cyk(60);
        // gfq, gfr and gfs all derive from gfp and must follow it. gfr is twice gfp, gfq is gfp
        // divided by BonusRate, and gfs is gfr minus gfq. For example, with BonusRate 4, gfs =
        // 2·gfp − gfp/4 = 1.75·gfp.
        gfq = gfp / BonusRate;
        gfr = gfp * 2;
        gfs = gfr - gfq;
        // Holds three rows of three floats, with every component between 0 and 1.
        gft = new float[][]{new float[] { 0f, 1f, 0f }, new float[] { 1f, 0.627451f, 0f }, new float[] { 1f, 0f, 0f }};
        // StyleWeights2 is another nine-entry style table; its entries at indices 1 and 2 are
        // cyk(0).
        StyleWeights2 = new Fixed[] { FixedConst.cyk(125), FixedConst.cyk(0), FixedConst.cyk(0), FixedConst.cyk(DivisorB), FixedConst.cyk(HalfScale), FixedConst.cyk(BaseOffset), FixedConst.cyk(HalfScale), FixedConst.cyk(DivisorB), FixedConst.cyk(125) };
        gfv = FixedConst.cyk(20);
        gfw = FixedConst.cyk(33);
        // Corners and Normals have four slots each, and Probes, Overlap and Separation have two.
        // All are allocated once and shared, so two controllers using them at the same time would
        // overwrite each other's values.
        Corners = new Point3[4];
        Normals = new Point3[4];
        Probes = new Point3[2];
        Overlap = new int[2];
        Separation = new Fixed[2];
        ggc = new PhysicsBody();
        // ggd, gge and ggf are two-element PlayerState arrays from ArrayUtil.chq. ggg, ggh and ggi
        // below are single shared PlayerState objects.
        ggd = ArrayUtil.chq<ActorState.PlayerState>(2, true);
        gge = ArrayUtil.chq<ActorState.PlayerState>(2, true);
        ggf = ArrayUtil.chq<ActorState.PlayerState>(2, true);
        ggg = new ActorState.PlayerState();
        ggh = new ActorState.PlayerState();
        ggi = new ActorState.PlayerState();
        ggj = FixedConst.cyk(DivisorB);
    }
    internal partial class SpeedSegment
    {
        /// <summary>
        /// Set by SolveTrajectory to 100 * Acceleration / 6. It is the divisor in the Offset,
        /// Curvature and SolvedQ formulas, which only run when Acceleration is not zero.
        /// </summary>
        internal Fixed CubicLeading;
        /// <summary>
        /// Set to 100 * Drift / 2. The second assignment happens after Drift has been rescaled, so
        /// the final value reflects the scaled Drift, not the one the caller supplied.
        /// </summary>
        internal Fixed LinearTerm;
        /// <summary>
        /// Set to 100 * Drift2. SolveTrajectory never changes Drift2, so this depends only on the
        /// caller's value.
        /// </summary>
        internal Fixed LinearCoeff;
        /// <summary>
        /// Set to −LinearTerm / (3 · CubicLeading), or to 0 when Acceleration ends up at zero.
        /// </summary>
        internal Fixed Offset;
        /// <summary>
        /// Set to LinearCoeff / CubicLeading minus a third of cwt(LinearTerm / CubicLeading), or to
        /// 1000 when Acceleration ends up at zero.
        /// </summary>
        internal Fixed Curvature;
        internal Fixed SolvedQ;
        /// <summary>
        /// RangeMin and RangeMax bound the interval [0, Time], widened by Time &gt;&gt; 5 at each
        /// end.
        /// </summary>
        internal Fixed RangeMin;
        internal Fixed RangeMax;
        /// <summary>
        /// Set to RestDistance divided by (Position(Time) − Drift2), or to 1 when that difference
        /// converts to false.
        /// </summary>
        internal Fixed Scale;
        /// <summary>
        /// An input read by SolveTrajectory and multiplied there by ratio, so a second solve starts
        /// from the rescaled value rather than the caller's. ResetState clears it.
        /// </summary>
        internal Fixed Drift;
        /// <summary>
        /// Written by SolveTrajectory from the target, Drift and Time, then scaled together with
        /// Drift. It is set to zero when its cwo falls below cyk(BaseMultiplier).
        /// </summary>
        internal Fixed Acceleration;
        /// <summary>
        /// Precondition: must be non-zero. SolveTrajectory divides by it, and both branches of
        /// ComputeLaunchSpeed divide by Time or by cwt(Time).
        /// </summary>
        internal Fixed Time;
        /// <summary>
        /// The distance the solve must reach. The first assertion in SolveTrajectory requires
        /// Force(Time) to land within cyk(1) of it.
        /// </summary>
        internal Fixed Dist;
        /// <summary>
        /// Written only by ComputeLaunchSpeed; SolveTrajectory neither reads nor writes it.
        /// </summary>
        internal Fixed Acceleration2;
        /// <summary>
        /// Cleared by ResetState. Its bool conversion selects the branch in ComputeLaunchSpeed, and
        /// SolveTrajectory uses it for Scale and for the second end-speed assertion.
        /// </summary>
        internal Fixed RestDistance;
        /// <summary>
        /// Read by SolveTrajectory for the baseline and LinearCoeff, but never changed there, so
        /// the ratio scaling leaves its contribution alone.
        /// </summary>
        internal Fixed Drift2;
        /// <summary>
        /// Every field keeps its default Fixed value until the caller or ResetState sets it.
        /// </summary>
        public SpeedSegment()
        {
        }
        /// <summary>
        /// Clears Drift, RestDistance and Drift2, the inputs besides Time and Dist that the two
        /// solvers read. Time, Dist and every solved coefficient are left as they were.
        /// </summary>
        internal void ResetState()
        {
            Drift2 = RestDistance = Drift = (Fixed)0;
        }
        /// <summary>
        /// With RestDistance 30 and Time 10 the result is 30 / 10 = 3. When RestDistance converts
        /// to false, it instead takes 2 * Dist over 100 * cwt(Time), the same factor 100 that
        /// SolveTrajectory puts in front of each coefficient.
        /// </summary>
        internal void ComputeLaunchSpeed()
        {
            Acceleration2 = (bool)RestDistance ? RestDistance / Time : 2 * Dist / (100 * MathUtil.cwt(Time));
        }
        /// <summary>
        /// Aims Acceleration at an extrapolated target and rescales Drift and Acceleration so the
        /// curve's end at Time covers Dist. It then derives Scale from RestDistance, zeroes a small
        /// Acceleration, and rebuilds the coefficients from the final values. Finally it asserts
        /// both end conditions and prepares cubic-solving terms and a time range. Drift is changed
        /// in place.
        /// </summary>
        internal void SolveTrajectory(Fixed target, Fixed previous)
        {
            // Extrapolates the target by half its last change. For example, target 10 and previous
            // 6 give 10 + 4 / 2 = 12; a previous value equal to the target leaves it unchanged.
            target += (target - previous) / 2;
            // Continuing the example, a target of 12, Drift 2 and Time 5 give (12 − 2) / 5 = 2.
            // This uses Drift before any rescaling.
            Acceleration = (target - Drift) / Time;
            // The first set of coefficients uses the unscaled values and must be in place before
            // Force(Time) is evaluated below.
            this.CubicLeading = 100 * Acceleration / 6;
            LinearTerm = 100 * Drift / 2;
            LinearCoeff = 100 * Drift2;
            // baseline equals LinearCoeff * Time. The ratio leaves this part untouched because
            // Drift2 is not scaled.
            Fixed baseline = 100 * Drift2 * Time;
            Fixed span = Force(Time) - baseline;
            // When span converts to false, the step is skipped, so no division by span takes place
            // and Drift and Acceleration keep their unscaled values.
            if ((bool)span)
            {
                // For example, Dist 500, baseline 200 and span 150 give a ratio of (500 − 200) /
                // 150 = 2, so both Drift and Acceleration are doubled.
                Fixed ratio = (Dist - baseline) / span;
                Drift *= ratio;
                Acceleration *= ratio;
            }
            // Scale is put at 1 before Position(Time) is taken on the next line, then replaced
            // right after.
            Scale = (Fixed)1;
            Fixed velocitySpan = Position(Time) - Drift2;
            // For example, RestDistance 40, Position(Time) 30 and Drift2 10 give 40 / (30 − 10) =
            // 2.
            Scale = (bool)velocitySpan ? RestDistance / velocitySpan : (Fixed)1;
            // Dropping a small Acceleration to zero sends the code into the fixed-value branch
            // below instead of dividing by a tiny CubicLeading.
            if (MathUtil.cwo(Acceleration) < FixedConst.cyk(BaseMultiplier))
            {
                Acceleration = (Fixed)0;
            }
            // The coefficients are recomputed because the ratio scaling and the zeroing changed
            // Drift and Acceleration after the first assignment. The assertions and the cubic
            // terms must see the final values.
            this.CubicLeading = 100 * Acceleration / 6;
            LinearTerm = 100 * Drift / 2;
            LinearCoeff = 100 * Drift2;
            Fixed endDistance = Force(Time);
            // Both assertions use a tolerance of cyk(1). The first requires the solved curve to
            // end near Dist, and the second requires Position(Time) to end near Drift2 +
            // RestDistance. Zeroing a small Acceleration has to keep both within that tolerance.
            Assert.IsTrue((MathUtil.cwo(Dist - endDistance) < FixedConst.cyk(1)), string.Empty);
            Fixed endSpeed = Position(Time);
            Assert.IsTrue((MathUtil.cwo(Drift2 + RestDistance - endSpeed) < FixedConst.cyk(1)), string.Empty);
            // A zero Acceleration makes CubicLeading zero, and the else branch divides by
            // CubicLeading, so this branch stores fixed values instead.
            if (Acceleration == 0)
            {
                Offset = (Fixed)0;
                this.Curvature = (Fixed)1000;
                SolvedQ = (Fixed)0;
            }
            else
            {
                // Take a = CubicLeading, b = LinearTerm and c = LinearCoeff. Offset is −b/(3a),
                // the shift that removes the squared term of a·x³ + b·x² + c·x. If cwt squares its
                // argument, Curvature and SolvedQ are that depressed cubic's p = c/a − (b/a)²/3
                // and q = 2(b/a)³/27 − bc/(3a²), with no constant term.
                Offset = -LinearTerm / (3 * this.CubicLeading);
                this.Curvature = LinearCoeff / this.CubicLeading - MathUtil.cwt(LinearTerm / this.CubicLeading) / 3;
                SolvedQ = 2 * MathUtil.cwt(LinearTerm / this.CubicLeading) * LinearTerm / (27 * this.CubicLeading) - LinearTerm * LinearCoeff / (3 * MathUtil.cwt(this.CubicLeading));
            }
            // The padding is recomputed from Time on every call, so RangeMin is never positive for
            // non-negative Time, and RangeMax exceeds Time by the same margin.
            RangeMin = -(Time >> 5);
            RangeMax = Time + (Time >> 5);
        }
    }
}
