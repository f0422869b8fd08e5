/// <summary>
/// Four values: ve 0, bpa 1, bpi 2, bpj 3.
/// </summary>
internal enum CountryStatus
{
	ve, bpa, bpi, bpj,
}
