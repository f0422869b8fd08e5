/*
 * Declares fields that the PlayerController parts share. A few are static and shared by every
 * player, such as the court, the texture bundle and two defaults. The rest are held per player.
 * The three nested enums name a stroke's side, height and stage.
 */
using System.Collections.Generic;
using UnityEngine;

// Fields the parts use that DORN doesn't declare.
internal partial class PlayerController
{
    /// <summary>
    /// Two sides, three levels and three stages give the same 2×3×3 shape as the StrikeBuckets
    /// array the constructor allocates.
    /// </summary>
    internal enum StrikeType
    {
        Forehand, Backhand
    }

    internal enum StrikeLevel
    {
        Low, Mid, High
    }

    internal enum StrikeStage
    {
        Rally, Net, All
    }

    /// <summary>
    /// Shared by all players: cbn asks its Ball whether to plan, Strike sets its rally state, and
    /// PendingActions uses FaultCooldown masked to 0–31 to pick a slot row.
    /// </summary>
    internal static n.CCourt Game;
    internal static ModPack.BundleRef TextureBundle;
    internal static ClampMode frm;
    internal RallyPhase ftb;
    internal RallyPhase NextPhase;
    internal AnimState PendingAnim;
    internal CarClass bhz;
    /// <summary>
    /// cbn ORs in Committed once a hit is planned and a stroke is pending.
    /// </summary>
    internal InputFlags Flags;
    internal ActionKind CurrentAction;
    internal ActionKind gax;
    internal ModifierKind fzn;
    internal SteerState fzv;
    internal ConditionKind fyp;
    internal n.CSkinMeshLayer fxe;
    internal n.CObject3D fxd;
    internal n.CObject3D fxg;
    internal n.CObject3D fxh;
    internal PlayMode playMode;
    internal Point3 bouncePoint;
    internal Fixed handBounceScale;
    internal Fixed baseFatigueLimit;
    internal Fixed fatigueThreshold;
    internal Fixed fatigueMax;
    internal Fixed formFactor;
    internal float scaling = 1f;
    internal float defaultHeightRatio = 1f;
    internal bool racketScaled;
    internal bool fatigueFlag;
    internal bool opponentIsExpert;
    internal int talentLevel;
    internal int[] skillScores = new int[7];
    internal GameObject injuryMarker;
    internal SaveStore.Section matchRecord;
    internal static Facing frl;
    internal n.CObject3D Follower;
    internal Fixed DuckSpeed = FixedConst.cyk(425);
    internal Fixed TargetAngle;
    internal Fixed StartTime;
    internal AnimState LastAnim;
    internal Vector3 LastRenderedPosition;
    internal int ActionIndex;
    internal int AirState;
    internal int InputLag;
    internal int FramesSinceUpdate;
    internal bool IsNetworkDriven;
    internal bool SpecialQueued;
    internal bool Faded;
    internal CheatInput Input;
}

internal partial class PlayerController
{
    internal partial struct BodyState2
    {
        internal Vector3 bib;
        internal float fnl;
    }

    internal Stroke fwo;
    internal di fyu;
}

internal partial class PlayerController
{
    internal Fixed QuantizedFatigue;
    internal Fixed QuantizedHeight;
}
