using UnityEngine;

namespace n
{
    internal partial class CCourt
    {
        // Match settings the players read (set by the match setup).
        internal global::Fixed qk, Pressure, Intensity;
        internal int Level, MatchMode, ServeSide, LeadSide, Rule;
        internal bool AssistMode, Calibrating, Resumed, IsRemote, InterpolationEnabled, CatchUp, RenderEnabled = true;

        // qk: surface speed (-1 slow .. 1 fast); py: the players' surface skill it trains (Surface_Slow..Surface_Fast = 37..41),
        // qq: how far it lies toward the next one (as TournamentData.SetTrainingRating).
        internal int py
        {
            // With qk = 0.3, (1.3 × 2) = 2.6 rounds to 3, so py = 40. Exact halves round to the
            // even neighbour.
            get { return 37 + Mathf.Clamp(Mathf.RoundToInt((qk.ToFloat() + 1f) * 2f), 0, 4); }
        }

        internal global::Fixed qq
        {
            get
            {
                float level = (qk.ToFloat() + 1f) * 2f - (py - 37);
                // The same case gives 2.6 - 3 = -0.4. Values within 0.2 of a step snap to 0.
                return Mathf.Abs(level) < 0.2f ? (global::Fixed)0 : (global::Fixed)level;
            }
        }

        internal bool[] EmptySlots
        {
            get
            {
                bool[] empty = new bool[PlayerCount];
                for (int i = 0; i < PlayerCount; i++)
                {
                    empty[i] = Players[i].Car.Soul == global::SoulKind.None;
                }
                return empty;
            }
        }

        internal bool[] IsHumanSide
        {
            get
            {
                bool[] human = new bool[SideCount];
                for (int i = 0; i < PlayerCount; i++)
                {
                    // Even indices are side 0 and odd indices side 1. Any human player marks the
                    // side as human.
                    human[i & 1] |= Players[i].Car.Soul == global::SoulKind.Human;
                }
                return human;
            }
        }
    }
}
