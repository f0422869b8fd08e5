internal enum be
{
}
