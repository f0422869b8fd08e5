/*
 * Controls what the court scene draws, in three parts. ApplyQuality compares each object's
 * threshold with the quality level in CGameTe.fau to switch shadow casting on objects and lights
 * on or off. SetVisible shows or hides markers, stadium props, the ball, active players, speed and
 * time displays, and one of two cached corridor objects. SwapSides flips SideSign and, outside
 * mode bfv, negates the orientation and reapplies visibility. While time is stopped, SwapSides
 * also calls SyncServeState, which updates the cameras and sets the orientation from their bis
 * values.
 */
using UnityEngine;

namespace n {
    internal partial class CCourt {
        /// <summary>
        /// A non-negative a is stored as the global quality level, while the default -1 reads the
        /// stored level back, so every comparison below uses one value. Example: with a = 2, a
        /// marker whose Hits is 3 stops casting shadows and one with Hits 2 keeps them.
        /// </summary>
        internal void ApplyQuality(int a = -1) {
            if (a >= 0) {
                CGameTe.fau = (global::cf)a;
            } else {
                a = (int)CGameTe.fau;
            }

            if (LineMarkers != null) {
                for (int i = 0; i < LineMarkers.Length; i++) {
                    BallMarker2 cRnd = LineMarkers [i];
                    SetShadowCasting (cRnd.Target.RootObject, cRnd.Hits <= a);
                }
            }

            if (Stadium.HasDefinition ()) {
                // The group index j is passed to GetLodLevel, so a prop's shadow threshold depends
                // on the group it sits in. Null groups are skipped.
                for (int j = 0; j < Stadium.Definition.PropComponents.Length; j++) {
                    CStadiumProp[] cAudiencePropertyArray = Stadium.Definition.PropComponents [j];
                    if (cAudiencePropertyArray == null) {
                        continue;
                    }
                    for (int k = 0; k < cAudiencePropertyArray.Length; k++) {
                        CStadiumProp cAudienceProperty = cAudiencePropertyArray [k];
                        SetShadowCasting (cAudienceProperty.gameObject, cAudienceProperty.GetLodLevel (j) <= a);
                    }
                }
            }

            // Only player slots whose Car.Soul is nonzero are refreshed through bxk(true).
            for (int i = 0; i < 4; i++) {
                PlayerController cLine = Players [i];
                if (cLine.Car.Soul != 0) {
                    cLine.bxk (true);
                }
            }

            // Indoor and outdoor objects share one threshold and cast shadows only at quality 4 or
            // higher.
            if (Stadium.indoorObject != null) {
                SetShadowCasting (Stadium.indoorObject, (int)CGameTe.fau >= 4);
                SetShadowCasting (Stadium.outdoorObject, (int)CGameTe.fau >= 4);
            }

            // ライティング設定
            LightShadows eLightShadows;
            // Stadium kind eq needs quality 2 for soft light shadows and 3 for m_Extra, while
            // other stadiums get soft shadows from quality 1. Example: at quality 1 this branch
            // gives None and the else branch gives Soft.
            if (Stadium.Definition != null && Stadium.Definition.m_Type == CStadiumDesc.StadiumKind.eq) {
                eLightShadows = (int)CGameTe.fau >= 2 ? LightShadows.Soft : LightShadows.None;
                SetShadowCasting (Stadium.Definition.gameObject, (int)CGameTe.fau >= 2);
                SetShadowCasting (Stadium.Definition.m_Extra, (int)CGameTe.fau >= 3);
            } else {
                eLightShadows = (int)CGameTe.fau >= 1 ? LightShadows.Soft : LightShadows.None;
                if (Stadium.Definition != null && Stadium.ga == global::GameMode.bfv) {
                    SetShadowCasting (Stadium.Definition.gameObject, (int)CGameTe.fau >= 3);
                    if (Stadium.Definition.m_Sign != null) {
                        SetShadowCasting (Stadium.Definition.m_Sign, false);
                    }
                }
                if (Stadium.fallbackLight != null) {
                    Stadium.fallbackLight.GetComponent<Light> ().shadows = eLightShadows;
                    // unusedRoot is active exactly when the fallback light casts shadows.
                    Stadium.unusedRoot.gameObject.SetActive (eLightShadows != LightShadows.None);
                }
            }
            // In mode bfv, every shadowing light takes the shadow type chosen above.
            if (Stadium.Definition != null && Stadium.ga == global::GameMode.bfv) {
                for (int i = 0; i < Stadium.Definition.m_ShadowingLight.Length; i++) {
                    Light sun_shadow = Stadium.Definition.m_ShadowingLight [i].GetComponent<Light> ();
                    sun_shadow.shadows = eLightShadows;
                }
            }
        }
        /// <summary>
        /// コート全体の表示/非表示
        /// </summary>
        internal void SetVisible(bool vis) {
            for (int i = 0; i < LineMarkers.Length; i++) {
                BallMarker2 cRnd = LineMarkers [i];
                // Inactive markers always follow vis. Active ones follow it only when visible and
                // when Radius has the orientation's sign. Example: Radius -1 with orientation 1
                // gives -1, so that marker keeps its current state.
                if (!cRnd.IsActive || (cRnd.IsVisible && cRnd.Radius * (int)Conditions.Orientation > 0f)) {
                    cRnd.Target.SetActive (vis);
                }
            }

            if (Stadium.HasDefinition ()) {
                for (int j = 0; j < Stadium.Definition.PropComponents.Length; j++) {
                    CStadiumProp[] cAudiencePropertyArray = Stadium.Definition.PropComponents [j];
                    if (cAudiencePropertyArray == null) {
                        continue;
                    }
                    for (int k = 0; k < cAudiencePropertyArray.Length; k++) {
                        CStadiumProp cAudienceProperty = cAudiencePropertyArray[k];
                        // Props rendered as uz always follow vis. Props rendered as vb follow it
                        // only when their service side and the orientation have opposite signs.
                        if (cAudienceProperty.m_Rendering == CStadiumProp.PropRendering.uz ||
                           (cAudienceProperty.m_Rendering == CStadiumProp.PropRendering.vb && cAudienceProperty.GetServiceSide () * (int)Conditions.Orientation < 0f)) {
                            cAudienceProperty.gameObject.SetActive (vis);
                        }
                    }
                }
            }
            Ball.dad.SetActive (vis);
            if (Ball.fgd != null) {
                Ball.fgd.gameObject.SetActive (vis);
            }
            for (int i = 0; i < 4; i++) {
                PlayerController cLine = Players [i];
                if (cLine.Car.Soul != 0) {
                    cLine.dad.SetActive (vis);
                    // Hiding a player also hides its HUD, but showing the player does not bring
                    // the HUD back here.
                    if (!vis) {
                        cLine.HideHud (false);
                    }
                }
            }
            if (Stadium.Definition != null) {
                // k walks m_ServeSpeed, m_SpeedUnit and m_MatchTime in turn.
                for (int k = 0; k < 3; k++) {
                    GameObject[] pAudienceProps       = (k == 0) ? Stadium.Definition.m_ServeSpeed :
                                                        (k == 1) ? Stadium.Definition.m_SpeedUnit :
                                                                   Stadium.Definition.m_MatchTime;
                    for (int j = 0; j < pAudienceProps.Length; j++) {
                        pAudienceProps[j].SetActive (vis);
                    }
                }
            }
            // The ball line, marker, shadow and lines are only hidden here. Showing the court
            // leaves them as they are.
            if (!vis) {
                HideBallLine ();
                BallMarker.SetActive (vis);
                BallShadow.SetActive (vis);
                LinesObject.SetActive (vis);
            }

            // The saved NoCorridor flag, false by default, picks cached object 1 when set and 0
            // otherwise.
            CachedObjects [Telemetry.SaveStore.GetBool (CourtKey, "NoCorridor", false) ? 1 : 0].SetActive (vis);
        }
        /// <summary>
        /// サイド反転
        /// </summary>
        internal void SwapSides() {
            // Each call flips the sign, so two calls restore it.
            SideSign *= -1f;
            // The orientation is negated before ApplyVisibility so that visibility is worked out
            // for the new side.
            if (Stadium.ga != global::GameMode.bfv) {
                Conditions.Orientation.Negate ();
                ApplyVisibility (AutoSideValue, false);
                Stadium.ForceSunInBack (false);
            }
            // While time scale is 0, cameras and orientation are resynced at once.
            if (CGameSys.m_TimeScale == 0f) {
                SyncServeState ();
            }
        }
        /// <summary>
        /// サイド状態設定
        /// </summary>
        internal void SyncServeState() {
            // Modes up to ib use the main camera alone. In other modes, the second split camera is
            // updated under the first camera's negated bis, and the orientation is then set back
            // to that camera's bis.
            if (md <= CameraMode.ib) {
                UpdateCamera (CGameTe.MainCamera, md == CameraMode.ie);
                Conditions.Orientation.Set ((int)CGameTe.MainCamera.bis);
            } else {
                UpdateCamera (CGameTe.SplitCameras [0], true);
                Conditions.Orientation.Set (-CGameTe.SplitCameras [0].bis);
                UpdateCamera (CGameTe.SplitCameras [1], false);
                Conditions.Orientation.Set ((int)CGameTe.SplitCameras [0].bis);
            }
        }
    };
}
