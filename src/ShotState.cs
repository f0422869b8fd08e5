/*
 * Clears a shot's current and queued action codes and its phase.
 */
using UnityEngine;

partial class ShotState
{
    internal int Phase;

    internal void ResetShot()
    {
        this.CurrentAction = this.QueuedAction = default(ActionCode);
        this.Phase = 0;
    }
}
