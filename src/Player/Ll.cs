namespace Ll
{
}
