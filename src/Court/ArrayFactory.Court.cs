internal static partial class ArrayFactory
{
    /// <summary>
    /// Both methods pass count and size to ArrayUtil.chr and differ only in element type.
    /// </summary>
    internal static n.CCourt.BallState[][] es(int count, int size)
    {
        return ArrayUtil.chr<n.CCourt.BallState>(count, size);
    }

    internal static ShotState[][] et(int count, int size)
    {
        return ArrayUtil.chr<ShotState>(count, size);
    }
}
