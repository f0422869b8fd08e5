// dmp = no injury.
internal enum InjuryGravity2
{
	dmp, Minor,
}
