internal partial class Localizer
{
	// Opens a screen's section for a command's results (cleared) and gives its name back.
	internal static string Resolve(string section)
	{
		Telemetry.SaveStore.OpenRecord(section, true, true);
		return section;
	}
}
