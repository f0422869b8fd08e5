/*
 * Declares the court's stage, mode and setting fields that CCourt's other parts read and write.
 * aes is the match stage: xs means the match is over and xt stops ticking. When the xv stage times
 * out, ix copies aet back into aes, and lg uses md to pick the cameras.
 */
using UnityEngine;

namespace n
{
    internal partial class CCourt
    {
        internal global::Difficulty2 aes, aet;
        internal global::ActionCode lo, lp;
        internal global::CheatFlags mc, PendingCheat;
        internal CameraMode md, me;
        internal global::Handedness mf;
        internal global::RallyMode mg;
        internal global::ObjectFlag nk;
        internal MatchFormat no;
        internal global::GameState oq;
        internal global::HudEvent rd;
        internal ServeState rs;
        internal global::Surface sc;
        internal global::GaitKind sd;
        internal global::Cue uo;
        internal global::ReplayFlags FrameFlags;
        internal global::SwapMode SwapFlags;
        internal int DemoVersion, gf;
        internal global::SaveStore ob;
        internal global::SaveStore.Section oc;
        internal CourtView og;
        internal ActionHook ActionScript;
    }
}
