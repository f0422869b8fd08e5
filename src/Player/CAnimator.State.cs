/*
 * PlaybackInfo.bhi compares CurrentState with its own state before it restarts playback.
 */
namespace n
{
    internal partial class CAnimator
    {
        internal AnimState CurrentState;
        internal AnimState PreviousState;
    }
}
