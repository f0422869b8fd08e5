/*
 * Wraps a Unity Animator on a GameObject and keeps its own record of the current and previous
 * animation state and when they changed. Play and CrossFadeByDuration cross-fade through state
 * names looked up in PlayerController.gbs, while PlayFixedTime and PlayImmediate switch at once.
 * The bookkeeping is updated even while the object is inactive, but the Animator is only driven
 * when RootObject is active, so the logical state stays current for when it is shown again.
 * GetStateProgress reads progress back from layer 0 by comparing hashes from PlayerController.gca.
 */
using UnityEngine;

namespace n
{
    partial class CAnimator
    {
        internal Animator Controller;
        internal Fixed TimeStamp;
        internal Fixed TransitionTime;
        internal GameObject RootObject;

        internal CAnimator(GameObject a)
        {
            this.CurrentState = AnimState.None;
            this.PreviousState = AnimState.None;
            this.Set(a);
        }

        internal void Set(GameObject a)
        {
            this.RootObject = a;
            this.Controller = a.GetComponent<Animator>();
            // The object must carry an Animator whose layer 0 is named "Base"; every call below
            // drives layer 0 by default.
            Assert.IsTrue(this.Controller != null && this.Controller.GetLayerName(0) == "Base", string.Empty);
        }

        internal void PlayFixedTime(AnimState a, float b = 0f, int c = 0)
        {
            // A hard switch leaves no state to blend from, so the previous state is cleared and
            // TransitionTime is left unchanged.
            this.PreviousState = AnimState.None;
            this.CurrentState = a;
            this.TimeStamp = CGameTe.dao;
            if (!this.RootObject.activeSelf)
            {
                return;
            }
            if (a == AnimState.TPose)
            {
                // TPose is played through a literal state name instead of through the gbs name
                // table.
                this.Controller.PlayInFixedTime("T-Pose", c, b);
                return;
            }
            this.Controller.PlayInFixedTime(PlayerController.gbs[(int)a], c, b);
        }

        internal void Update(float a = 0f)
        {
            if (!this.RootObject.activeSelf)
            {
                return;
            }
            this.Controller.Update(a);
        }

        internal void PlayImmediate(AnimState a, float b = 0f, int c = 0)
        {
            this.CurrentState = a;
            if (!this.RootObject.activeSelf)
            {
                return;
            }
            this.Controller.Play(PlayerController.gbs[(int)a], c, b);
        }

        /// <summary>
        /// When c is false this becomes a hard switch through PlayFixedTime. Otherwise it
        /// cross-fades, using b as the start offset in seconds and e as an upper limit on the fade
        /// length.
        /// </summary>
        internal void Play(AnimState a, float b = 0f, bool c = true, int d = 0, float e = 9999f)
        {
            if (!c)
            {
                this.PlayFixedTime(a, b, d);
                return;
            }
            this.TimeStamp = CGameTe.dao;
            bool flag;
            if (a != this.CurrentState)
            {
                this.PreviousState = this.CurrentState;
                this.TransitionTime = CGameTe.dao;
                this.CurrentState = a;
                flag = true;
            }
            else
            {
                // Playing the same state again counts as a restart only when it starts at the
                // beginning (offset at most 0.001); otherwise it is a short re-sync.
                flag = (b <= 0.001f);
            }
            if (!this.RootObject.activeSelf)
            {
                return;
            }
            // The fade is 0.15 s for a new state or a restart and 0.075 s otherwise, capped by e.
            // Example: same state, b = 0.5 and default e give 0.075 s.
            float fade = Mathf.Min(e, (!flag) ? 0.075f : 0.15f);
            this.Controller.CrossFadeInFixedTime(PlayerController.gbs[(int)a], fade, d, b);
        }

        /// <summary>
        /// Here the offset c is normalized and the clip length comes from a, indexed by the state's
        /// distance from d, so the fade can be given to CrossFade as a fraction of the clip.
        /// </summary>
        internal void CrossFadeByDuration(CAnim3D[] a, AnimState b, float c = 0f, AnimState d = AnimState.Default, bool e = true, int f = 0)
        {
            float length = a[(int)b - (int)d].Length;
            if (!e)
            {
                this.PlayImmediate(b, c, f);
                return;
            }
            bool restart;
            if (b != this.CurrentState)
            {
                this.PreviousState = this.CurrentState;
                this.TransitionTime = CGameTe.dao;
                this.CurrentState = b;
                restart = true;
            }
            else
            {
                // c times length converts the normalized offset to seconds, so the restart test is
                // the same 0.001 s threshold that Play uses.
                restart = (c * length <= 0.001f);
            }
            if (!this.RootObject.activeSelf)
            {
                return;
            }
            // Dividing by the clip length turns the fixed fade time into a normalized one.
            // Example: a 1.5 s clip with restart true gives 0.15 / 1.5 = 0.1.
            float speed = ((!restart) ? 0.075f : 0.15f) / length;
            this.Controller.CrossFade(PlayerController.gbs[(int)b], speed, f, c);
        }

        internal float GetCurrentProgress(bool a = false)
        {
            return this.GetStateProgress(this.CurrentState, a);
        }

        /// <summary>
        /// Returns 0 when the object is inactive or the state is negative, and -1 when neither the
        /// current nor the incoming state matches a. Otherwise it returns normalized time when b is
        /// true, else that time multiplied by the state's length, speed and speed multiplier.
        /// </summary>
        internal float GetStateProgress(AnimState a, bool b = false)
        {
            AnimatorStateInfo animatorStateInfo;
            if (!this.RootObject.activeSelf || (int)a < 0)
            {
                return 0f;
            }
            // During a transition the incoming state is checked first, so a state that is being
            // faded into already reports progress.
            if (this.Controller.IsInTransition(0))
            {
                animatorStateInfo = this.Controller.GetNextAnimatorStateInfo(0);
                if (animatorStateInfo.fullPathHash != PlayerController.gca[0][(int)a])
                {
                    animatorStateInfo = this.Controller.GetCurrentAnimatorStateInfo(0);
                }
            }
            else
            {
                animatorStateInfo = this.Controller.GetCurrentAnimatorStateInfo(0);
            }
            if (animatorStateInfo.fullPathHash != PlayerController.gca[0][(int)a])
            {
                return -1f;
            }
            if (b)
            {
                // Unity's normalized time counts whole loops in its integer part, so a looping
                // state can return values above 1.
                return animatorStateInfo.normalizedTime;
            }
            return animatorStateInfo.normalizedTime * animatorStateInfo.length * animatorStateInfo.speed * animatorStateInfo.speedMultiplier;
        }

        internal bool IsTransitioning()
        {
            return this.Controller.IsInTransition(0);
        }

        internal void SetFloatParameter(float a, AnimState b = AnimState.None)
        {
            if (!this.RootObject.activeSelf)
            {
                return;
            }
            // Without a state, the float is written to the default parameter id gcb; with one, to
            // that state's id in gbz.
            this.Controller.SetFloat((b != AnimState.None) ? PlayerController.gbz[(int)b] : PlayerController.gcb, a);
        }

        internal void ReservedHook(float a)
        {
        }
    }
}
