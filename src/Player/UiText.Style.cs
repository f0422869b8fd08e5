// Rich-text styling of the screens' texts.
internal static partial class UiText
{
    // Text a shown in the screens' style b (TextMeshPro style tag).
    internal static string cpd(string a, string b)
    {
        return "<style=\"" + b + "\">" + a + "</style>";
    }
}
