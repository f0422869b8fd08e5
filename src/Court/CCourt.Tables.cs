/*
 * Fills CCourt's static tables once, before the class is first used, since a C# static constructor
 * runs at that point.
 */
using UnityEngine;

namespace n
{
    internal partial class CCourt
    {
        static CCourt()
        {
            BaseReachDistance = global::FixedConst.cym(411500);
            LineMarkerRight = global::FixedConst.cym(548500);
            DiveAnimationSet = (global::Fixed)150;
            IdleAnimationSet = (global::Fixed)503;
            DoublesWidth = (global::Fixed)640;
            CallNames = new string[] { "Training", "Match", "TieBreak", "SuperTieBreak" };
            SceneNames = new string[] { "FirstServe", "SecondServe" };
            CourtTextureNames = new string[] { "FirstServe", "SecondServe" };
            CourtTextureIds = new int[2];
            DistanceBuffer = new global::Fixed[2];
            ServiceTimers = new float[2];
            CachedObjects = new GameObject[2];
            LeftCourtTexture = new global::Quad();
            RightCourtTexture = new global::Quad();
            // Each column names BallState.Values indices. A mode hr column pairs a won count with
            // the count it is out of: 1 of 0 for first serves and 4 of 3 for second serves, as jc
            // fills them. StatDoubleFaults reads index 9 alone.
            Columns = new CourtColumn[]
            {
                new CourtColumn("StatFirstServeWon", CourtColumn.a.hr, 1, 0),
                new CourtColumn("StatSecondServeWon", CourtColumn.a.hr, 4, 3),
                new CourtColumn("StatReturnWon", CourtColumn.a.hr, 0, -1),
                new CourtColumn("StatDoubleFaults", CourtColumn.a.hq, 9),
                new CourtColumn("StatFastestServe", CourtColumn.a.hq, 5, 0, true)
            };
        }
    }
}
