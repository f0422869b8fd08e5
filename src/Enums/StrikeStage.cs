internal enum StrikeStage
{
}
