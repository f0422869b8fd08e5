/// <summary>
/// Empty marker attribute; it carries no data and has no members.
/// </summary>
internal sealed class EditorTool : System.Attribute
{
}
