// Holder type of PlayerController's cached instance slot (gci), which the static constructor clears.
internal class me
{
    internal class b
    {
    }
}
