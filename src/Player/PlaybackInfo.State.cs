internal partial class PlaybackInfo
{
    /// <summary>
    /// While this is None, bhi returns false without touching the animator.
    /// </summary>
    internal AnimState State;
}
