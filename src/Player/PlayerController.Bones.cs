/*
 * Holds per-player state and tuning fields for the controller, plus helpers that find, show, hide
 * and scale skeleton bones and convert points between bone space and world space. Bone names go
 * through MapBoneName before lookup, so a config section can rename them per model. The transform
 * helpers share one pattern: shrink the input by 0.01 and by fdw times the bone's bvh factor,
 * apply the bone's transform or a given matrix, pass y and z through Telemetry.dkh, then scale by
 * 100. UpdateSkid keeps skidDirection, skidCount and skidTime across calls to pace skid actions
 * from Velocity.x.
 */
using RootMotion.FinalIK;
using System.Collections.Generic;
using UnityEngine;

internal partial class PlayerController : ActorBase
{
    internal const int foz = 7;
    internal const int fpa = 1;
    internal const int fpb = 2;
    internal const int BaseMultiplier = 10;
    internal const int fpd = 40;
    internal const int HalfWidth = 13;
    internal const int fpf = 12;
    internal const int DecayRate = 30;
    internal const int fph = -5;
    internal const int BonusRate = 15;
    internal const int cvu = 0;
    internal const int fpj = 12;
    internal const int fpk = 1;
    internal const int MaxSpeedGap = 250;
    internal const int fpm = 2;
    internal const int HalfScale = 50;
    internal const int fpo = 64;
    internal const int ArcLimit = 256;
    internal const int fpq = 215;
    internal const int BaseOffset = 150;
    internal const int fps = -125;
    internal const int fpt = 2;
    internal const int fpu = 75;
    internal const float fpv = 75f;

    internal static string[] eno;
    internal static int[] StyleBaseCost;
    internal static int[] StyleSlopeCost;
    internal static Fixed fqa;
    internal static Fixed fqb;
    internal static Fixed fqc;
    internal static Fixed fqd;
    internal static Fixed ExtraScale;
    internal static Fixed fqf;
    internal static Fixed fqg;
    internal static Fixed fqh;
    internal static Fixed fqi;
    internal static Fixed BrakeOffset;
    internal static Fixed SoulBonus;
    internal static Fixed csx;
    internal static Fixed csy;
    internal static Fixed[] LaneBiasTable;
    internal static Fixed[] ModifierTable;
    internal static Fixed[] WeightTable;
    internal static Fixed[] fqm;
    internal static Fixed[] fqn;
    internal static AthleteStats PendingEnemy;
    internal static AthleteStats fqp;
    internal static Quaternion fqq;
    internal static bool fqr;
    internal static float fqt;
    internal static float fqu;
    internal static float fqv;
    internal static float fqw;
    internal static float fqx;
    internal static float fqy;
    internal static float fqz;
    internal static float fra;
    internal static float frb;
    internal static float frc;
    internal static float frd;
    internal static float ScratchA;
    internal static float ScratchB;
    internal static float ScratchC;
    internal static float ScratchD;
    internal static float ScratchE;
    internal static float ScratchF;
    internal static RallyState ScratchPoint;
    internal static string[] fro;

    /// <summary>
    /// Backing storage for the PosX, PosY and PosZ properties, which read and write its components
    /// directly.
    /// </summary>
    internal Point3 CarPosition;
    internal UnityEngine.AnimatorOverrideController fkt;
    internal const int AimLimitRatio = 45;
    internal const int LastStatIndex = 17;
    internal const int frs = 40;
    /// <summary>
    /// Modulus that GetFacing and GetAnimCode apply to an AnimState before indexing their tables.
    /// </summary>
    internal const int DivisorB = 25;
    internal Point3 fru;
    internal Point3 basePoint;
    internal Point3 ForcedPos;
    internal CoachData.PlayerState.PlayerRecord Car;
    internal Fixed[] Tuning;
    internal Fixed[] previousStats;
    internal Fixed[] statsSnapshot;
    internal Fixed[] Gains;
    internal Fixed Rate;
    internal Fixed ChargeLevel;
    internal Fixed Aggression;
    /// <summary>
    /// GetHeightScale scales this value by the record's height relative to 185.
    /// </summary>
    internal Fixed sizeScale;
    internal Fixed baseDrag;
    internal Fixed sprintLimit;
    internal Fixed pushForce;
    internal Fixed cornerForce;
    internal Fixed recoveryRate;
    internal Fixed fsj;
    internal Fixed fsk;
    internal Fixed Drift;
    internal Fixed fsm;
    internal Fixed fsn;
    internal bool fsq;
    internal bool fsr;
    internal bool fss;
    internal bool fst;
    internal bool fsu;
    internal bool fsv;
    internal bool Latched;
    internal bool Armed;
    internal bool fsy;
    internal bool Pending;
    internal bool Flagged;
    internal CMenuObject3d ftd;
    internal AnimationTrack Behavior;
    internal AnimationTrack Partner;
    internal ActorBase.BoneLink SlotPrimary;
    internal ActorBase.BoneLink SlotSecondary;
    internal ActorBase.BoneLink SlotThird;
    internal ActorBase.BoneLink ftj;
    internal ActorBase.BoneLink Root;
    internal ActorBase.BoneLink ftk;
    internal ActorBase.BoneLink ftl;
    internal ActorBase.BoneLink LeftArm;
    internal ActorBase.BoneLink RightArm;
    internal ActorBase.BoneLink Spine;
    internal ActorBase.BoneLink fto;
    internal ActorBase.BoneLink ftp;
    internal ActorBase.BoneLink ftq;
    internal ActorBase.BoneLink ftr;
    internal ActorBase.BoneLink fts;
    internal ActorBase.BoneLink ftt;
    internal ActorBase.BoneLink LeftHand;
    internal ActorBase.BoneLink LeftHandIk;
    internal ActorBase.BoneLink ftw;
    internal ActorBase.BoneLink RightHandIk;
    internal ActorBase.BoneLink fty;
    internal ActorBase.BoneLink LeftHandTarget;
    internal ActorBase.BoneLink RightHandTarget;
    internal ActorBase.BoneLink fub;
    internal ActorBase.BoneLink fuc;
    internal ActorBase.BoneLink SlotFourth;
    internal ActorBase.BoneLink fue;
    internal int PitchAxis;
    internal int YawAxis;
    internal int RollAxis;
    internal int fui;
    internal Vector3 viewPosition;
    internal Vector3 fuk;
    internal Vector3 ful;
    internal Quaternion viewRotation;
    internal Point3[] fun;
    internal Point3[] fuo;
    internal Point3[] fup;
    internal Point3 fuq;
    internal Point3 fur;
    internal Point3 fus;
    internal Point3 fut;
    internal Point3 fuu;
    internal Point3 fuv;
    internal Point3 fuw;
    internal Point3 fux;
    internal Point3 AnchorPosition;
    internal Point3 fuz;
    /// <summary>
    /// UpdateSkid reads only the x component, both for direction and for its thresholds and
    /// spacing.
    /// </summary>
    internal Point3 Velocity;
    internal Point3 fvb;
    internal Point3 SavedOrigin;
    internal Point3 SavedAnchor;
    internal int ActionCode;
    internal int fvf;
    internal int fvg;
    internal int fvh;
    internal int[] fvi;
    internal int[] LevelTable;
    internal int[] fvk;
    internal float fvl;
    internal float fvm;
    internal float fvn;
    internal float fvo;
    internal float effortRatio;
    internal Fixed Timeout;
    internal Fixed Cooldown;
    internal Fixed Delay;
    internal Fixed Boost2;
    internal Fixed OffsetY;
    internal Fixed fvu;
    internal Fixed fvv;
    internal Fixed fvw;
    internal Fixed staminaState;
    internal Fixed fvx;
    internal Fixed PlanCost;
    internal Fixed PlanPoint;
    internal Fixed fwa;
    internal Fixed fwb;
    internal Fixed fwc;
    internal Fixed fwd;
    internal Fixed Energy;
    internal float fwf;
    internal float fwg;
    internal bool WantsDrop;
    internal bool fwi;
    internal bool fwj;
    internal bool fwk;
    internal bool fwl;
    internal bool IsOvertaking;
    internal bool fwn;
    internal int AimMode;
    internal int PreviousSteps;
    internal int fwr;
    internal int fws;
    /// <summary>
    /// Passed to Game.RequestAction by UpdateSkid and printed in the bone-not-found warnings.
    /// </summary>
    internal int ActiveSide;
    /// <summary>
    /// skidCount is how many more skid actions UpdateSkid may request; skidTime is the CGameTe.dao
    /// value at the last request or at slide start.
    /// </summary>
    internal int skidCount;
    internal int skidTime;
    internal int DefaultIndex;
    internal int HoldTicks;
    internal int CurveTicks;
    internal int[] fwy;
    internal int LevelHash;
    internal int fxa;
    internal int fxb;
    internal int fxc;
    internal UnityEngine.ParticleSystem fxf;
    internal string fxi;
    internal int CooldownFrames;
    internal Fixed PendingForce;
    internal Fixed Countdown;
    internal Fixed Grip;
    internal Fixed accelBase;
    internal Fixed BaseHeight;
    internal Fixed Gravity;
    internal Fixed Scale;
    internal Fixed strideRemainder;
    internal Fixed kickFactor;
    internal Fixed kickRemainder;
    internal Fixed Offset;
    internal Fixed fxw;
    internal Fixed fxx;
    internal Fixed tirednessTerm;
    internal Fixed Patience;
    internal Fixed fatigue;
    internal Fixed ReferenceHeight;
    internal Fixed fyb;
    internal Fixed fyc;
    internal Fixed fatigueLimit;
    internal Fixed ExtraLift;
    internal Fixed RearSlip;
    internal Fixed fyg;
    internal Fixed fyh;
    internal Fixed Reward;
    internal Fixed LastAttemptTime;
    internal Fixed fyj;
    internal Fixed fyk;
    internal Fixed fyl;
    internal Fixed StartX;
    internal Fixed fyn;
    internal Fixed[] rateTable;
    internal CGameSys.CIniEntry fyq;
    internal CGameSys.CIniEntry fyr;
    internal CGameSys.CIniEntry fys;
    internal CGameSys.CIniEntry eyv;
    internal CGameSys.CIniEntry fyt;
    internal bool fyv;
    internal int fyw;
    internal Fixed fyx;
    internal ActorState.BoneSample Node;
    internal RootMotion.FinalIK.AimIK AimSolver;
    internal RootMotion.FinalIK.RotationLimit[] fza;
    internal Vector3 fzb;
    internal static Fixed Weight;
    internal int[][] Strategy;
    internal int[][] DefaultStrategy;
    internal long ChangedMask;
    internal int BoostPoints;
    internal int fzf;
    internal CGameSys.CIniEntry[][] StrategyEntries;
    internal CGameSys.CIniEntry ScoreEntry;
    internal Fixed Scale2;
    internal Fixed Boost;
    internal Fixed TotalCost;
    internal Fixed PreviousCost;
    internal Fixed Penalty;
    internal Fixed LastChangeTime;
    internal bool HasPending;
    internal bool fzp;
    internal const int fzq = 7;
    internal SpeedSegment[] Segments;
    internal SpeedSegment finishSplit;
    internal SpeedSegment endSplit;
    internal SpeedSegment CurrentSegment;
    /// <summary>
    /// Multiplied by Game.Conditions.Orientation in UpdateSkid; a positive product picks the
    /// quieter skid volume.
    /// </summary>
    internal Direction Circuit;
    internal Direction fzw;
    internal Fixed LeftClearance;
    internal Fixed RightClearance;
    internal Fixed Midpoint;
    internal Fixed PreviousAngle;
    internal Fixed fzy;
    internal Fixed fzz;
    internal Fixed Aggressiveness;
    /// <summary>
    /// GetRaisedPoint multiplies this by 40 plus its offset to lift basePoint in y.
    /// </summary>
    internal Fixed Margin;
    internal Fixed FarRange;
    internal Fixed LeftShoulderX;
    internal Fixed FastLateral;
    internal Fixed Ceiling;
    internal Fixed LeftLimitOffset;
    internal Fixed RightLimitOffset;
    internal Fixed gai;
    internal Fixed gaj;
    internal Fixed gak;
    internal Fixed gal;
    internal Fixed gam;
    internal Fixed gan;
    internal Fixed gao;
    internal Fixed gap;
    internal Fixed gaq;
    internal float AimPitch;
    internal float AimYaw;
    internal float AimPitchBase;
    internal float AimYawBase;
    internal float bhw;
    /// <summary>
    /// Set to 1000 as a marker while sliding; otherwise the last direction UpdateSkid saw.
    /// </summary>
    internal int skidDirection;
    internal int Phase;
    internal int gaz;
    internal int gba;
    internal bool gbb;
    internal bool gbc;
    internal Vector3 gbd;
    internal SplitTimes[] gbe;
    internal ShotState[][] tm;
    internal string ModelName;
    /// <summary>
    /// Config section that MapBoneName looks names up in.
    /// </summary>
    internal string boneMapSection;
    internal static ControllerInput[] gbh;
    internal ScoreRecord[][] gbi;
    /// <summary>
    /// Passed to ArrayUtil.cib on every ResetState call, full or not.
    /// </summary>
    internal int[] counters;
    internal SkillWindow gbk;
    private static readonly string[][] gbl;
    private static readonly string[][] gbm;
    private static readonly string[][] gbn;
    private static readonly string[][] gbo;
    private static AnimationTrack gbp;
    private static AnimationTrack gbq;
    private const int gbr = 75;
    internal static readonly string[] gbs;
    internal bool[] gbt;
    internal static bool[] gbu;
    internal static bool[] gbv;
    internal static AnimationLimit[] gbx;
    internal static int[] gby;
    internal static int[] gbz;
    internal static int[][] gca;
    internal static int gcb;
    internal static int gcc;
    internal static CAnimList[][] gcd;
    internal static BoneInfo[] gce;
    internal double gcf;
    internal bool gch;
    internal static me.b gci;
    private static readonly Fixed gcj;
    private static readonly float[] gcl;
    private static Fixed pushBonus;
    private static Fixed pushLimit;
    private static readonly Fixed[] strideTableA;
    private static readonly Fixed[] strideTableB;
    private static readonly Fixed[] kickTableA;
    private static readonly Fixed[] kickTableB;
    private static readonly Fixed[][] effectTables;
    private static Fixed fatigueFloor;
    private static readonly AnimationTrack gct;
    private static readonly Fixed gcu;
    private const int gcv = 5;
    private static readonly int[] gcx;
    private static readonly int[] gcy;
    private static readonly int[] gcz;
    private static readonly Fixed[] gdb;
    internal static Fixed PenaltyStep;
    internal static Fixed gdd;
    private static readonly int[][] StrategyBuffer;
    internal static int[] StyleOffsets;
    private static readonly Fixed[] LevelFactors;
    private static readonly int[] StyleFactors;
    internal Fixed gdi;
    private static readonly int[] gdj;
    private static readonly int[] gdk;
    private static readonly Fixed gdl;
    private const int gdm = 1;
    private static readonly Fixed BaseOffset2;
    internal static int[] SteerTable;
    internal static byte[] ActionTable;
    private static readonly int[] gds;
    private static readonly Fixed[] gdt;
    private static readonly Fixed[][] gdu;
    internal static int[] gdv;
    internal static int[] gdw;
    internal static int[] gdx;
    internal static int[] styleBonus;
    private static readonly Fixed[] StyleWeights;
    private static readonly Fixed[] StyleGains;
    private static Fixed NeutralSteer;
    private static readonly Fixed[][] gec;
    private static readonly Fixed[][] ged;
    private static readonly Fixed[][] gee;
    internal bool geg;
    internal float geh;
    private static readonly Vector3 defaultAxis;
    internal static string[] gej;
    internal RootMotion.FinalIK.FullBodyBipedIK FullBodyIk;
    internal PlantHeels FootPlanter;
    internal Transform[] BoneTransforms;
    internal float geo;
    internal Fixed gep;
    internal BodyState2 BodyState;
    private static bool ger;
    internal const int ges = 2;
    internal Vector3 @get;
    internal Vector3 geu;
    internal bool Moved;
    internal bool ClampedThisFrame;
    internal FootState[] FootStates;
    internal float gey;
    internal Vector3 IkOffset;
    internal Fixed gfa;
    internal bool gfb;
    internal Quaternion[] gfc;
    internal Dictionary<string, ButtonTextures> SkinnedCache;
    internal Dictionary<string, Material> MaterialCache;
    private const string gff = "Players/Textures/";
    private const string gfg = "Custom-";
    private static readonly Fixed[] gfh;
    private static readonly Fixed[] MaxY;
    private static readonly Fixed[] MaxX;
    internal static StrokeCommand[][] gfk;
    private const int gfl = 1;
    internal static double gfm;
    internal static int gfn;
    private static readonly Fixed Ceiling2;
    private static Fixed gfp;
    private static Fixed gfq;
    private static Fixed gfr;
    private static Fixed gfs;
    private static readonly float[][] gft;
    private static readonly Fixed[] StyleWeights2;
    private static readonly Fixed gfv;
    private static readonly Fixed gfw;
    private static readonly Point3[] Corners;
    private static readonly Point3[] Normals;
    private static readonly Point3[] Probes;
    private static readonly int[] Overlap;
    private static readonly Fixed[] Separation;
    private static readonly PhysicsBody ggc;
    private static readonly ActorState.PlayerState[] ggd;
    private static readonly ActorState.PlayerState[] gge;
    private static readonly ActorState.PlayerState[] ggf;
    private static readonly ActorState.PlayerState ggg;
    private static readonly ActorState.PlayerState ggh;
    private static readonly ActorState.PlayerState ggi;
    private static Fixed ggj;
    internal const int ggk = 1;
    internal StrikeBucket[][][] StrikeBuckets;

    /// <summary>
    /// Any value of 50 or more returns Forehand. The uint cast also sends negative values there,
    /// because they wrap to large numbers. Other values index fpw modulo 25, so state 30 reads
    /// entry 5.
    /// </summary>
    internal static Facing GetFacing(AnimState a)
    {
        if ((uint)a >= 50u)
        {
            return Facing.Forehand;
        }
        return fpw[(int)a % DivisorB];
    }

    /// <summary>
    /// Has no range guard, unlike GetFacing, so callers must pass a non-negative state; 27 reads
    /// entry 2 of fpx.
    /// </summary>
    internal static int GetAnimCode(AnimState a)
    {
        return (int)fpx[(int)a % DivisorB];
    }

    internal Fixed PosX
    {
        get
        {
            return CarPosition.x;
        }
        set
        {
            CarPosition.x = value;
        }
    }

    internal Fixed PosY
    {
        get
        {
            return CarPosition.y;
        }
        set
        {
            CarPosition.y = value;
        }
    }

    internal Fixed PosZ
    {
        get
        {
            return CarPosition.z;
        }
        set
        {
            CarPosition.z = value;
        }
    }

    /// <summary>
    /// True only while ftb is RallyPhase.Slide; UpdateSkid uses this to choose between its slide
    /// and non-slide branches.
    /// </summary>
    internal bool m_Sliding
    {
        get
        {
            return ftb == RallyPhase.Slide;
        }
    }

    /// <summary>
    /// True only while ftb is RallyPhase.Leap.
    /// </summary>
    internal bool m_Stretching
    {
        get
        {
            return ftb == RallyPhase.Leap;
        }
    }

    /// <summary>
    /// Runs each update with the current input direction and decides whether to request a skid
    /// action.
    /// </summary>
    internal void UpdateSkid(int direction)
    {
        // On entering a slide, the 1000 marker makes this block run once, arming two skid actions
        // timed from now.
        if (m_Sliding)
        {
            if (skidDirection != 1000)
            {
                skidDirection = 1000;
                skidCount = 2;
                skidTime = CGameTe.dao.ToInt();
            }
        }
        else
        {
            // Leaving a slide replaces the marker with a direction from MathUtil.cxb of
            // Velocity.x, so the next comparison has a real baseline.
            if (skidDirection == 1000)
            {
                skidDirection = MathUtil.cxb(Velocity.x).ToInt();
            }
            if (direction != skidDirection)
            {
                // A reversal or release only re-arms skids when the cwo value of Velocity.x
                // reaches cyk(350), and at least 1000 dao units have passed since the last skid.
                if (MathUtil.cwo(Velocity.x) >= FixedConst.cyk(350) && CGameTe.dao > skidTime + 1000)
                {
                    if (direction == -skidDirection || direction == 0)
                    {
                        // The count is the integer ratio of the cwo value to cyk(220); a value
                        // twice that threshold gives 2 actions.
                        skidCount = (MathUtil.cwo(Velocity.x) / FixedConst.cyk(220)).ToInt();
                    }
                }
                // Stored even when no skid was armed, so the next call compares against the newest
                // direction.
                skidDirection = direction;
            }
        }
        // The gap between skid actions grows with speed: the next one waits until dao passes
        // skidTime plus 40 times the cwo value of Velocity.x.
        if (skidCount != 0 && CGameTe.dao > skidTime + MathUtil.cwo(Velocity.x) * 40)
        {
            // Below cyk(190), or with no ActionScript, the else branch drops all pending skids
            // instead of waiting.
            if (MathUtil.cwo(Velocity.x) >= FixedConst.cyk(190) && Game.ActionScript != null)
            {
                float volume = Circuit * Game.Conditions.Orientation > 0 ? 0.65f : 0.9f;
                skidCount--;
                skidTime = CGameTe.dao.ToInt();
                // The x position divided by 16 and the chosen volume go to the request; skidTime
                // is stamped first, so spacing counts from this action.
                Game.RequestAction(ActiveSide, false, global::ActionCode.wi, (int)(this.PosX.ToFloat() / 16f), true, 0, -1, volume);
            }
            else
            {
                skidCount = 0;
            }
        }
    }

    /// <summary>
    /// A full reset also clears caches, resets the speed of 69 dah entries and releases fxe through
    /// bhr before nulling it, so a second full reset skips that step.
    /// </summary>
    internal void ResetState(bool full = false)
    {
        if (full)
        {
            ClearCaches();
            for (int i = 0; i < 69; i++)
            {
                dah[i].ResetSpeed();
            }
            if (fxe != null)
            {
                fxe.bhr();
                fxe = null;
            }
        }
        ArrayUtil.cib<int>(counters);
    }

    /// <summary>
    /// The name itself is the default, so names missing from boneMapSection pass through unchanged.
    /// </summary>
    internal string MapBoneName(string name)
    {
        return CGameTe.Config.GetString(boneMapSection, name, name);
    }

    /// <summary>
    /// With a variant letter, a missing base name is first hidden, then letters are tried downward
    /// from the given one. For example, "Hair" with 'c' tries "Hairc", then "Hairb", then "Haira",
    /// and the first one found is used. Unlike the other bone helpers, this one does not call
    /// MapBoneName.
    /// </summary>
    internal void SetBoneVisible(string name, bool visible, char variant = '\0')
    {
        if (variant != '\0' && bvd(name, false) == null)
        {
            SetBoneVisible(name, false, '\0');
            for (; variant >= 'a'; variant--)
            {
                string candidate = name + variant;
                if (bvd(candidate, false) != null)
                {
                    name = candidate;
                    break;
                }
                // While no variant has matched, a base name ending in 't' stops after the first
                // letter tried and changes nothing further.
                if (name[name.Length - 1] == 't')
                {
                    return;
                }
            }
            // Reached with variant below 'a' only when no lettered name was found, so the assert
            // fires in that case.
            Assert.IsTrue(variant >= 'a', string.Empty);
        }
        bvf(name, visible, true);
    }

    /// <summary>
    /// Maps the name through boneMapSection before handing it to bvg.
    /// </summary>
    internal void SetBoneScale(string name, float scale, bool c = false)
    {
        name = MapBoneName(name);
        bvg(name, scale, c);
    }

    /// <summary>
    /// Returns null for a missing bone; warn controls only the log line, so callers must still
    /// check for null.
    /// </summary>
    internal ActorBase.BoneLink FindBone(string name, bool warn = true)
    {
        name = MapBoneName(name);
        ActorBase.BoneLink bone = bvd(name, false);
        if (bone == null && warn)
        {
            Debug.LogWarningFormat("Warning: bone '{0}' not found for player {1:D}\n", new object[] { name, ActiveSide });
        }
        return bone;
    }

    /// <summary>
    /// Always warns on a missing bone and returns null; otherwise returns the bone's fh transform.
    /// </summary>
    internal Transform FindBoneTransform(string name)
    {
        ActorBase.BoneLink bone = FindBone(name, true);
        if (bone != null)
        {
            return bone.fh;
        }
        return null;
    }

    /// <summary>
    /// A negative result means the mapped name was not found; it is returned unchanged after the
    /// warning, so callers must check it before indexing.
    /// </summary>
    internal int FindBoneIndex(string name)
    {
        name = MapBoneName(name);
        int index = bve(name);
        if (index < 0)
        {
            Debug.LogWarningFormat("Warning: bone '{0}' not found for player {1:D}\n", new object[] { name, ActiveSide });
        }
        return index;
    }

    /// <summary>
    /// racketScale is derived from bodyScale as 2 / (bodyScale + 1); a body scale of 3 would give
    /// 0.5.
    /// </summary>
    internal static void GetBoneScales(out Fixed bodyScale, out Fixed racketScale)
    {
        bodyScale = FixedConst.cyk(275);
        racketScale = 2 / (bodyScale + 1);
    }

    /// <summary>
    /// With the CheatBozo flag set, head, feet and hands get bodyScale and the racket bones get
    /// racketScale. Without it, those bones get the reciprocal of bodyScale and 10 / fdw.
    /// </summary>
    internal void Bozo()
    {
        Fixed bodyScale, racketScale;
        GetBoneScales(out bodyScale, out racketScale);
        float bodyFactor = bodyScale.ToFloat();
        float racketFactor = racketScale.ToFloat();
        if ((CGameTe.Court.mc & CheatFlags.CheatBozo) == 0)
        {
            bodyFactor = 1f / bodyFactor;
            racketFactor = 10f / fdw;
        }
        SetBoneScale("Head", bodyFactor, true);
        SetBoneScale("FootL", bodyFactor, true);
        SetBoneScale("FootR", bodyFactor, true);
        SetBoneScale("HandL", bodyFactor, true);
        SetBoneScale("HandR", bodyFactor, true);
        SetBoneScale("Racket", racketFactor, true);
        SetBoneScale("RacketVisible", racketFactor, true);
    }

    /// <summary>
    /// The 0.01 and the final 100 are inverse factors, so the transform works in units 100 times
    /// smaller than b and c. Dividing by fdw times bvh(a) shrinks the point first: b = (100,0,0)
    /// with that product equal to 2 becomes local (0.5,0,0).
    /// </summary>
    internal void TransformBonePoint(ActorBase.BoneLink a, Point3 b, out Vector3 c)
    {
        Vector3 local = FixedConst.cyr(ref b) * 0.01f;
        local /= fdw * ActorBase.bvh(a);
        c = a.fh.TransformPoint(local);
        Telemetry.dkh<float>(ref c.y, ref c.z);
        c *= 100f;
    }

    /// <summary>
    /// Same steps as TransformBonePoint, but uses the supplied matrix in place of the bone's own
    /// transform. MultiplyPoint3x4 ignores the projective row, and d is only read.
    /// </summary>
    internal void TransformBonePointWith(ActorBase.BoneLink a, Point3 b, out Vector3 c, ref Matrix4x4 d)
    {
        Vector3 local = FixedConst.cyr(ref b) * 0.01f;
        local /= fdw * ActorBase.bvh(a);
        c = d.MultiplyPoint3x4(local);
        Telemetry.dkh<float>(ref c.y, ref c.z);
        c *= 100f;
    }

    /// <summary>
    /// Wraps TransformBonePoint and converts the float result back to a Point3 with FixedConst.cyt.
    /// </summary>
    internal void TransformBonePointFixed(ActorBase.BoneLink a, Point3 b, out Point3 c)
    {
        Vector3 @as;
        this.TransformBonePoint(a, b, out @as);
        c = FixedConst.cyt(ref @as);
    }

    /// <summary>
    /// Wraps TransformBonePointWith and converts its result back to a Point3 with FixedConst.cyt.
    /// </summary>
    internal void TransformBonePointFixedWith(ActorBase.BoneLink a, Point3 b, out Point3 c, ref Matrix4x4 d)
    {
        Vector3 @as;
        this.TransformBonePointWith(a, b, out @as, ref d);
        c = FixedConst.cyt(ref @as);
    }

    /// <summary>
    /// Uses TransformPoint, so the bone's position is included in c. When d is true, the dkh step
    /// and the ×100 are skipped, so c stays in the transform's own units.
    /// </summary>
    internal void TransformBoneVector(ActorBase.BoneLink a, Vector3 b, out Vector3 c, bool d = false)
    {
        b *= 0.01f;
        b /= fdw * ActorBase.bvh(a);
        c = a.fh.TransformPoint(b);
        if (!d)
        {
            Telemetry.dkh<float>(ref c.y, ref c.z);
            c *= 100f;
        }
    }

    /// <summary>
    /// Same steps as TransformBoneVector with d false, but applies the given matrix in place of the
    /// bone's transform.
    /// </summary>
    internal void TransformBoneVectorWith(ActorBase.BoneLink a, Vector3 b, out Vector3 c, ref Matrix4x4 d)
    {
        b *= 0.01f;
        b /= fdw * ActorBase.bvh(a);
        c = d.MultiplyPoint3x4(b);
        Telemetry.dkh<float>(ref c.y, ref c.z);
        c *= 100f;
    }

    /// <summary>
    /// The result works out to sizeScale × height / 185; a height of 200 with sizeScale 1 gives a
    /// ratio of 0.925 and a result of about 1.081. The height must be nonzero, since it is a
    /// divisor. With no matchRecord, or no Height entry, 185 is used and sizeScale is returned
    /// unchanged.
    /// </summary>
    internal Fixed GetHeightScale()
    {
        Fixed height = !ReferenceEquals(matchRecord, null) ? FixedConst.cyi(matchRecord.GetInt("Height", 185, true)) : FixedConst.cyi(185);
        Fixed ratio = 185 / height;
        return sizeScale / ratio;
    }

    /// <summary>
    /// Every state except Dodge and SideStep lifts basePoint in y by (40 + b) × Margin; b = 5 adds
    /// 45 × Margin. Those two states get basePoint as it is.
    /// </summary>
    internal Point3 GetRaisedPoint(AnimState a, int b = 0)
    {
        if (a != AnimState.Dodge && a != AnimState.SideStep)
        {
            return new Point3(this.basePoint.x, this.basePoint.y + (40 + b) * Margin, this.basePoint.z);
        }
        return this.basePoint;
    }
}
