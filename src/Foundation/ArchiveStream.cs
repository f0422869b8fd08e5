internal class ArchiveStream
{
}
