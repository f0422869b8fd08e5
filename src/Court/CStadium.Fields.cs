/*
 * Adds to CStadium's partial class two GameMode fields, ga and gb, and a bool gc.
 */
namespace n
{
    internal partial class CStadium
    {
        internal global::GameMode ga, gb;
        internal bool gc;
    }
}
