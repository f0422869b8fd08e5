// Static tables the static constructor fills that DORN doesn't declare, and nested types.
internal partial class PlayerController
{
    /// <summary>
    /// None comes after the ten real groups, so its value is 10.
    /// </summary>
    internal enum MotionGroup
    {
        Forehand, Forehand2H, ForehandSlice, Backhand, Backhand2H, BackhandSlice, Volley, Smash, Slide, Serve, None
    }

    /// <summary>
    /// The enum is byte-backed: dvl is 0 and fdh is 1.
    /// </summary>
    internal enum p : byte
    {
        dvl, fdh
    }

    internal enum o
    {
    }

    internal class ArmState
    {
    }

    internal partial class AnimationLimit
    {
        internal ShotStat Index;
    }

    internal static Facing[] fpw;
    internal static Reaction[] fpx;
    internal static MotionGroup[] gbw;
    private static BalanceConfig[][] gck;
    private static BalanceConfig[] gda;
    internal static ActionKind[] gdq;
    internal static ActionKind[] gdr;
    internal static ArmState[] gef;
}

internal partial class PlayerController
{
    internal enum BrakeMode
    {
        fmi, fmj, fmk, fml
    }

    internal enum ColorBlendMode
    {
        /// <summary>
        /// Mix is 0, the default for any field of this type.
        /// </summary>
        Mix, id
    }
}
