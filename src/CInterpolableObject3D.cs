/*
 * Holds a start pose and a target pose for a transform and blends between them. The capture and
 * set methods fill the two poses; Interpolate then writes a blend of them into the transform each
 * call and reports whether the blend is still running.
 */
using UnityEngine;

namespace n
{
    /// <summary>
    /// The poses are local position, rotation and scale, and each is kept separately for start and
    /// target.
    /// </summary>
    class CInterpolableObject3D : CObject3D
    {
        internal Vector3 StartPosition;
        internal Quaternion StartRotation;
        internal Vector3 TargetPosition = Vector3.zero;
        internal Vector3 StartScale = Vector3.one;
        internal Vector3 TargetScale = Vector3.one;
        internal Quaternion TargetRotation = Quaternion.identity;

        internal CInterpolableObject3D()
        {
        }

        internal CInterpolableObject3D(string  a, CObject3D.MaterialMode b = CObject3D.MaterialMode.None)
        {
            this.TargetPosition = Vector3.zero;
            this.StartScale = Vector3.one;
            this.TargetScale = Vector3.one;
            this.TargetRotation = Quaternion.identity;
            this.Load(a, b, false);
        }

        internal void CaptureStart()
        {
            if (this.Transform != null)
            {
                this.StartPosition = this.Transform.localPosition;
                this.StartRotation = this.Transform.localRotation;
                this.StartScale = this.Transform.localScale;
            }
        }

        internal void CaptureTarget()
        {
            if (this.Transform != null)
            {
                this.TargetPosition = this.Transform.localPosition;
                this.TargetRotation = this.Transform.localRotation;
                this.TargetScale = this.Transform.localScale;
            }
        }

        internal void SetStart(Vector3 a, Quaternion b)
        {
            this.StartPosition = a;
            this.StartRotation = b;
        }

        /// <summary>
        /// Despite its name this changes no transform; it copies the current target pose into the
        /// start pose.
        /// </summary>
        internal void ApplyStart()
        {
            this.StartPosition = this.TargetPosition;
            this.StartRotation = this.TargetRotation;
            this.StartScale = this.TargetScale;
        }

        internal void SetTarget(Vector3 a, Quaternion b)
        {
            this.TargetPosition = a;
            this.TargetRotation = b;
        }

        /// <summary>
        /// After this the start pose holds the old target and the target holds the transform's
        /// current local pose.
        /// </summary>
        internal void SnapToTarget()
        {
            this.ApplyStart();
            this.CaptureTarget();
        }

        /// <summary>
        /// a is the blend factor and b feeds a distance threshold through MathUtil.cvd. The method
        /// returns false when it snapped straight to the target, and true while blending. Transform
        /// must be set before calling.
        /// </summary>
        internal bool Interpolate(float a, float b = 1f)
        {
            Vector3 vector = this.TargetPosition - this.StartPosition;
            // The test compares the squared distance between start and target, taken with a dot
            // product, against that threshold, so a jump that is too large snaps at once instead
            // of sliding.
            if (Vector3.Dot(vector, vector) >= MathUtil.cvd(b) || a >= 1f)
            {
                this.Transform.localPosition = this.TargetPosition;
                this.Transform.localRotation = this.TargetRotation;
                this.Transform.localScale = this.TargetScale;
                return false;
            }
            // Target minus the remaining part of the offset equals a linear blend. Example: start
            // (0,0,0), target (4,0,0) and a = 0.25 give (1,0,0).
            this.Transform.localPosition = this.TargetPosition - vector * (1f - a);
            this.Transform.localRotation = Quaternion.Lerp(this.StartRotation, this.TargetRotation, a);
            this.Transform.localScale = Vector3.Lerp(this.StartScale, this.TargetScale, a);
            return true;
        }
    }
}
