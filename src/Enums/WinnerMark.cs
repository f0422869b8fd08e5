// Other marks are winner side + 1.
internal enum WinnerMark
{
	Toggle,
}
