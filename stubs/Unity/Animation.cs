// Stand-in for Unity (not the real engine): an Animator that tracks its states, fades and parameters; no bones move.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float frameRate = 60f;
		public float length { get; set; }
		public WrapMode wrapMode = WrapMode.Once;
	}

	public class Avatar : Object { }

	public class RuntimeAnimatorController : Object
	{
		readonly AnimationClip[] m_Clips;
		public RuntimeAnimatorController(params AnimationClip[] clips) { m_Clips = clips ?? new AnimationClip[0]; }
		public virtual AnimationClip[] animationClips => (AnimationClip[])m_Clips.Clone();
	}

	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }
		// The clip that plays in place of the controller's clip of that name.
		public AnimationClip this[string name]
		{
			get => overrides.TryGetValue(name, out AnimationClip c) ? c : Original(name);
			set => overrides[name] = value;
		}
		AnimationClip Original(string name) => Array.Find(runtimeAnimatorController?.animationClips ?? new AnimationClip[0], c => c != null && c.name == name);
		public override AnimationClip[] animationClips
		{
			get
			{
				AnimationClip[] clips = runtimeAnimatorController?.animationClips ?? new AnimationClip[0];
				for (int i = 0; i < clips.Length; i++) if (clips[i] != null && overrides.TryGetValue(clips[i].name, out AnimationClip c) && c != null) clips[i] = c;
				return clips;
			}
		}
	}

	public struct AnimatorStateInfo
	{
		public int fullPathHash;
		public float normalizedTime, length, speed, speedMultiplier;
	}

	// One layer ("Base"). A state plays the controller's clip of the same name (1 s long when there is none);
	// its speed multiplier is the float parameter "Speed" + state name when set. Update(dt) advances the states and fades.
	public class Animator : Behaviour
	{
		sealed class Run { internal string name; internal float time; }
		Dictionary<int, float> floats = new Dictionary<int, float>();
		Dictionary<int, bool> bools = new Dictionary<int, bool>();
		Run current = new Run { name = "" }, next;
		float fadeDuration, fadeTime;
		public RuntimeAnimatorController runtimeAnimatorController;
		public Avatar avatar;

		public static int StringToHash(string name)
		{
			byte[] b = Encoding.UTF8.GetBytes(name ?? "");
			return (int)(Texture2D.Crc32(b, 0, b.Length, 0xFFFFFFFF) ^ 0xFFFFFFFF);
		}
		public string GetLayerName(int layerIndex) => layerIndex == 0 ? "Base" : throw new ArgumentOutOfRangeException(nameof(layerIndex));

		float Length(string state)
		{
			AnimationClip[] clips = runtimeAnimatorController?.animationClips;
			AnimationClip clip = clips == null ? null : Array.Find(clips, c => c != null && c.name == state);
			return clip != null && clip.length > 0f ? clip.length : 1f;
		}
		float Multiplier(string state) => floats.TryGetValue(StringToHash("Speed" + state), out float m) ? m : 1f;

		public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => PlayInFixedTime(stateName, layer, normalizedTime * Length(stateName));
		public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f)
		{
			current = new Run { name = stateName, time = fixedTime };
			next = null;
		}
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f)
			=> CrossFadeInFixedTime(stateName, normalizedTransitionDuration * Length(current.name), layer, normalizedTimeOffset * Length(stateName));
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
		{
			if (next != null) current = next;
			next = new Run { name = stateName, time = fixedTimeOffset };
			fadeDuration = fixedTransitionDuration;
			fadeTime = 0f;
			if (fadeDuration <= 0f) { current = next; next = null; }
		}
		public void Update(float deltaTime)
		{
			current.time += deltaTime * Multiplier(current.name);
			if (next == null) return;
			next.time += deltaTime * Multiplier(next.name);
			fadeTime += deltaTime;
			if (fadeTime >= fadeDuration) { current = next; next = null; }
		}
		public bool IsInTransition(int layerIndex) => next != null;
		AnimatorStateInfo Info(Run r)
		{
			if (r == null) return default;
			float length = Length(r.name);
			// speed is always 1 in this stub, whereas Unity reports the speed the state has in its
			// controller.
			return new AnimatorStateInfo { fullPathHash = StringToHash("Base." + r.name), normalizedTime = r.time / length, length = length, speed = 1f, speedMultiplier = Multiplier(r.name) };
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => Info(current);
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => Info(next);
		public void SetFloat(int id, float value) => floats[id] = value;
		/// <summary>
		/// The value is stored but nothing in this stub reads it, so it never changes the state; in
		/// Unity, a controller's transitions can fire on a bool parameter.
		/// </summary>
		public void SetBool(string name, bool value) => bools[StringToHash(name)] = value;

		internal override Component CloneComponent()
		{
			Animator a = (Animator)base.CloneComponent();
			a.floats = new Dictionary<int, float>(floats);
			a.bools = new Dictionary<int, bool>(bools);
			a.current = new Run { name = current.name, time = current.time };
			a.next = next == null ? null : new Run { name = next.name, time = next.time };
			return a;
		}
	}
}
