internal class Telemetry
{
}
