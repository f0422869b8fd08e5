/// <summary>
/// Five values: Income 0, Hotel 1, SharedRoom 2, djj 3, djk 4.
/// </summary>
internal enum CashAccount
{
	Income, Hotel, SharedRoom, djj, djk,
}
