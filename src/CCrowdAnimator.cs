/*
 * Looks up the left and right clavicle transforms on a crowd model after the base animator is set
 * up. Both are taken from a fixed bone path, and if the left one is missing there, both fall back
 * to a search by partial name.
 */
using UnityEngine;

namespace n
{
    class CCrowdAnimator : CAnimator
    {
        internal Transform[] Clavicles = new Transform[2];

        internal CCrowdAnimator(GameObject a) : base(a)
        {
            this.Clavicles[0] = a.transform.Find("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Neck/Bip01 L Clavicle/");
            if (this.Clavicles[0] == null)
            {
                // The fallback is triggered only by the left clavicle; when the left path exists,
                // the right is taken from its path without a fallback.
                this.Clavicles[0] = CStadiumDesc.FindChildByPartialName(a.transform, "L Clavicle", true);
                this.Clavicles[1] = CStadiumDesc.FindChildByPartialName(a.transform, "R Clavicle", true);
                return;
            }
            this.Clavicles[1] = a.transform.Find("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Neck/Bip01 R Clavicle/");
        }
    }
}
