internal partial class ScoreRecord
{
    /// <summary>
    /// The enum is byte-backed; dfv, its only member, is 0 and is also the default.
    /// </summary>
    internal enum a : byte
    {
        dfv
    }

    internal a Result;
}
