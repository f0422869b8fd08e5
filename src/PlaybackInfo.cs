/*
 * Playback data for one animation: state, offset, weight, looping flag and start time, with a
 * field copy and a reset of state and weight.
 */
using UnityEngine;

partial class PlaybackInfo
{
    internal float Offset;
    internal float Weight;
    internal bool Looping;
    internal Fixed StartTime;

    internal void CopyFrom(PlaybackInfo a)
    {
        this.Weight = a.Weight;
        this.State = a.State;
        this.Offset = a.Offset;
        this.Looping = a.Looping;
        this.StartTime = a.StartTime;
    }

    /// <summary>
    /// Offset, Looping and StartTime keep their values; only the state and a full weight of 1 are
    /// reset.
    /// </summary>
    internal void ResetDefaults()
    {
        this.State = AnimState.None;
        this.Weight = 1f;
    }
}
