// A track's playback applied to an animator.
internal partial class PlaybackInfo
{
    // Starts the state on animator a when it shows another one, then steps it by b; true when it started.
    internal bool bhi(n.CAnimator a, float b)
    {
        if (this.State == AnimState.None)
        {
            return false;
        }
        bool changed = a.CurrentState != this.State;
        if (changed)
        {
            a.PlayFixedTime(this.State, this.Offset, 0);
        }
        a.Update(b);
        return changed;
    }
}
