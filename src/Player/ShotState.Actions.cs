internal partial class ShotState
{
    /// <summary>
    /// PendingActions counts a slot when this is not ActionCode.None.
    /// </summary>
    internal ActionCode CurrentAction;
    internal ActionCode QueuedAction;
}
