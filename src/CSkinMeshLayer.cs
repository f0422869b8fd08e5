/*
 * Adds an animated overlay mesh on top of a character and blends its bone pose into the
 * character's bones. The constructor loads the mesh and gives it its own Animator with an override
 * controller. Attach then maps each overlay bone to the character bone with the same name and
 * finds the racket, wrist and shoulder bones. Each Tick moves BlendWeight through the fade phases
 * and lerps the character's bone rotations toward the overlay's. It also restores the character's
 * primary and secondary slot transforms and adjusts the wrist, the racket slot and the position of
 * bone 1.
 */
using UnityEngine;

namespace n
{
    partial class CSkinMeshLayer : ActorBase
    {
        internal readonly CAnimator Animator;
        internal readonly AnimatorOverrideController OverrideController;
        internal readonly string LayerName;
        internal ActorBase.BoneLink[] BoneMap;
        internal PlayerController Character;
        internal ActorBase.BoneLink RacketBone;
        internal ActorBase.BoneLink WristBone;
        internal ActorBase.BoneLink ShoulderBone;
        internal float BlendWeight;
        internal float Strength;

        internal CSkinMeshLayer(string a, CObject3D.MaterialMode b = CObject3D.MaterialMode.None)
        {
            this.LoadMesh(a, b, false, false, false);
            this.LayerName = a;
            this.Animator = new CAnimator(this.dad);
            // The override controller wraps the mesh's own controller, so clips can be replaced
            // for this layer alone.
            this.OverrideController = new AnimatorOverrideController(this.Animator.Controller.runtimeAnimatorController);
            this.Animator.Controller.runtimeAnimatorController = this.OverrideController;
            this.ResetLayer();
        }

        internal void ResetLayer()
        {
            this.BlendWeight = 0f;
            this.CurrentPhase = LayerPhase.Inactive;
            this.Animator.CurrentState = this.Animator.PreviousState = AnimState.None;
            this.Strength = 1f;
        }

        internal void Attach(PlayerController a)
        {
            // The map is allocated once with one entry per overlay bone and is refilled on every
            // Attach.
            if (this.BoneMap == null)
            {
                this.BoneMap = new ActorBase.BoneLink[this.fkn.Length];
            }
            this.dad.name = a.dad.name + '.' + this.LayerName;
            this.Character = a;
            this.RacketBone = this.WristBone = null;
            // Sharing the character's avatar lets the overlay animator drive a bone layout that
            // matches the character's.
            this.Animator.Controller.avatar = a.el.Controller.avatar;
            for (int i = 0; i < this.fkn.Length; i++)
            {
                ActorBase.BoneLink cBone = this.fkn[i];
                string name = cBone.fh.name;
                this.BoneMap[i] = null;
                if (i == 0)
                {
                    // Bone 0 is always paired with the character's first bone, whatever its name;
                    // the others are matched by name, taking the first match.
                    ActorBase.BoneLink cBone2 = a.fkn[0];
                    this.BoneMap[i] = cBone2;
                    cBone.fh.localScale = cBone2.fh.localScale;
                }
                else
                {
                    for (int j = 0; j < a.fkn.Length; j++)
                    {
                        ActorBase.BoneLink cBone3 = a.fkn[j];
                        if (cBone3.fh.name == name)
                        {
                            this.BoneMap[i] = cBone3;
                            cBone.fh.localScale = cBone3.fh.localScale;
                            break;
                        }
                    }
                }
                // The special bones are overlay bones, found through what they map to: SlotThird
                // gives RacketBone, fty gives WristBone and Spine gives ShoulderBone.
                if (this.BoneMap[i] == a.SlotThird)
                {
                    this.RacketBone = cBone;
                }
                else if (this.BoneMap[i] == a.fty)
                {
                    this.WristBone = cBone;
                }
                else if (this.BoneMap[i] == a.Spine)
                {
                    this.ShoulderBone = cBone;
                }
                if (this.BoneMap[i] == null)
                {
                    Debug.LogWarningFormat("CSkinMeshLayer : Can't fint base bone for {0}-{1}\n", new object[]{this.dad.name, name});
                }
            }
            if (this.RacketBone == null)
            {
                Debug.LogWarningFormat("Can't find Racket Bone in {0}", new object[]{this.LayerName});
            }
        }

        internal void SetPhase(CSkinMeshLayer.LayerPhase a)
        {
            this.CurrentPhase = a;
        }

        /// <summary>
        /// a true advances only the fade and skips all bone writes. Inactive returns before
        /// anything else, and Active falls through to blending at its current weight.
        /// </summary>
        internal void Tick(bool a = false)
        {
            switch (this.CurrentPhase)
            {
                case CSkinMeshLayer.LayerPhase.Inactive:
                    return;
                case CSkinMeshLayer.LayerPhase.FadeIn:
                    // Dividing by 0.075 makes a full fade take 0.075 s. Example: at 60 fps each
                    // frame adds about 0.22, so about five frames.
                    this.BlendWeight += Time.deltaTime / 0.075f;
                    if (this.BlendWeight >= 1f)
                    {
                        this.BlendWeight = 1f;
                        this.CurrentPhase = CSkinMeshLayer.LayerPhase.Active;
                    }
                    break;
                case CSkinMeshLayer.LayerPhase.FadeOut:
                    this.BlendWeight -= Time.deltaTime / 0.075f;
                    if (this.BlendWeight <= 0f)
                    {
                        // Reaching zero clears the layer and returns at once, so the last faded
                        // frame writes no bones.
                        this.ResetLayer();
                        return;
                    }
                    break;
            }
            if (a)
            {
                return;
            }
            // These slot transforms and the wrist's local rotation are saved before the bone loop
            // changes their parents, so they can be restored or blended from afterward.
            Vector3 position = this.Character.SlotPrimary.fh.position;
            Vector3 position2 = this.Character.SlotSecondary.fh.position;
            Quaternion rotation = this.Character.SlotPrimary.fh.rotation;
            Quaternion rotation2 = this.Character.SlotSecondary.fh.rotation;
            Quaternion localRotation = this.Character.fty.fh.localRotation;
            // The loop starts at 1, so the root bone's rotation is never blended.
            for (int i = 1; i < this.fkn.Length; i++)
            {
                ActorBase.BoneLink cBone = this.BoneMap[i];
                if (cBone != null)
                {
                    cBone.fh.localRotation = Quaternion.Lerp(cBone.fh.localRotation, this.fkn[i].fh.localRotation, this.BlendWeight);
                }
            }
            if (this.Character.Midpoint)
            {
                // Masks to 12 bits and wraps into -2048..2047, then maps the magnitude to a
                // reduction that starts at 512 and is full at 1024. Example: 3072 gives -1024,
                // then 1, so Strength becomes 0.25 times geh.
                int num = this.Character.Midpoint.ToInt() & 4095;
                if (num >= 2048)
                {
                    num -= 4096;
                }
                int num2 = Mathf.Abs(num);
                float num3 = Mathf.Min(1f, (float)num2 / 1024f);
                num3 = Mathf.Max(0f, (num3 - 0.5f) * 2f);
                this.Strength = Mathf.Lerp(1f, 0.25f, num3) * this.Character.geh;
            }
            if (this.WristBone != null)
            {
                // This overrides the full blend from the loop with a softer one from the saved
                // rotation, weighted by BlendWeight times Strength times 0.25.
                this.Character.fty.fh.localRotation = Quaternion.Lerp(localRotation, this.WristBone.fh.localRotation, this.BlendWeight * this.Strength * 0.25f);
            }
            // Strength then climbs back toward 1 by 4 times the frame step on each tick.
            this.Strength = Mathf.Min(1f, this.Strength + 4f * CGameSys.m_SecondByFrame);
            this.Character.SlotPrimary.fh.position = position;
            this.Character.SlotSecondary.fh.position = position2;
            this.Character.SlotPrimary.fh.rotation = rotation;
            this.Character.SlotSecondary.fh.rotation = rotation2;
            if (this.RacketBone != null)
            {
                this.Character.SlotThird.fh.localPosition = this.RacketBone.fh.localPosition;
            }
            ActorBase.BoneLink cBone2 = this.BoneMap[1];
            if (cBone2 == null)
            {
                return;
            }
            ActorBase.BoneLink cBone3 = this.fkn[1];
            Vector3 localPosition = cBone2.fh.localPosition;
            Vector3 localPosition2 = cBone3.fh.localPosition;
            // Height is taken from the overlay only when the overlay bone is higher or the
            // character's animation value is 59 or more.
            if ((int)this.Character.Behavior.Anim >= 59 || localPosition2.y > localPosition.y)
            {
                localPosition.y = Mathf.Lerp(localPosition.y, localPosition2.y, this.BlendWeight);
            }
            if (this.Character.AimMode != -125)
            {
                // A larger AimMode lowers the horizontal blend. Example: AimMode 5 with a 0.02
                // frame step gives 1 - 0.6 = 0.4 times BlendWeight. The value -125 uses the full
                // weight instead.
                float t = this.BlendWeight * Mathf.Clamp01(1f - (float)this.Character.AimMode * CGameSys.m_SecondByFrame * 6f);
                localPosition.x = Mathf.Lerp(localPosition.x, localPosition2.x, t);
                localPosition.z = Mathf.Lerp(localPosition.z, localPosition2.z, t);
            }
            else
            {
                localPosition.x = Mathf.Lerp(localPosition.x, localPosition2.x, this.BlendWeight);
                localPosition.z = Mathf.Lerp(localPosition.z, localPosition2.z, this.BlendWeight);
            }
            cBone2.fh.localPosition = localPosition;
        }
    }
}
