/// <summary>
/// A single member, Bug741, with the explicit value 741; 0 is unnamed.
/// </summary>
internal enum ErrorCode
{
	Bug741 = 741,
}
