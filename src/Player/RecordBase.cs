// A node of the loaded mod packs' chain (Current is its root; none when no mod is installed).
internal class RecordBase
{
    internal static RecordBase Current;
    internal RecordBase FirstChild;
    internal RecordBase Next;
}
