// Texts of the career's screens: the text of a key (Localizer.ddo), the variant's number appended when not 0.
internal static class Localizer2
{
	internal static string ddx(string key, bool fallback, int variant)
	{
		return Localizer.ddo(variant != 0 ? key + variant : key, fallback, false);
	}
}
