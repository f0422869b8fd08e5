internal partial class Localizer
{
	// Opens a screen's section for a command's results (cleared) and gives its name back.
	internal static string ddp(string section)
	{
		Telemetry.SaveStore.OpenRecord(section, true, true);
		return section;
	}
}
