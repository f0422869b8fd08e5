internal class CCoachCenter
{
}
