// The stick input as it is packed for demos and the network (PeerSync.PackedInput): 64 directions, amplitudes 0-7.
internal partial class PlayerController
{
    private int inputDirection, inputAmplitude;

    // Setting either one gives the run input (Boost2, OffsetY) the vector they encode.
    internal int InputDirection
    {
        get { return inputDirection; }
        set { inputDirection = value; PeerSync.PackedInput.DecodeVector(inputDirection, inputAmplitude, out Boost2, out OffsetY); }
    }

    internal int InputAmplitude
    {
        get { return inputAmplitude; }
        set { inputAmplitude = value; PeerSync.PackedInput.DecodeVector(inputDirection, inputAmplitude, out Boost2, out OffsetY); }
    }

    // While locked, a linked court's request is refused unless the player can swing (a stroke) or has nothing pending.
    internal bool IsLocked, CanSwing;

    // The actions this player queued in the current step's slots.
    internal int PendingActions
    {
        get
        {
            int count = 0;
            if (this.tm != null && Game != null)
            {
                foreach (ShotState slot in this.tm[Game.FaultCooldown & 31])
                {
                    if (slot.CurrentAction != global::ActionCode.None)
                    {
                        count++;
                    }
                }
            }
            return count;
        }
    }
}
