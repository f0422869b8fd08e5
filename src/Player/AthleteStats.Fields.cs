// The shot descriptor's fields that CopyFrom and the shot code use and nothing declares.
internal partial class AthleteStats
{
    internal Fixed dck;
    internal Fixed dcl;
    internal AnimState dcm;
    internal ClampMode ddx;
    internal Fixed ddy;
    internal EnemyKind ddz;
    internal Point3 dec;
    internal Facing deh;
}
