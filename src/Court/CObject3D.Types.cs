/*
 * Adds to CObject3D a nested enum of three material modes: None is 0, Instanced 1, dcd 2.
 */
namespace n
{
    partial class CObject3D
    {
        internal enum MaterialMode
        {
            None,
            Instanced,
            dcd
        }
    }
}
