/// <summary>
/// Four floats: doo copies all four from another Quad, and dor keeps the larger of the first two
/// and the smaller of the last two. For example, (0,0,10,10) with (2,3,8,12) becomes (2,3,8,10).
/// </summary>
internal class Quad
{
    internal float ijk;
    internal float ijl;
    internal float ijm;
    internal float ijn;

    internal void doo(Quad other)
    {
        ijk = other.ijk;
        ijl = other.ijl;
        ijm = other.ijm;
        ijn = other.ijn;
    }

    internal void dor(Quad other)
    {
        ijk = UnityEngine.Mathf.Max(ijk, other.ijk);
        ijl = UnityEngine.Mathf.Max(ijl, other.ijl);
        ijm = UnityEngine.Mathf.Min(ijm, other.ijm);
        ijn = UnityEngine.Mathf.Min(ijn, other.ijn);
    }
}
