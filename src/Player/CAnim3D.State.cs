/*
 * Adds fields to CAnim3D and to its nested HandTarget class, which holds one value of its own
 * five-member enum.
 */
namespace n
{
    internal partial class CAnim3D
    {
        internal partial class HandTarget
        {
            internal enum a
            {
                cfn, cyw, cyx, cyy, cyz
            }

            internal a cyr;
        }

        internal AnimState gf;
        internal PlayerController.p czs;
        internal string ClipName;
        internal bool Looping;
    }
}
