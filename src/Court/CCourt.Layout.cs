/*
 * Holds the state of one court: its scene objects, players, crowd, scores and timers, plus its
 * camera layout and court textures. The constructor sizes the arrays and sets a default camera
 * that later feeds `ApplyCameraLayout` in single view. `Reset3` (called as `ReleaseAll` for a full
 * free) tears those objects down again. `ApplyCameraLayout` works out the view scale and screen
 * borders and publishes them to the "Intern" section of `Telemetry.SaveStore`, then sets up one
 * full-screen camera or two half-screen cameras. `LoadCourtTextures` uses `GetCourtFolder` to find
 * the court's files, optionally blends a worn texture over the court texture, reads HUD positions
 * from the folder's Court.Ini and finally calls `RebuildScene`.
 */
using UnityEngine;

namespace n
{
  internal partial class CCourt
  {

    /* ============================================================== *
     *  Court specific
     * ============================================================== */

    internal const int
      ServeHeightOffset = 137,
      ServeDistanceLong = 1189,
      VirtualWidth = 640,
      TrialCourtIndex = 7,
      PlayerCount = 4,
      NetHeight = 150,
      FarBoundary = 1800,
      NearBoundary = 1800,
      LobHeight = 800,
      HighBallHeight = 1000,
      MaxBallDistance = 2000,
      BaselineDistance = 1850,
      OutOfBoundsY = -845,
      SidelineOffset = 350,
      CourtCategoryBase = 8,
      ReplayCourtIndex = 7,
      AutoBaseCourtCount = 8,
      EventSlotCount = 32,
      EventSlotMask = 31,
      SideCount = 2,
      SetCount = 2,
      ShotCount = 10;
    internal const float
      NetOffset = 50f,
      BounceFactor = 0.4f,
      SpinFactorHigh = 0.8f,
      SpinFactorMid = 0.6f,
      HalfFactor = 0.5f;

    internal static readonly Fixed
      BaseReachDistance,
      LineMarkerRight,
      BaseUnit,
      HalfCourtWidth,
      CourtLength,
      DiveAnimationSet,
      CelebrateAnimationSet,
      ServeBoxDepth,
      DoublesWidth,
      IdleAnimationSet,
      SidelineMargin,
      BaselineMargin,
      DoublesAlleyWidth;

    internal static string
      DefaultSurfaceName;
    internal static string[]
      CallNames,
      CourtNames;

    internal string
      CourtSceneName,
      LevelName,
      Label,
      ActiveKey,
      DefaultKey;
    //
    // Set when entering a level
    //
    internal int
      NextPointTime,
      CallDeadline,
      LeftScore,
      ClockScale,
      CallIndex,
      ServingSide,
      ActiveGround,
      GamesLeft,
      ExtraMinutes,
      ExtraScoreTimer,
      FaultCooldown,
      Counter,
      BallIndex;
    internal bool
      IsReady,
      IsServing,
      ChallengeMade,
      BallLanded,
      IsSwapped,
      Doubles,
      IsLetServe,
      IsDoublesPair,
      BigMoment,
      Applauding,
      Cheered,
      IsInPlay,
      IsLocalOwner,
      IsLoaded,
      IsCameraLocked,
      ClosedRoof,
      ClockEnabled,
      Config,
      ShowShadow,
      AutoPlay,
      IsSplitScreen,
      ColonVisible,
      AutoAdjustScores,
      Replay,
      IsTimeout,
      IsPaused,
      IsActive;
    internal static Counter2[]
      CounterPool;
    internal float
      ServeBias,
      RallySpeed,
      AttritionLevel;
    internal int
      CurrentSet,
      CurrentGame,
      CurrentPoint;
    internal CameraSetup
      GameCamera,
      Conditions;
    internal string
      CourtTexturePath,
      CourtKey,
      BackgroundName,
      ClockTextNoColon,
      CheatBuffer,
      LoadedCourtKey;
    internal string[]
      PlayerNames,
      PlayerLabels;
    internal string
      MatchTitle,
      Commentator,
      LineJudgeName;
    internal global::CGameSys.CIniEntry
      InfoIniEntry,
      ServeIniEntry;
    internal Texture2D
      CourtTexture;
    internal int
      FrameCount,
      HomeSide,
      ActiveSlot,
      CurrentSet2,
      ScoreDelta,
      BallSpeed,
      Advantage,
      AltTargetIndex,
      Outcome,
      RallyPhase;
    internal bool[]
      PlayerActive;
    internal int[]
      PlayerCounts;
    internal int
      CurrentPlayer,
      Receiver,
      PrevPlayer,
      PrevPrevPlayer,
      SavedPrevPlayer,
      BounceCount,
      GiveUpTeam;
    internal int[]
      PlayerStates;
    internal int[][]
      SetScores,
      PenaltyTable;
    internal int[]
      FaultCounts,
      DoubleFaults,
      ElapsedSeconds,
      BonusSeconds;
    internal int
      ServeTimer,
      ClockOffset,
      ReplayTimer,
      BallTimer,
      HistoryCount,
      GuardPressure,
      HitTimer,
      BounceTimer,
      NetTimer,
      FaultTimer,
      ResetTimer;
    internal BallState[][]
      BallStates,
      BallStatesAlt;
    internal BallState[]
      AverageStats,
      BaselineStats;
    internal float
      BallX,
      BallY,
      BallZ,
      CourtScale,
      NetScale,
      ShadowScale;
    internal Fixed
      BallOffset,
      BallDistance,
      ForehandAnim,
      BackhandAnim,
      Gravity,
      Acceleration,
      ShotPower,
      DiveStartAnim,
      CelebrationStartAnim,
      ApplauseTimer,
      ApplauseLevel,
      ElapsedOffset,
      CooldownEnd,
      LastActionTick,
      ChangeEndAnim,
      TimeoutAnim,
      ReplayAnim,
      SlowAnim,
      Bounce,
      BaseTime,
      RestartAnim;
    internal bool
      IsCrowdOn,
      AllowServe,
      AllowReturn,
      HasRecordedHit,
      HasNet,
      HasLiftOff,
      IsLightingOn,
      IsTextureShared;
    internal int
      LastHitIndex,
      RecordedAction,
      CourtSide,
      LastHitter,
      ActionStage,
      EventParamA,
      EventParamB,
      ReplayStart,
      ReplayEnd,
      PlayerLoadoutMask;
    internal int[]
      SetTotals,
      GameTotals;
    internal global::ActorState
      Ball;
    internal global::PlayerController[]
      Players;
    internal global::AnimationTrack[]
      Animators;
    internal global::Direction
      CrowdSound;
    internal float
      ViewScale,
      SideSign,
      ViewOffsetX,
      ViewOffsetXRight,
      ViewBorder;
    internal UnityEngine.GameObject
      CourtRoot;
    internal CObject3D
      BallShadow,
      BallMarker,
      BallLine,
      LinesObject;
    internal CObject3D[]
      BallBoys,
      BallBoyStands;
    internal CObject3D
      NetObject,
      ChairUmpire;
    internal UnityEngine.Transform
      CameraTransform,
      CourtTransform;
    internal UnityEngine.Quaternion
      CameraRotation,
      CourtRotation;
    internal UnityEngine.Vector3
      CameraPosition;
    internal CObject3D[]
      CameraMen,
      LineJudges,
      LineJudgeSpares,
      CrowdAnimators;
    internal CAnimator[]
      PlayerAnimators;
    internal CCrowdAnimator[]
      CrowdAnimators2;
    internal CObject3D[][][][]
      CrowdModels;
    internal BallMarker2[]
      LineMarkers;
    internal CAnim3D[]
      AnimClips;
    internal CStadium
      Stadium;
    internal global::TrajectoryView
      Aim;
    internal global::ShotState[][]
      CourtSurfaces;
    internal const int
      SlotsPerSide = 2;
    private static UnityEngine.AssetBundle
      CourtBundle;
    internal CourtOverlay[]
      Overlays;
    private static readonly string[]
      BundleNames;
    private static readonly UnityEngine.GameObject[]
      CachedObjects;
    private static UnityEngine.Material[]
      CourtLineMaterials;
    private static readonly string[]
      SceneNames;
    private static readonly int[][]
      ColorIndices;
    private static readonly Fixed[]
      ReplayAnims,
      ShotAnims;
    private static string[]
      ShotNames;
    internal UnityEngine.Texture2D
      DangerTexture;
    internal bool
      DangerTextureFromCache;
    internal int
      FrameIndex;
    private static readonly string[]
      CourtTextureNames;
    private static readonly int[]
      CourtTextureIds;
    private static readonly Fixed[]
      DistanceBuffer;
    internal bool
      CheatTyped;
    private static readonly int[][]
      DefaultTable;
    private const int
      MaxTextureBytes = 1048576;
    private const string
      HtmlFooter = "</body>\n</html>\n";
    private static readonly CourtColumn[]
      Columns;
    internal static string
      ReplayFolder,
      ReplayFileName;
    private const int
      AutoSideValue = -111,
      FastSpeed = 250,
      DefaultPressure = 15;
    private static Fixed
      DefaultMaterial;
    private static readonly float[]
      ServiceTimers;
    private static global::Quad
      LeftCourtTexture,
      RightCourtTexture;
    private static readonly global::Direction
      ScoreCache;
    private static CObject3D
      CurrentMarker;
    internal int
      ElapsedMinutes;
    private static string
      CourtNameOverride;

    internal CCourt()
    {
      // `IsCustomState` compares `aes` against this same value, so a newly built court reports
      // false until `aes` is changed elsewhere.
      aes = global::Difficulty2.xt;
      Label = string.Empty;

      IsActive = true;
      GameCamera = new CameraSetup();
      Conditions = new CameraSetup();
      CourtKey = string.Empty;
      CheatBuffer = string.Empty;
      // These two-element arrays follow `SideCount`; `IsRallyActive` reads both entries of
      // `FaultCounts`, so both must exist.
      PlayerNames = new string[2];
      PlayerLabels = new string[2];
      PlayerActive = new bool[ 2 ];
      PlayerCounts = new int[ 2 ];
      PlayerStates = new int[ 7 ];
      SetScores = ArrayUtil.chr<int>( 5, 2, true );
      PenaltyTable = ArrayUtil.chr<int>( 5, 2, true );
      FaultCounts = new int[ 2 ];
      DoubleFaults = new int[ 2 ];
      ElapsedSeconds = new int[ 6 ];
      BonusSeconds = new int[ 6 ];
      BallStates = ArrayFactory.es( 6, 2 );
      BallStatesAlt = ArrayFactory.es( 8, 2 );
      AverageStats = ArrayUtil.chq<BallState>( 2, true );
      BaselineStats = ArrayUtil.chq<BallState>( 2, true );
      SetTotals = new int[ 2 ];
      GameTotals = new int[ 2 ];
      Ball = new global::ActorState();
      Players = ArrayUtil.chq<global::PlayerController>( 4, true );
      Animators = ArrayUtil.chq<global::AnimationTrack>( 18, true );
      CrowdSound = new global::Direction();
      BallBoys = new CObject3D[ 2 ];
      BallBoyStands = new CObject3D[ 4 ];
      CameraMen = new CObject3D[ 2 ];
      LineJudges = new CObject3D[ 10 ];
      LineJudgeSpares = new CObject3D[ 4 ];
      CrowdAnimators = new CObject3D[ 8 ];
      PlayerAnimators = new CAnimator[ 10 ];
      CrowdAnimators2 = new CCrowdAnimator[ 8 ];
      // `CrowdModels` is built as a 2 by 2 by 2 by 8 grid; `Reset3` walks it with four nested
      // loops and relies on every level being allocated here.
      CrowdModels = ArrayUtil.cht<CObject3D>( 2, 2, 2, 8, true );
      AnimClips = ArrayUtil.chq<CAnim3D>( 13, true );
      Stadium = new CStadium();
      Aim = new global::TrajectoryView();
      CourtSurfaces = ArrayFactory.et( 32, 2 );
      Overlays = ArrayUtil.chq<CourtOverlay>( 5, true );
      ElapsedMinutes = -1;
      IsReady = true;
      // These defaults are the single-view camera: in single view `ApplyCameraLayout` copies
      // `GameCamera` into `Conditions` before reading the live camera back.
      GameCamera.Angle = 0.3008f;
      GameCamera.Height = 885f;
      GameCamera.Dist = 3088f;
      GameCamera.Focal = 1.4356f;
      GameCamera.Orientation.Set( 1 );
      SideSign = 1f; // the camera's side as the players' (SwapSides turns it; UpdateCamera multiplies by it)

      // Each of the four players starts with `ActiveSide` equal to its index, 0 to 3.
      // `ApplyCameraLayout` instead groups players by `i & 1`, so players 0 and 2 count as one
      // side and 1 and 3 as the other.
      for( int i = 0; i < PlayerCount; ++i ) {
        Players[ i ].ActiveSide = i;
      }
      BackhandAnim = (Fixed)1;
    } // End of CCourt()

    /// <summary>
    /// Is the option set?
    /// </summary>
    internal bool HasOption( global::ObjectFlag flag ) {
      // This is a bitwise test, so a `flag` made of several bits returns true as soon as any one
      // of them is set in `nk`. For example, with `nk` = 0b0100 and `flag` = 0b0110 the result is
      // true.
      return( ( nk & flag ) != 0 );
    } // End of CCourt.HasOption

    /// <summary>
    /// Is a rally running without faults on either side?
    /// </summary>
    internal bool IsRallyActive() {
      // One fault on either side makes this false even while `RallyPhase` is nonzero. When
      // `RallyPhase` is zero it is false whatever the fault counts are.
      return( ( RallyPhase != 0 ) && ( FaultCounts[ 0 ] == 0 ) && ( FaultCounts[ 1 ] == 0 ) );
    } // End of CCourt.IsRallyActive

    /// <summary>
    /// Free all the court resources
    /// </summary>
    internal void ReleaseAll() {
      // A full free; calling `Reset3()` with the default `false` only resets the four players and
      // keeps every scene object.
      Reset3(true);
    } // End of CCourt.ReleaseAll

    /// <summary>
    /// Is the court custom?
    /// </summary>
    /// <returns></returns>
    internal bool IsCustomState() {
      return( aes != global::Difficulty2.xt );
    } // End of CCourt.IsCustomState

    /// <summary>
    /// Free the main court
    /// </summary>
    internal void Reset3( bool bFreeAll = false ) {
      int
        i;

      // Everything inside this block runs only on a full free. The player reset loop below runs in
      // both modes and receives the same flag.
      if( bFreeAll ) {
        ob = null;
        Telemetry.Free( ref CourtTexture, IsTextureShared );
        Stadium.ClearGroundAndTexture();
        // Each non-null crowd model is released and its slot set to null, so a second full free
        // skips it instead of releasing it twice.
        for( i = 0; i < CrowdModels.Length; ++i ) {
          for( int
            k = 0;
            k < CrowdModels[i].Length;
            ++k
          ) {
            for( int
              m = 0;
              m < CrowdModels[i][k].Length;
              ++m
            ) {
              for( int
                n = 0;
                n < CrowdModels[i][k][m].Length;
                ++n
              ) {
                if( CrowdModels[ i ][ k ][ m ][ n ] != null ) {
                  CrowdModels[ i ][ k ][ m ][ n ].Release();
                  CrowdModels[ i ][ k ][ m ][ n ] = null;
                }
              }
            }
          }
        }
        for( i = 0; i < CrowdAnimators.Length; ++i ) {
          if( CrowdAnimators[i] != null ) {
            CrowdAnimators[i].Release();
            CrowdAnimators[i] = null;
          }
        }
        // Animation clips are kept for reuse; only their speed is reset, and the entries are not
        // nulled.
        for( i = 0; i < AnimClips.Length; ++i ) {
          AnimClips[i].ResetSpeed();
        }
        // The two static `CachedObjects` are freed only when `CourtRoot` exists. Because the cache
        // is static, it is shared by every `CCourt` instance.
        if( CourtRoot != null ) {
          Telemetry.dkr( ref CourtRoot );
          Telemetry.dkr( ref CachedObjects[ 0 ] );
          Telemetry.dkr( ref CachedObjects[ 1 ] );
        }
        // A non-null `BallShadow` is taken to mean the line, marker, net, umpire, ball and lines
        // objects all exist too, since those are released with no checks of their own.
        if( BallShadow != null ) {
          BallLine.Release();
          BallLine = null;
          BallShadow.Release();
          BallShadow = null;
          BallMarker.Release();
          BallMarker = null;
          NetObject.Release();
          NetObject = null;
          ChairUmpire.Release();
          ChairUmpire = null;
          Ball.bhr();
          Ball = null;
          LinesObject.Release();
          LinesObject = null;
          // `BallBoys` and `CameraMen` are both two-element arrays, so one loop covers them. The
          // four-element stand and spare arrays get their own loop.
          for( i = 0; i < 2; ++i ) {
            if( BallBoys[ i ] != null ) {
              BallBoys[ i ].Release();
            }
            if( CameraMen[ i ] != null ) {
              CameraMen[ i ].Release();
            }
          }
          for( i = 0; i < 4; ++i ) {
            if( BallBoyStands[ i ] != null ) {
              BallBoyStands[ i ].Release();
            }
            LineJudgeSpares[ i ].Release();
          }
          ArrayUtil.cib( PlayerAnimators );
          ArrayUtil.cib( CrowdAnimators2 );
        }
        Telemetry.Free( ref DangerTexture, DangerTextureFromCache );
      }
      for( i = 0; i < PlayerCount; ++i ) {
        Players[ i ].ResetState( bFreeAll );
      }
      if( bFreeAll ) {
        // The bound of 5 matches the five `Overlays` made in the constructor.
        for( i = 0; i < 5; ++i ) {
          Overlays[ i ].Restore();
        }
      }
    } // End of CCourt.Reset3

    /// <summary>
    /// Set up the camera views and the screen borders
    /// </summary>
    /// <param name="bPartial"></param>
    internal void ApplyCameraLayout( bool bPartial = false ) {
      int
        i,
        nPlayerCount = 0;

      // `nPlayerCount` is a bitmask, not a count: each human player sets bit `i & 1`. Humans in
      // slots 0 and 1 give 3, while humans only in slots 0 and 2 give 1. Players with `fwn` set
      // are skipped while `NetBase.kio` is `kik`.
      for( i = 0; i < PlayerCount; ++i ) {
        if ( Players[ i ].Car.Soul == SoulKind.Human ) {
          if( (global::NetBase.kio == global::NetBase.EStatus.kik) && (Players[i].fwn)) {
            continue;
          }
          nPlayerCount |= 1 << ( i & 1 );
        }
      }
      Stadium.unusedFlag = false;
      // Outside `GameMode.bfv`, any `ezg` value of 5 or more triggers `cjx(3)` before the layout
      // is computed.
      if( ( Stadium.ga != global::GameMode.bfv ) && ( CGameTe.ezg.cju() >= 5 ) ) {
        CGameTe.ezg.cjx( 3 );
      }

      int nScreenCount = CGameTe.ezb.cju();

      // In team demo mode a screen count of 1 becomes 0, so the shared-screen branch of
      // `bWideScreen` below can never fire there.
      if (CGameSys.m_DemoMode == DemoMode.Team)
      {
        if (nScreenCount == 1)
        {
          nScreenCount = 0;
        }
      }

      // Two views are used when the screen count is 2. They are also used with a count of 1 when
      // humans sit in both slot parities (mask 3), provided the network status is not `kik` or
      // `HasFlag()` is true.
      bool
        bWideScreen = (nScreenCount == 2) || 
          ((nScreenCount == 1) && (nPlayerCount == 3) && ((global::NetBase.kio != global::NetBase.EStatus.kik) || (HasFlag())));

      // `ViewScale` compares 4:3 against the UI ratio; for example, a 16:9 ratio gives 0.75, which
      // is halved to 0.375 in two-view mode. The snap below stops a nearly 4:3 ratio from
      // producing tiny borders.
      ViewScale = 1.3333334f / UiText.m_Ratio;

      // With a scaled stadium aspect of 4:3, `fEnvAspectRatio` is exactly 640, the virtual width.
      float 
        fEnvAspectRatio = VirtualWidth * Stadium.GetScaledAspectRatio() / 1.3333334f,
        fCameraScreenSize;
      
      if( bWideScreen ) {
        ViewScale *= 0.5f;
      }

      if (Mathf.Abs(ViewScale - 1f) < 0.001f)
      {
        ViewScale = 1;
      }

      // `ViewBorder` is half the extra virtual width the camera sees. At `ViewScale` 0.75 the
      // camera spans 853.33 units, so the border is 106.67; when `ViewScale` is above 1 the border
      // is negative.
      fCameraScreenSize = VirtualWidth / ViewScale;

      ViewBorder = ( fCameraScreenSize - VirtualWidth ) / 2f;
      // `ViewOffsetX` is clamped at 0 in the first branch and floored in the second.
      // `ViewOffsetXRight` keeps the raw value in both.
      if( ViewScale <= 1.0f ) {
        ViewOffsetX = Mathf.Max( 0f, ( fEnvAspectRatio - fCameraScreenSize ) / 2f );
        ViewOffsetXRight = ( fEnvAspectRatio - fCameraScreenSize ) / 2f;
      } else {
        ViewOffsetX = Mathf.Floor( ( fEnvAspectRatio * ViewScale - VirtualWidth ) / 2f );
        ViewOffsetXRight = ( fEnvAspectRatio * ViewScale - VirtualWidth ) / 2f;
      }

      if( Mathf.Abs( ViewOffsetX ) < 0.5f ) { // assume a rounding error
        ViewOffsetX = 0f;
      }

      // The four border values go into the "Intern" section for other readers. With a border of
      // 106.67 the left edge is -106.67 and the right edge is 746.67.
      global::Telemetry.SaveStore.SetDouble( "Intern", "WideBorder", ViewBorder );
      global::Telemetry.SaveStore.SetDouble( "Intern", "WideBorderNeg", Mathf.Min( 0f, ViewBorder ) );
      global::Telemetry.SaveStore.SetDouble( "Intern", "WideBorderLeft", -ViewBorder );
      global::Telemetry.SaveStore.SetDouble( "Intern", "WideBorderRight", VirtualWidth + ViewBorder );

      if( bWideScreen ) { // two views
        md = CameraMode.id;
        CGameTe.SplitCameras[ 1 ].SetActive( true );
        // The fixed split-screen camera values apply only in `bfv` mode or when the saved "Custom"
        // camera option is on. Otherwise `Conditions` keeps whatever it held before.
        if( (Stadium.ga == global::GameMode.bfv) || global::Telemetry.SaveStore.GetBool( "Camera", "Custom", false ) ) {
          Conditions.Angle = 0.1492f;
          Conditions.Height = 459f;
          Conditions.Dist = 3293f;
          Conditions.Focal = 1.4859f;
        }
        bool bSwap = global::Telemetry.SaveStore.GetBool( "Game", "SplitScreenSwap", false );

        for( i = 0; i < 2; ++i ) {
          CameraState c = CGameTe.SplitCameras[ i ];

          // Camera 0 gets the viewport rect starting at y 0 and camera 1 the rect starting at y
          // 0.5, each half the screen's height.
          c.fik.rect = ( i != 0 ) ? new Rect( 0, 0.5f, 1, 0.5f ) : new Rect( 0, 0, 1, 0.5f );
          c.cyr.y = Conditions.Height;
          c.fil.x = -Conditions.Angle;
          // The two cameras sit at opposite z. Without the swap option, camera 0 goes to -Dist and
          // camera 1 to +Dist, and "SplitScreenSwap" exchanges them.
          c.cyr.z = ((i == 0) == bSwap) ? Conditions.Dist : -Conditions.Dist;
          c.fil.y = 0f;
          // A camera on the positive z side is turned by PI about y, so the two cameras look in
          // opposite directions along z.
          if( c.cyr.z > 0 ) {
            c.fil.y = c.fil.y + Mathf.PI;
          }
          if( c.fjh ) {
            c.fit = 1.5140024f;
          }
          CGameTe.bpr( c, CGameTe.MainCamera.cyu * 0.2f, CGameTe.MainCamera.fix, false );
          c.fjf = ( CameraFollowMode )global::Telemetry.SaveStore.GetInt( "Camera", "FollowMode", 0, true );
          c.buh( Stadium );
        }
        // The markers follow split camera 0 only, with the flag set to true for the two-view case.
        Stadium.PositionCameraMarkers( CGameTe.SplitCameras[ 0 ], true );
      }
      else { // single view
        CameraState c = CGameTe.MainCamera;

        // Only the starting point comes from `GameCamera`: `Focal`, `Height`, `Dist` and `Angle`
        // are read back from the live main camera further down.
        Conditions.CopyFrom( GameCamera );
        CGameTe.SplitCameras[ 1 ].SetActive( false );
        // A partial layout skips `bpr(null)` and keeps the camera's current setup.
        if( !bPartial ) {
          CGameTe.bpr( null );
        }
        c.fik.rect = new Rect( 0, 0, 1, 1 );
        // Mode `ie` is chosen only for a networked `kik` session on a non-host without
        // `HasFlag()`. Every other case uses `ib`.
        if( ( global::NetBase.kio == global::NetBase.EStatus.kik )
            && ( !global::NetBase.IsHost )
            && ( !HasFlag() )
        ) {
          md = CameraMode.ie;
        }
        else {
          md = CameraMode.ib;
        }
        global::CameraPreset
          bNear = (global::CameraPreset)global::CGameTe.ezg.cju();
        bool
          bOut = Mathf.Abs( c.fiy ) < 0.1f;

        // The yaw is reset to face along z on a full layout or for presets `bhi` and `bhj`. For
        // presets `bhe` or 0 and below it is reset only when `fiy` is within 0.1 of zero.
        if( !bPartial
            || ( bNear == global::CameraPreset.bhi )
            || ( bNear == global::CameraPreset.bhj )
            || ( (bNear <= 0) && bOut )
            || ( (bNear == global::CameraPreset.bhe) && bOut )
        ) {
          c.fil.y = ( c.cyr.z > 0 ) ? Mathf.PI : 0f;
        }
        // `Dist` is stored as an absolute value and `Angle` is negated, which mirrors the two-view
        // branch, where `fil.x` is set to -`Angle` and z is signed per camera.
        Conditions.Focal = c.fis;
        Conditions.Height = c.cyr.y;
        Conditions.Dist = Mathf.Abs( c.cyr.z );
        Conditions.Angle = -c.fiv;
        c.fjf = ( CameraFollowMode )global::Telemetry.SaveStore.GetInt( "Camera", "FollowMode", 0, true );
        c.buh( Stadium );
        Stadium.PositionCameraMarkers( c, false );
        // With `fjh` set, `fit` is the camera aspect over the stadium aspect, never below 1. For
        // example, 16:9 over 4:3 gives 1.333.
        if( c.fjh ) {
          c.fit = Mathf.Max( 1f, c.fik.aspect / Stadium.GetScaledAspectRatio() );
        }
      }
    } // End of CCourt.ApplyCameraLayout

    /// <summary>
    /// Get the path to one of the court folders
    /// </summary>
    /// <param name="nCourt"></param>
    /// <returns></returns>
    internal static string GetCourtFolder( int nCourt )
    {
      // Indexes up to and including the limit (default 8) are base courts. With the limit at 8,
      // court 3 maps to "Courts/Court03/" and court 10 to "Courts/CustomCourt02/".
      int nAutoCourtLimit = global::Telemetry.SaveStore.GetInt( "Intern", "AutoNbBaseCourt", 8, true );
      if( nCourt > nAutoCourtLimit )
      {
        nCourt -= nAutoCourtLimit;
        // The `D2` format pads to two digits but does not cut off longer numbers, so index 108
        // would give "CustomCourt100".
        return "Courts/" + string.Format( "CustomCourt{0:D2}/", nCourt );
      }

      return "Courts/" + string.Format( "Court{0:D2}/", nCourt );

    } // End of CCourt.GetCourtFolder

    /// <summary>
    /// Load all the court textures
    /// </summary>
    internal void LoadCourtTextures() {
      // In trial mode the court index is always `TrialCourtIndex`, whatever `ActiveGround` holds.
      int
        kiCourt = CGameSys.m_Trial ? TrialCourtIndex : ActiveGround;
      
      bool
        bUseBundle = false;
      // Attrition is stored per court under `CourtKey` and defaults to 0. A value of exactly 1
      // uses the worn texture as it stands instead of blending it.
      float
        fAttrition = global::Telemetry.SaveStore.GetFloat( CourtKey, "Attrition", 0f );
      string
        sCourtName = string.Concat(GetCourtFolder(kiCourt),"Court");


      // In `bfv` mode the base name gets "Tex" appended, giving for example
      // "Courts/Court03/CourtTex".
      if (Stadium.ga == global::GameMode.bfv)
      {
        sCourtName += "Tex";
      }
      
      Texture2D
        tEnvUsed = null;
      string
        sTextureUsed = null;
      bool
        bTexUsed = false;

      bool 
        bUnreadable = (fAttrition == 1);

      if( bUseBundle ) {
        if( CourtBundle == null ) {
          CourtBundle = SaveStream.drj( "2d-Backgrounds", true );
        }
        SaveStream.drg( CourtBundle, !CGameTe.GetInstance().m_UseBundle );
      }

      // The worn "_used" texture is looked up only when no texture is loaded, the court name
      // changed, or a nonzero attrition differs from the level last applied.
      if( ( CourtTexture == null )
          || ( sCourtName != LoadedCourtKey )
          || ( ( fAttrition != 0f ) && ( !Mathf.Approximately( fAttrition, AttritionLevel ) ) )
      ) { // Court texture look-up
        sTextureUsed = string.Concat( sCourtName, "_used" );
        tEnvUsed = SaveStream.drc( sTextureUsed, out bTexUsed, false, bUnreadable, false, false );
      }
      // Besides a first load or a name change, a reload also happens when attrition changed and
      // either a worn texture was found or the old level was nonzero. Example: going from 0.5 to 0
      // skips the lookup, so `tEnvUsed` is null, but the reload still runs because
      // `AttritionLevel` is 0.5; it then resets the level and loads the plain texture.
      if( ( CourtTexture == null )
          || ( sCourtName != LoadedCourtKey )
          || ( ( !Mathf.Approximately( fAttrition, AttritionLevel ) ) && ( ( tEnvUsed != null ) || ( AttritionLevel != 0f ) ) )
      ) {
        Telemetry.Free( ref CourtTexture, IsTextureShared );
        LoadedCourtKey = sCourtName;
        // Wear needs both a nonzero attrition and a worn texture that was actually found;
        // otherwise the plain texture is loaded.
        if( ( fAttrition != 0f ) && ( tEnvUsed != null ) ) { // We have environment erosion
          AttritionLevel = fAttrition;
          if(bUnreadable)
          {
            CourtTexture = tEnvUsed; // Using used texture
            if( !bTexUsed ) {
              CourtTexture.Apply( true, true );
            }
            IsTextureShared = bTexUsed;
          } else { // Blend the used texture over the court
            CourtTexture = SaveStream.drc( sCourtName, out IsTextureShared, true, false, false, false );
            // Blending needs matching dimensions. `Color32.Lerp` moves each pixel toward the worn
            // one by `fAttrition`, so 0.25 covers a quarter of the way, and `t` is clamped to the
            // range 0 to 1.
            if( ( tEnvUsed.width == CourtTexture.width ) && ( tEnvUsed.height == CourtTexture.height ) ) {
              Color32[]
                tEnv = CourtTexture.GetPixels32();
              Color32[]
                tEnvBlend = tEnvUsed.GetPixels32();
              for( int
                      i = 0,
                      kiCount = tEnvBlend.Length;
                      i < kiCount;
                      ++i
              ) {
                tEnv[ i ] = Color32.Lerp( tEnv[ i ], tEnvBlend[ i ], fAttrition );
              }
              // The size is saved before both source textures are freed. The blended result is a
              // new mipmapped RGB24 texture owned by this court, so it is marked as not shared.
              int
                nWidth = tEnvUsed.width,
                nHeight = tEnvUsed.height;

              Telemetry.Free( ref CourtTexture, IsTextureShared );
              Telemetry.Free( ref tEnvUsed, bTexUsed );
              CourtTexture = new Texture2D( nWidth, nHeight, TextureFormat.RGB24, true );

              CourtTexture.SetPixels32( tEnv );
              CourtTexture.Apply( true, true );
              IsTextureShared = false;
            } else {
              // On a size mismatch, `CourtTexture` stays the plain texture loaded just above.
              // `AttritionLevel` was already set to `fAttrition`, so a later call with the same
              // value does not retry the blend.
              Debug.LogWarningFormat( "Can't do attrition on {0} with {1} because the dimensions don't match ({2}x{3} vs {4}x{5})", sCourtName, sTextureUsed,
                CourtTexture.width, CourtTexture.height, tEnvUsed.width, tEnvUsed.height );
              Telemetry.Free( ref tEnvUsed, bTexUsed );
            }
          }
        } else { // No environment erosion
          // The level is reset so that a later nonzero attrition compares as a change. `tEnvUsed`
          // may be null here when no lookup was made.
          AttritionLevel = 0f;
          Telemetry.Free( ref tEnvUsed, bTexUsed );
        }
        // This fallback load runs when no wear was applied; it uses different load options from
        // the plain load inside the blend branch.
        if( CourtTexture == null ) { // No used court tex
          CourtTexture = SaveStream.drc( sCourtName, out IsTextureShared, true, true, true, false );
        }
      }

      if( bUseBundle ) {
        SaveStream.drh();
      }
      // The Court.Ini store and its "Camera" record are opened again on every call, even when the
      // texture was kept.
      ob = new SaveStore( string.Concat( GetCourtFolder( kiCourt ), "Court.Ini" ) );
      oc = ob.OpenRecord( "Camera", false, false );

      // HUD positions are read from the court's Court.Ini "HUD" section with built-in defaults,
      // then copied into the shared "Intern" section.
      global::Telemetry.SaveStore.SetDouble( "Intern", "InfoX", ob.dxc( "HUD", "InfoX", 320, true ) );
      global::Telemetry.SaveStore.SetDouble( "Intern", "InfoY", ob.dxc( "HUD", "InfoY", 0.5f, true ) );
      global::Telemetry.SaveStore.SetDouble( "Intern", "ServeX", ob.dxc( "HUD", "ServeX", 90.5f, true ) );
      global::Telemetry.SaveStore.SetDouble( "Intern", "ServeY", ob.dxc( "HUD", "ServeY", 15f, true ) );
      global::Telemetry.SaveStore.SetDouble( "Intern", "TimeX", ob.dxc( "HUD", "TimeX", 537, true ) );
      global::Telemetry.SaveStore.SetDouble( "Intern", "TimeY", ob.dxc( "HUD", "TimeY", 59f, true ) );

        // `RebuildScene` runs last, once the texture, `ob`, `oc` and the HUD values are all in
        // place.
        this.RebuildScene();

    } // End of CCourt.LoadCourtTextures

    /// <summary>
    /// Set one of the HUD overlays
    /// </summary>
    internal void SetHudElement( CObject3D obj, HudElement element, string sName, string sAlt = null ) {
      // The `HudElement` value is used directly as an index into the five overlays, and the
      // current stadium's name is passed along with the names.
      Overlays[ (int)element ].Set( obj, Stadium.stadiumName, sName, sAlt );
    } // End of CCourt.SetHudElement

  } // End of CCourt
} // End of namespace n
