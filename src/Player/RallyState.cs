// The start point of the last shot the player built (PlayerController.ScratchPoint).
internal class RallyState
{
    internal Point3 Start;

    internal RallyState()
    {
    }

    internal RallyState(Point3 a)
    {
        this.Start = a;
    }
}
