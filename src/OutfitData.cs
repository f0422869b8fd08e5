/// <summary>
/// Holds one outfit's code, number, rating, warmth, comfort, durability, price, ownership and name,
/// with a null Code marking an empty entry. The base type serializes through ByteWriter/ByteReader
/// and writes Name and Code unconditionally. SOutfitCfg writes to a SaveStream behind a presence
/// flag, and reads both that layout and the older one used before version 9. Equality compares
/// every field except Name. The base CopyFrom also skips Name, which SOutfitCfg.CopyFrom copies
/// afterwards.
/// </summary>
internal class OutfitData
{
    /// <summary>
    /// Null means the entry is empty (IsEmpty). The constructor clears it, so a new outfit starts
    /// empty.
    /// </summary>
    internal string Code;
    internal ushort Number;
    internal sbyte Rating;
    internal byte Warmth;
    internal byte Comfort;
    internal byte Durability;
    internal byte Price;
    internal bool IsOwned;
    /// <summary>
    /// Starts as an empty string, but a load can still leave it null, since SaveStream.dua returns
    /// null for a stored length of zero.
    /// </summary>
    internal string Name = string.Empty;

    public OutfitData()
    {
        this.ResetId();
    }

    internal static int GetMaxCount()
    {
        return 30;
    }

    /// <summary>
    /// Read must consume these in the same order: Name, Code, Number, Rating, the four bytes, then
    /// IsOwned.
    /// </summary>
    public void Write(ByteWriter a)
    {
        a.WriteString(this.Name);
        a.WriteString(this.Code);
        a.dfq(this.Number);
        a.dfn(this.Rating);
        a.WriteByte(this.Warmth);
        a.WriteByte(this.Comfort);
        a.WriteByte(this.Durability);
        a.WriteByte(this.Price);
        a.WriteBool(this.IsOwned);
    }

    public void Read(ByteReader a)
    {
        this.Name = a.ReadString();
        this.Code = a.ReadString();
        this.Number = a.fqj();
        this.Rating = a.fql();
        this.Warmth = a.ReadByte();
        this.Comfort = a.ReadByte();
        this.Durability = a.ReadByte();
        this.Price = a.ReadByte();
        this.IsOwned = a.ReadBool();
    }

    internal void ResetId()
    {
        this.Code = null;
    }

    internal bool IsEmpty()
    {
        return this.Code == null;
    }

    internal void CopyFrom(OutfitData a)
    {
        this.Code = a.Code;
        this.Number = a.Number;
        this.Rating = a.Rating;
        this.Warmth = a.Warmth;
        this.Comfort = a.Comfort;
        this.Durability = a.Durability;
        this.Price = a.Price;
        this.IsOwned = a.IsOwned;
    }

    /// <summary>
    /// Two nulls compare equal, and one null against an object compares unequal. Otherwise any
    /// differing field except Name makes the two unequal.
    /// </summary>
    public static bool operator !=(OutfitData a, OutfitData b)
    {
        if ((object)a == null || (object)b == null)
            return (object)a != (object)b;
        return a.Code != b.Code || a.Number != b.Number || a.Rating != b.Rating || a.Warmth != b.Warmth || a.Comfort != b.Comfort || a.Durability != b.Durability
            || a.Price != b.Price || a.IsOwned != b.IsOwned;
    }

    public static bool operator ==(OutfitData a, OutfitData b)
    {
        return !(a != b);
    }

    /// <summary>
    /// Anything that is not an OutfitData, null included, is unequal.
    /// </summary>
    public override bool Equals(object a)
    {
        if ((object)(a as OutfitData) == null)
            return false;
        return this == (a as OutfitData);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
namespace n
{
    internal class SOutfitCfg : global::OutfitData
    {
        internal const float DefaultQuality = 100f;
        internal const float DefaultRatio = 0.25f;

        public SOutfitCfg()
        {
        }

        public override string ToString()
        {
            return this.Name ?? "--null--";
        }

        /// <summary>
        /// Writes a presence bool, then Name and Code only for a non-empty outfit. The numeric
        /// fields and IsOwned follow in every case, matching the version 9 branch of Load.
        /// </summary>
        internal int Write(global::SaveStream a)
        {
            a.dul(!this.IsEmpty());
            if (!this.IsEmpty())
            {
                a.dus(this.Name);
                a.dus(this.Code);
            }
            a.dui(this.Number);
            a.duq(this.Rating);
            a.dup(this.Warmth);
            a.dup(this.Comfort);
            a.dup(this.Durability);
            a.dup(this.Price);
            a.dul(this.IsOwned);
            return 1;
        }

        internal void Load(global::SaveStream a, int b)
        {
            // Before version 9 the entry began with a ushort id, where 65535 marks no outfit. Any
            // other id is followed by the name and becomes the code as decimal text, so id 42
            // gives Code "42".
            if (b < 9)
            {
                ushort legacyId = a.dtr();
                bool hasId = (int)legacyId != 65535;
                if (hasId)
                {
                    this.Name = a.dua();
                    this.Code = ((int)legacyId).ToString();
                }
                else
                {
                    this.Name = string.Empty;
                    this.Code = null;
                }
            }
            else
            {
                bool hasCode = a.dtu();
                if (hasCode)
                {
                    this.Name = a.dua();
                    this.Code = a.dua();
                }
                else
                {
                    this.Name = string.Empty;
                    this.Code = null;
                }
            }
            // Both layouts end with the same fields, in the order Write uses.
            this.Number = a.dtr();
            this.Rating = a.dtz();
            this.Warmth = a.dty();
            this.Comfort = a.dty();
            this.Durability = a.dty();
            this.Price = a.dty();
            this.IsOwned = a.dtu();
        }

        /// <summary>
        /// Leaves the entry empty (Code null, Name empty), while the numeric fields keep their
        /// values.
        /// </summary>
        internal void Clear()
        {
            this.Name = string.Empty;
            this.ResetId();
        }

        internal void ResetId2()
        {
            this.ResetId();
        }

        internal void CopyFrom(n.SOutfitCfg a)
        {
            base.CopyFrom(a);
            this.Name = a.Name;
        }

        internal n.SOutfitCfg Clone()
        {
            // A shallow copy is enough here, since every field is a string or a value type.
            return this.MemberwiseClone() as SOutfitCfg;
        }

        internal n.SOutfitCfg Duplicate()
        {
            return this.Clone();
        }

        /// <summary>
        /// Price, Name and Code are left as they are.
        /// </summary>
        internal void SetDefaults()
        {
            this.IsOwned = false;
            this.Rating = -1;
            this.Number = 0;
            this.Warmth = (byte)100;
            this.Comfort = (byte)100;
            this.Durability = (byte)25;
        }
    }
}
