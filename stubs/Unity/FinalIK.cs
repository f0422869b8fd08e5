// Stand-in for RootMotion's Final IK in Unity (not the real package): the solvers hold their bones, effectors and weights.
using UnityEngine;

namespace RootMotion.FinalIK
{
	public enum FullBodyBipedChain { LeftArm = 0, RightArm = 1 }
	public enum FullBodyBipedEffector { LeftHand = 5, RightHand = 6, LeftFoot = 7, RightFoot = 8 }

	public class FBIKChain { }
	public class IKMappingLimb { }

	public class IKEffector
	{
		public Transform bone;
		public Vector3 position, positionOffset;
		public float positionWeight;
	}

	public class IKSolver
	{
		public class Bone
		{
			public Transform transform;
			public float weight = 1f;
		}
		public Vector3 IKPosition;
		public float IKPositionWeight = 1f;
	}

	public class IKSolverAim : IKSolver
	{
		public Bone[] bones = new Bone[0];
	}

	public class IKSolverFullBodyBiped : IKSolver
	{
		readonly FBIKChain[] chains = { new FBIKChain(), new FBIKChain() };
		readonly IKMappingLimb[] limbs = { new IKMappingLimb(), new IKMappingLimb() };
		readonly IKEffector[] effectors = new IKEffector[9];
		public IKSolverFullBodyBiped() { for (int i = 0; i < effectors.Length; i++) effectors[i] = new IKEffector(); }
		// Final IK's GetChain, GetEffector and GetLimbMapping, under the names the scripts call.
		public FBIKChain glq(FullBodyBipedChain chain) => chains[(int)chain];
		public IKEffector gls(FullBodyBipedEffector effector) => effectors[(int)effector];
		public IKMappingLimb glu(FullBodyBipedChain chain) => limbs[(int)chain];
		// No full-body solve: each effector's bone goes by its offset, then towards its position by its weight;
		// the offsets are then cleared, as Final IK does after each update.
		public void Update()
		{
			foreach (IKEffector e in effectors)
			{
				if (e.bone != null)
				{
					Vector3 p = e.bone.position + e.positionOffset;
					e.bone.position = p + (e.position - p) * Mathf.Clamp01(e.positionWeight * IKPositionWeight);
				}
				e.positionOffset = Vector3.zero;
			}
		}
	}

	public class FullBodyBipedIK : MonoBehaviour
	{
		public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();
	}

	public class AimIK : MonoBehaviour
	{
		public IKSolverAim solver = new IKSolverAim();
	}

	public class RotationLimit : MonoBehaviour { }
}
