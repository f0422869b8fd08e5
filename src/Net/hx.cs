// An entry that NetBase.gia publishes for the session: key, value and kind.
internal class hx
{
	internal string hcq;

	internal int gki;

	internal hw Mode;
}
