/*
 * Loads and switches a 3D stadium environment and keeps its crowd, lighting and camera markers in
 * step with game state. Load turns an index into a "StadiumNN" section name, reads the scene name
 * from Telemetry.SaveStore and records loadedIndex. ChangeMode then runs CreateModeRoutine, which
 * hides or shows the stadium objects, loads the scene and binds the definition when needed, and
 * resets camera, animator and sun state. SetNightLevel drives ToggleSeatZones, which spreads
 * seat-zone and spectator changes over frames and sets isReady when it finishes. sunRotation, with
 * y at -1000 as a "not captured" marker, is shared by CreateModeRoutine, IsSunAboveHorizon and
 * ForceSunInBack.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections;
using System.Collections.Generic;


		/// <summary>
		/// Load 3D-Environment
		/// </summary>
		
namespace n
{

using UnityEngine.SceneManagement;

internal partial class CStadium
{
    internal const int DefaultSeatCount     = 40;
    internal const float DefaultRadius      = 100.0f;
    internal const int DefaultLayerCount    = 8;

    internal const bool DefaultFlag         = false;

	internal string		sceneName;

	internal string		stadiumName;
	/// <summary>
	/// Zero means unseeded; Initialize fills it once from Telemetry.dkf and never replaces a
	/// nonzero seed.
	/// </summary>
	internal uint		randomSeed;

	/// <summary>
	/// -1 means no stadium loaded. Load compares against it to skip reloading the same index, and
	/// ClearGroundAndTexture sets it back to -1 so the next Load goes through.
	/// </summary>
	internal int		loadedIndex		= -1;
	internal int		pendingIndex;

	internal float		lightIntensity		= 1.0f;
	internal float		lightScale;
	internal float		inputAmount;
	internal float		aspectRatio;

	/// <summary>
	/// Set true when a ToggleSeatZones run with enable true completes, or at once by an instant
	/// SetNightLevel. Cleared by the day switch, by ChangeMode to mode 0 and by
	/// ClearGroundAndTexture. CreateModeRoutine uses it to choose indoorObject over outdoorObject.
	/// </summary>
	internal bool		isReady;
	internal bool		isNightState;
	internal bool		isIndoorFallback;
	internal bool		forceSunBack;
	internal bool		unusedFlag;

	internal CStadiumDesc	Definition;
	internal MeshRenderer	groundRenderer;

	internal CStadium.Spectator[] 	spectators;

	internal GameObject		indoorObject;
	internal GameObject		outdoorObject;
	internal GameObject		tempObject;

	internal CStadium.SeatZone[] 	seatZones;

	internal Transform		altRoot;
	internal Transform		unusedRoot;
	/// <summary>
	/// Index 0 is placed in front of the camera and index 1 is its mirror across z; see
	/// PositionCameraMarkers.
	/// </summary>
	internal Transform[]	cameraMarkers;

	internal CStadiumDesc	fallbackDefinition;
	internal GameObject		eventObject;

	internal Light			fallbackLight;
	internal Vector2		sunRange;

	/// <summary>
	/// Applied by GetScaledAspectRatio in CameraMode.id, e.g. 1.7778 becomes about 2.6916.
	/// </summary>
	internal const float	CenterScale	= 1.5140024f;

	internal Direction		sunState;
	/// <summary>
	/// A y of -1000 marks "no rotation captured"; IsSunAboveHorizon treats any y above -500 as
	/// captured.
	/// </summary>
	internal Quaternion		sunRotation;
	internal Vector3		sunForward;

	internal class Spectator
	{
		internal Transform	body;
		internal Transform	head;
		internal Transform[]	bones	= new Transform[2];
		internal SkinnedMeshRenderer	renderer;

		internal bool		Active;
		internal bool		Female;
		internal byte		bodyType;
		internal byte		hairType;

		internal void ResetSpectator()
		{
			body		= head = null;
			renderer	= null;

			ArrayUtil.cib(bones);
		}

		internal void SetVisible(bool visible)
		{
			// Throws if renderer was never assigned; ToggleSeatZones calls this only for Active
			// spectators.
			renderer.enabled	= visible;
		}
	}

	internal class SeatZone
	{
		internal GameObject				 root;
		internal MeshRenderer[]			 renderers;
		internal CStadium.Spectator[]	 seats;

		internal SeatZone(CStadiumDesc.CSeatZone zone)
		{
			root	= new GameObject( zone.m_Root.name );
			// Entries start null and must be filled before ToggleSeatZones runs, because it reads
			// Active on each one.
			seats	= new CStadium.Spectator[ zone.m_Seat.Length ];
		}

		internal void SetActive(bool active)
		{
			// Renderers are cached on the first call only, so MeshRenderers added under root later
			// are never toggled.
			if (renderers == null)
				CacheRenderers();

			for (int i = 0; i < renderers.Length; ++i)
			{
				renderers[i].enabled = active;
			}
		}

		internal void CacheRenderers()
		{
			renderers	= root.GetComponentsInChildren<MeshRenderer>();
		}
	}

	/// <summary>
	/// One shared instance is reused by every yield in ToggleSeatZones instead of allocating one
	/// per frame.
	/// </summary>
	private static readonly WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();

	internal CStadium()
	{
		ga	= global::GameMode.bfx;
		gb	= global::GameMode.bfx;

		stadiumName	= string.Empty;
		loadedIndex	= -1;
		lightIntensity	= 1;

		cameraMarkers	= new Transform[2];
		sunState	= new Direction();

		// Starts at the -1000 sentinel so the first ForceSunInBack captures the light's real
		// rotation.
		sunRotation	= new Quaternion(0.0f, -1000.0f, 0.0f, 0);
		loadedIndex	= -1;
	}

	internal void Initialize(bool instant = false)
	{
		if (randomSeed == 0)
			randomSeed = (uint)Telemetry.dkf();

		if (Definition != null && ga == global::GameMode.bfv)
			Definition.fu(instant);
	}

	internal bool SetNightLevel(float amount, bool instant = false)
	{
		// Night needs a nonzero amount and extra seats on the court, e.g. amount 0.5 with
		// HasExtraSeats true gives night; amount 0 always gives day.
		bool	night	= (amount != 0.0) && CGameTe.Court.HasExtraSeats();

		inputAmount	= amount;
		// Only a change of state starts a toggle, so repeated calls with the same result just
		// record inputAmount and return isReady.
		if (night ^ isNightState)
		{
			isNightState	= night;

			if (night)
			{
				Telemetry.StartRoutine( ToggleSeatZones(instant) );
			}
			else
			{
				Telemetry.StartRoutine( ToggleSeatZones(instant, false) );

				isReady = false;
			}
		
			// An instant switch reports readiness at once instead of waiting for the coroutine to
			// set isReady.
			if (instant)
				isReady	= night;
		}
		
		return isReady;
	}

	/// <summary>
	/// When show is false, the routine waits one frame before each filter step and may stop early.
	/// Enable true disables zone meshes and shows active spectators; false does the reverse.
	/// </summary>
	IEnumerator ToggleSeatZones(bool show, bool enable = true)
	{
		for (int pass = 0; pass < 2; ++pass)
		{
			for (int filterIndex = 0; filterIndex < 3; ++filterIndex)
			{
				if (!show)
					yield return endOfFrame;

				for (int i = 0; i < seatZones.Length; ++i)
				{
					bool	matches;
					string	zoneName = seatZones[i].root.name;
					switch (filterIndex)
					{
					default:
						matches = Telemetry.dmu(zoneName, "COBO"); 
						break;
					case 1:
						matches = Telemetry.dmu(zoneName, "COBO_FLOWER"); 
						break;
					case 2:
						matches = Telemetry.dmu(zoneName, "COBO_CROWD") ||
							 Telemetry.dmu(zoneName, "COBO_AD");
						break;
					}
					
					// Operator precedence makes this matches && ((char == '3') ^ (pass == 0)).
					// Pass 0 handles matching zones whose Telemetry.dlo(zoneName, 5) result is not
					// '3', and pass 1 handles those where it is.
					if (matches && (Telemetry.dlo(zoneName, 5) == '3') ^ (pass == 0))
					{
						seatZones[i].SetActive(!enable);

						foreach (Spectator spectator in seatZones[i].seats)
						{
							if (!spectator.Active)
								continue;

							spectator.SetVisible(enable);
						}
					}
				} // for(i)

				// Parses as (isNightState ^ enable) && !show. If SetNightLevel flipped the state
				// while this run waited, the run stops without touching the animators or isReady.
				if (isNightState ^ enable && !show)
					yield break;
			} // for (filterIndex)
		} // for (pass)

		if (!show)
			yield return endOfFrame;

		// Crowd animator controllers follow the same enable flag only once every zone has been
		// processed.
		for (int j = 0; j < CGameTe.Court.CrowdAnimators2.Length; ++j)
		{
			CGameTe.Court.CrowdAnimators2[j].Controller.enabled = enable;
		}

		if (enable)
			isReady = true;
	}

	/// <summary>
	/// A trial build always uses 7 and a non-positive index falls back to the court's ActiveGround.
	/// For example, 3 gives "Stadium03", while 123 gives "Stadium123" because D2 only sets a
	/// minimum width.
	/// </summary>
	internal int ResolveStadiumName(int index)
	{
		if (CGameSys.m_Trial)
		{
			index	= 7;
		}
		else if (index <= 0)
		{
			index = CGameTe.Court.ActiveGround;
		}

		stadiumName		= string.Concat("Stadium", index.ToString("D2"));

		return index;
	}

    internal void ResetStadium()
    {
        ClearGroundAndTexture();
    }

    internal void ClearGroundAndTexture()
    {
		MeshRenderer	meshRenderer;
		GameObject		ground;

		// Resetting loadedIndex forces the next Load with any index to report a change.
		loadedIndex     = -1;
        isReady         = false;

        if (Definition != null)
        {
	        ground	= Definition.m_Ground;
	        if (ground != null)
	        {
				meshRenderer = ground.GetComponent<MeshRenderer>();
				if (meshRenderer != null)
		        {
					// Renderer.material gives this renderer its own material instance, so only the
					// ground is reset to white.
					meshRenderer.material.SetTexture(lv.jjw, Texture2D.whiteTexture);
	        	}
	        }
        }
        if (cameraMarkers[0] != null)
        {
			// sharedMaterial changes the material asset itself, so every renderer sharing it loses
			// its main texture.
			cameraMarkers[0].GetComponent<MeshRenderer>().sharedMaterial.mainTexture = null;
        }

        Telemetry.dkr(ref tempObject);
    }

	internal bool Load(int index, global::GameMode mode = global::GameMode.ic)
	{
        index        = ResolveStadiumName(index);

        // The "Scene" key is preferred; without it the "Mesh" key is read, defaulting to
        // "Stadium01".
        sceneName    = Telemetry.SaveStore.GetString(stadiumName, "Scene", null);
		if (sceneName == null)
			sceneName	= Telemetry.SaveStore.GetString(stadiumName, "Mesh", "Stadium01");

        // gb and sceneName are updated even when the index is unchanged and the method returns
        // false.
        gb        = mode;

        if (index == loadedIndex)
            return false;
        loadedIndex        = index;

		lightIntensity	= Telemetry.SaveStore.GetFloat(stadiumName, "Light", 1.0f);
		// Dropping Definition makes HasDefinition false until BindDefinition runs after the scene
		// loads.
		Definition	= null;

		return true;
    }

	internal void PositionCameraMarkers(CameraState camera, bool force = false)
	{
		if (cameraMarkers[0] == null)
			return;

        float   savedX,
                savedY;

		// Camera fields are overridden for a single Update(1.0f) pass and then partly restored.
		// fjj and fjk stay at 0, and fjm keeps the old fji.
		camera.fjm   = camera.fji;
		camera.fji   = 1.0f;
        camera.fjj   = camera.fjk    = 0.0f;
		savedX		= camera.cyr.x;
		savedY		= camera.fil.y;
		camera.cyr.x	= 0.0f;

		camera.fil.y = camera.cyr.z > 0.0f ? Mathf.PI : 0.0f;
		camera.Update(1.0f);
        camera.fji	= camera.fjm;
		camera.cyr.x	= savedX;
		camera.fil.y	= savedY;

		for (int side = 0; side < 2; ++side)
		{
			float       sign     = side == 0 ? 1.0f : -1.0f;
			Transform   marker   = cameraMarkers[side];
			// Markers sit just inside the far clip plane so the camera does not clip them away.
			float       distance = camera.fik.farClipPlane - 0.01f;

			Vector3     position = camera.fh.localPosition + camera.fh.forward * distance;
			position.z	*= sign;
			marker.localPosition = position;

			if (sign < 0.0f)
			{
				marker.localRotation	= Quaternion.Euler(0.0f, 180.0f, 0.0f) * camera.fh.localRotation;
			}
			else
				marker.localRotation	= camera.fh.localRotation;

			// This is the frustum height at that distance, 2·tan(fov/2)·d. For example, fov 60 and
			// d 100 give about 115.5 high and, at aspect 1.7778, about 205.3 wide.
			float       size     = (Mathf.Tan(camera.fik.fieldOfView * 0.5f * Mathf.Deg2Rad) * 2.0f) * distance;
			marker.localScale	= new Vector3(size * aspectRatio, size, 1.0f);
		}
	}

	internal float GetScaledAspectRatio()
	{
		return CGameTe.Court.md == CCourt.CameraMode.id ? aspectRatio * CenterScale : aspectRatio;
	}

	internal bool IsIndoor()
	{
		// While ga is still bfx, the stadium type comes from CGameTe.GetStadiumType().
		global::GameMode  md = ga == global::GameMode.bfx ? CGameTe.GetStadiumType() : ga;

		return md == global::GameMode.bfv ? Definition.m_Type == CStadiumDesc.StadiumKind.eo 
							: isIndoorFallback;
	}

	internal string GetChairUmpireName()
	{
		return Telemetry.SaveStore.GetString(
				stadiumName, 
				"ChairUmpire", 
				IsIndoor() ? "ChairUmpireIndoor" : "ChairUmpire"
			);
	}

	internal string GetLineJudgeChairName()
	{
		return Telemetry.SaveStore.GetString(stadiumName, 
						  "LineJudgeChair", 
						  "LineJudgeChair");
	}

	internal Light GetSunLight()
	{
		if (ga == global::GameMode.bfv)
		{
			// Returns null unless the definition has exactly one shadowing light.
			return Definition.m_ShadowingLight.Length == 1 ? Definition.m_ShadowingLight[0] : null;
		}

		return fallbackLight;
	}

	static AssetBundle commonBundle;
	static AssetBundle stadiumBundle;

	internal float GetRadius()
	{
		if (ga == global::GameMode.bfv)
		{
			return Definition != null ? Definition.m_Radius : DefaultRadius;
		}
		return 2000.5f;
	}

	internal float GetMaxHeight(bool far = false)
	{
		if (ga == global::GameMode.bfv)
		{
			return Definition.GetLineJudgeDistance(far);
		}
		return sunRange.y;
	}

	internal float GetMinHeight()
	{
		if (ga == global::GameMode.bfv)
		{
			return Definition.GetLineJudgeX();
		}
		return sunRange.x;
	}

	internal void ChangeMode(global::GameMode mode, bool force = false)
	{
	    // Parses as (mode != ga && ga != bfx) || force, so while ga is bfx only forced calls run.
	    // force is also passed on as the routine's instant flag.
	    if (mode != ga && ga != global::GameMode.bfx || force)
	    {
			if (mode == 0)
				isReady	= false;

			CGameSys.m_pCurrent.StartCoroutine(CreateModeRoutine(mode, force));
	    }
	}

	internal static void LogLoadedScenes()
	{
		int	count = SceneManager.sceneCount;
		for (int i = 0; i < count; ++i)
		{
			Scene	scene	= SceneManager.GetSceneAt(i);
			Debug.LogFormat("Scene {0} = {1} ({2})\n", i, scene.path, scene.name);
		}
	}

	internal static bool IsSceneOnDisk(string name)
	{
		return false;
	}

	internal bool LoadStadiumScene()
	{
		// The name comparison ignores case, and a match returns false without loading.
		if (SceneManager.GetActiveScene().name.Equals(sceneName, System.StringComparison.OrdinalIgnoreCase))
			return false;

		if (gb == global::GameMode.bfv)
		{
			if (IsSceneOnDisk(sceneName))
			{
				Debug.LogFormat("===> Going to load scene '{0}' from Disk, not Asset Bundle\n", sceneName);
			}
			else
			{
				// The common bundle is loaded once and kept in a static field; only the
				// per-stadium bundle is swapped.
				if (commonBundle == null)
					commonBundle	= SaveStream.drj("Stadium-Common");

				// Unload(true) also destroys objects loaded from the previous stadium bundle.
				if (stadiumBundle != null)
					stadiumBundle.Unload(true);

				stadiumBundle	= SaveStream.drj(string.Format("Stadium-{0}", SaveStream.ToFolder(sceneName)));

				LogLoadedScenes();
			}
		}

    	// Non-additive LoadScene replaces the loaded scenes and completes on the next frame.
    	SceneManager.LoadScene(sceneName);

		return true;
	}

	void RefreshReflectionProbes()
	{
		if (ga != global::GameMode.bfv)
			return;

		ReflectionProbe[]   probes	= Definition.m_Extra.GetComponentsInChildren<ReflectionProbe>();
		// Clears the Menu3D and Player layer bits from each probe's culling mask.
		int					mask	= ~((1 << LayerMask.NameToLayer("Menu3D")) | (1 << LayerMask.NameToLayer("Player")));

		for (int i = 0; i < probes.Length; ++i)
		{
			ReflectionProbe probe	= probes[i];

	        // Probes become realtime with rendering triggered only by RenderProbe, one face per
	        // slice.
	        probe.mode				= ReflectionProbeMode.Realtime;
	        probe.refreshMode		= ReflectionProbeRefreshMode.ViaScripting;
			probe.timeSlicingMode	= ReflectionProbeTimeSlicingMode.IndividualFaces;

#pragma warning disable 618
	        probe.cullingMask		&= mask;
#pragma warning restore 618

			probe.RenderProbe();
		}
	}

	internal IEnumerator CreateModeRoutine(global::GameMode mode, bool instant)
	{
		// Captured before ga changes so the show/hide branch runs only on a real mode change.
		bool	wasCurrentMode	= mode == this.ga;
		CCourt	game	= CGameTe.Court;

		// Puts the captured sun rotation back on the light before switching.
		if (!instant && IsSunAboveHorizon())
		{
			Light   sun = GetSunLight();
	        sun.transform.rotation    = sunRotation;
		}

		ga		= mode;

		if (instant)
		{
			// Falls back to "1.7777" when the camera setting is missing; game.ob.gxe is only used
			// in the warning text.
			aspectRatio	= ParseAspectRatio(game.ob.GetString("Camera", "AspectRatio", "1.7777"), game.ob.gxe);
		}
		else if (!wasCurrentMode)
		{
			// Leaving bfv hides every stadium object and shows altRoot; entering bfv does the
			// reverse.
			if (ga != global::GameMode.bfv)
			{
				if (Definition != null)
				{
					Definition.gameObject.SetActive(false);
					Definition.m_Ground.SetActive(false);
					Definition.m_Extra.SetActive(false);
					indoorObject.SetActive(false);
					outdoorObject.SetActive(false);
				}

				if (altRoot != null)
					altRoot.gameObject.SetActive(true);
			}
			else
			{
				if (altRoot != null)
					altRoot.gameObject.SetActive(false);

				// If the scene is already active, the existing objects are reactivated instead of
				// reloading the scene.
				if (Definition != null && SceneManager.GetActiveScene().name == sceneName)
				{
					Definition.gameObject.SetActive(true);
					Definition.m_Ground.SetActive(true);
					Definition.m_Extra.SetActive(true);
					(isReady ? indoorObject : outdoorObject).SetActive(true);
				}
				else if (loadedIndex >= 0)
				{
					bool	savedFlag	= Localizer.hyf;
					Localizer.hyf	= false;

					Debug.LogFormat("\tLoading 3D Stadium {0}", sceneName);
					SceneManager.LoadScene(sceneName);
					// Waits one frame so the LoadScene call has completed before BindDefinition
					// looks up the new scene.
					yield return null;
					BindDefinition();

					Localizer.hyf	= savedFlag;
				}
			}
		}

		if (loadedIndex >= 0)
			game.LoadCourtTextures();

		if (instant)
			sunRotation.y	= -1000.0f;

		// Every mode but bfv forces forward rendering on all split cameras.
		bool	indoorFlag	= !(mode == global::GameMode.bfv);

		for (int i = 0; i < CGameTe.SplitCameras.Length; ++i)
		{
			CameraState	cameraState = CGameTe.SplitCameras[i];
			cameraState.fik.renderingPath	= (indoorFlag ? RenderingPath.Forward : RenderingPath.UsePlayerSettings);
		}

		if (ga == global::GameMode.bfv)
		{
			Initialize(instant);

			// Starts animator tracks 10 through 17 on the court, eight in all.
			for (int i = 0; i < 8; ++i)
			{
				AnimationTrack	track	= game.Animators[10 + i];
				track.Begin(AnimState.bby, false, default(Fixed), AnimState.Default);
			}
		}

		game.ApplyCameraLayout(false);
		game.ApplyVisibility(-111, false);
		game.hy(false);

		// Resetting sunState and the sunRotation sentinel makes the next ForceSunInBack recapture
		// and reorient the light.
		sunState.Set(0);
		sunRotation.y	= -1000.0f;
		RefreshReflectionProbes();
	}

	internal static float ParseAspectRatio(string text, string source)
	{
		string[]	parts	= Telemetry.dlx(text, ':');
		// With two parts the ratio is their quotient, e.g. if cwf yields 16 and 9, about 1.7778.
		// One part, or three or more, uses only the first.
		float		ratio	= parts.Length == 2 ? MathUtil.cwf(parts[0]) / MathUtil.cwf(parts[1]) : MathUtil.cwf(parts[0]);

		// Zero or NaN is replaced by 16/9 after a warning.
		if (ratio == 0.0f || float.IsNaN(ratio))
		{
			Debug.LogWarningFormat("Incorrect [Camera]AspectRatio '{0}' in '{1}'", text, source);
			ratio	= 1.7777778f;
		}

		return ratio;
	}

	internal bool IsSunAboveHorizon()
	{
		return sunRotation.y > -500.0f;
	}

	internal void ForceSunInBack(bool force = false)
	{
		// In bfv without forceSunBack, the light is only reset to the captured rotation, and only
		// when forced.
		if (!forceSunBack && ga == global::GameMode.bfv)
		{
			if (force && IsSunAboveHorizon())
			{
				Light   sun = GetSunLight();
				if (sun != null)
					sun.transform.rotation  = sunRotation;
			}

			return;
		}

		// Unless forced, nothing happens while the main camera's bis already equals the stored
		// sunState.
		if (CGameTe.MainCamera.bis == sunState && !force)
			return;

	    Light    light  = GetSunLight();
	    if (light != null)
	    {
	        // The light's rotation is captured only once, while the sentinel is in place.
	        if (!IsSunAboveHorizon())
	        {
		        sunRotation    = light.transform.rotation;
		        sunForward     = sunRotation * Vector3.forward;
	        }
			       	        
			Quaternion  rotation	= sunRotation;
	        // If (int)bis is -1 and sunForward.z is 0.5, the product is negative, so the light is
	        // turned 180 degrees about Y.
	        if ((sunForward.z * (int)CGameTe.MainCamera.bis) < 0.0f)
		        rotation	= Quaternion.Euler(0.0f, 180.0f, 0.0f) * rotation;

			light.transform.rotation	= rotation;
		}

	    sunState.Set((int)CGameTe.MainCamera.bis);
	}

	public bool HasDefinition()
	{
		// Requires both the definition and its PropComponents to be set.
		return Definition != null && Definition.PropComponents != null;
	}
}

}
