/// <summary>
/// Only Failed is named, with the value 1; 0 has no name.
/// </summary>
internal enum ErrorState
{
	Failed = 1,
}
