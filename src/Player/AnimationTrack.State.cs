internal partial class AnimationTrack
{
    /// <summary>
    /// Step returns Interrupted while this is None; otherwise it picks a clip from Step's array.
    /// </summary>
    internal AnimState Anim;
    internal AnimState PreviousState;
    internal AnimState Queued;
}
