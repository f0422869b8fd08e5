/// <summary>
/// Four values: Standard 0, Exhibition 1, Mixed 2, Other 3.
/// </summary>
internal enum CategoryGroup
{
	Standard, Exhibition, Mixed, Other,
}
