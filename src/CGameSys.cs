using UnityEngine;

partial class AnimationTrack
{
    internal bool IsBlended;
    internal bool IsLocked;
    internal Fixed Delay;
    internal Fixed EndTime;
    internal Fixed TransitionStart;
    internal PlaybackInfo Playback = new PlaybackInfo();

    internal static int ClampStateIndex(AnimState a)
    {
        return Mathf.Max(0, (int)(a - 69));
    }

    internal void CopyFrom(AnimationTrack a)
    {
        this.State = a.State;
        this.PreviousState = a.PreviousState;
        this.QueuedState = a.QueuedState;
        this.IsBlended = a.IsBlended;
        this.Delay = a.Delay;
        this.EndTime = a.EndTime;
        this.TransitionStart = a.TransitionStart;
        this.Playback.CopyFrom(a.Playback);
    }

    internal void ClearState()
    {
        this.PreviousState = AnimState.Idle;
        this.QueuedState = AnimState.None;
        this.IsBlended = false;
        this.State = AnimState.None;
        this.EndTime=this.Delay=(this.TransitionStart=((Fixed)0));
        this.Playback.ResetDefaults();
    }

    internal void Reset()
    {
        this.QueuedState = AnimState.None;
        AnimState none = AnimState.None;
        this.PreviousState = none;
        this.State = none;
        this.Delay = (Fixed)0;
    }

    internal void Begin(AnimState a, bool b = true, Fixed c = default(Fixed), AnimState d = AnimState.Default)
    {
        this.PreviousState = this.State;
        this.State = a;
        this.Delay = -c;
        this.Playback.State = this.State;
        this.Playback.Offset = -c.cyh();
        this.Playback.Looping = b;
        this.Playback.StartTime = CGameTe.dao;
        if (this.State == this.PreviousState)
        {
            return;
        }
        this.TransitionStart = CGameTe.dao;
    }
}
