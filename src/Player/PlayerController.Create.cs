/*
 * The constructor allocates the player's tracks, run segments, stat arrays, tables and caches,
 * then sets its starting values.
 */
using System.Collections.Generic;
using UnityEngine;

// A player as the court creates it (ArrayUtil.chq): its tracks, run segments, stats, strategy and tables allocated.
internal partial class PlayerController
{
    internal PlayerController()
    {
        this.Car = new CoachData.PlayerState.PlayerRecord();
        this.fso = new n.CPlayerBnk();
        this.Behavior = new AnimationTrack();
        this.Partner = new AnimationTrack();
        this.Circuit = new Direction();
        this.fzw = new Direction();
        // There are 69 clip slots, matching the 0–68 AnimState indexes that Load walks and indexes
        // into dah.
        this.dah = ArrayUtil.chq<n.CAnim3D>(69, true);
        this.Segments = ArrayUtil.chq<SpeedSegment>(fzq, true);
        this.finishSplit = new SpeedSegment();
        this.endSplit = new SpeedSegment();
        this.CurrentSegment = new SpeedSegment();
        // Tuning and its two copies all have 42 entries.
        this.Tuning = new Fixed[42];
        this.previousStats = new Fixed[42];
        this.statsSnapshot = new Fixed[42];
        this.Gains = new Fixed[38];
        this.rateTable = new Fixed[3];
        this.Strategy = ArrayUtil.chr<int>(2, 18, true);
        this.DefaultStrategy = ArrayUtil.chr<int>(2, 18, true);
        this.fun = new Point3[DivisorB];
        this.fuo = new Point3[DivisorB];
        this.fup = new Point3[DivisorB];
        this.fvi = new int[4];
        this.LevelTable = new int[2];
        this.fvk = new int[2];
        this.counters = new int[8];
        this.gbe = ArrayUtil.chq<SplitTimes>(32, true);
        this.FootStates = ArrayUtil.chq<FootState>(2, true);
        this.SkinnedCache = new Dictionary<string, ButtonTextures>();
        this.MaterialCache = new Dictionary<string, Material>();
        this.StrikeBuckets = ArrayUtil.chs<StrikeBucket>(2, 3, 3, true);
        this.Gains[DecayRate] = (Fixed)1;
        this.Aggressiveness = (Fixed)1;
        this.Margin = (Fixed)1;
        this.sizeScale = (Fixed)1;
        this.fatigue = this.ReferenceHeight = (Fixed)1;
        // fps means no hit is planned: cbn plans an intercept only while AimMode equals it, and
        // Reset puts it back.
        this.AimMode = this.DefaultIndex = fps;
        // While this is None, cbn doesn't set Committed, even when a hit is planned.
        this.PendingAnim = AnimState.None;
    }
}
