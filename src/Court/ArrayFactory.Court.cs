internal static partial class ArrayFactory
{
    internal static n.CCourt.BallState[][] es(int count, int size)
    {
        n.CCourt.BallState[][] array = new n.CCourt.BallState[count][];
        for (int i = 0; i < count; i++)
        {
            array[i] = ArrayUtil.chq<n.CCourt.BallState>(size, true);
        }
        return array;
    }

    internal static ShotState[][] et(int count, int size)
    {
        ShotState[][] array = new ShotState[count][];
        for (int i = 0; i < count; i++)
        {
            array[i] = ArrayUtil.chq<ShotState>(size, true);
        }
        return array;
    }
}
