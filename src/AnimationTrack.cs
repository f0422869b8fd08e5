/*
 * Holds per-track animation state and the timing values used to start, copy and clear a track's
 * playback. Begin records the previous state, stores the start offset as a negative Delay, and
 * stamps the PlaybackInfo with the current time from CGameTe.dao. CopyFrom and the two reset
 * methods differ in which fields they touch, so pick the reset that matches what must survive.
 */
using UnityEngine;

partial class AnimationTrack
{
    internal bool IsBlended;
    internal bool IsLocked;
    internal Fixed Delay;
    internal Fixed EndTime;
    internal Fixed TransitionStart;
    internal PlaybackInfo Playback = new PlaybackInfo();

    /// <summary>
    /// Shifts the enum value down by 69 and floors at 0, giving an index into a table that starts
    /// at that state. Example: a state whose value is 72 gives 3, and any value below 69 gives 0.
    /// </summary>
    internal static int ClampStateIndex(AnimState a)
    {
        return Mathf.Max(0, (int)(a - 69));
    }

    /// <summary>
    /// Copies every state and timing field plus the playback data, but not IsLocked, so the lock
    /// stays with the receiving track.
    /// </summary>
    internal void CopyFrom(AnimationTrack a)
    {
        this.Anim = a.Anim;
        this.PreviousState = a.PreviousState;
        this.Queued = a.Queued;
        this.IsBlended = a.IsBlended;
        this.Delay = a.Delay;
        this.EndTime = a.EndTime;
        this.TransitionStart = a.TransitionStart;
        this.Playback.CopyFrom(a.Playback);
    }

    /// <summary>
    /// Full reset: the previous state becomes Idle rather than None, all three times go to zero,
    /// and the playback data returns to its defaults.
    /// </summary>
    internal void ClearState()
    {
        this.PreviousState = AnimState.Idle;
        this.Queued = AnimState.None;
        this.IsBlended = false;
        this.Anim = AnimState.None;
        this.EndTime=this.Delay=(this.TransitionStart=((Fixed)0));
        this.Playback.ResetDefaults();
    }

    /// <summary>
    /// Lighter reset than ClearState: it clears the states and Delay but keeps IsBlended, EndTime,
    /// TransitionStart and the playback data.
    /// </summary>
    internal void Reset()
    {
        this.Queued = AnimState.None;
        AnimState none = AnimState.None;
        this.PreviousState = none;
        this.Anim = none;
        this.Delay = (Fixed)0;
    }

    internal void Begin(AnimState a, bool b = true, Fixed c = default(Fixed), AnimState d = AnimState.Default)
    {
        this.PreviousState = this.Anim;
        this.Anim = a;
        // The requested start offset c is stored negated in both Delay and Playback.Offset.
        // Example: c = 0.5 gives Delay -0.5 and Offset -0.5f.
        this.Delay = -c;
        this.Playback.State = this.Anim;
        this.Playback.Offset = -c.ToFloat();
        this.Playback.Looping = b;
        this.Playback.StartTime = CGameTe.dao;
        // Restarting the same state refreshes StartTime but keeps the older TransitionStart, so
        // the transition time only moves when the state actually changes.
        if (this.Anim == this.PreviousState)
        {
            return;
        }
        this.TransitionStart = CGameTe.dao;
    }
}
