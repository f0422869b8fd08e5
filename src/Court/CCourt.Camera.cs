/*
 * Places, aims and zooms the court camera for one view on each call, reading a CameraPreset, a
 * distance setting and a follow mode from CGameTe and writing the results into the passed
 * CameraState. Preset bhk trails the ball and returns early. Presets from bhi upward attach the
 * camera to a chosen player and return. All other presets pick a court side, then frame the
 * players and the ball either by angular extents in view space (when Stadium.ga is bfv) or by a
 * 640x480 screen rectangle built in RightCourtTexture. Nearly every output is lerped from the
 * value stored on the previous call, so the camera eases toward its targets over successive calls.
 * SetMode stores a mode, but only once CourtTexture exists.
 */
using System;
using UnityEngine;

namespace n {
    internal partial class CCourt {
        /// <summary>
        /// secondary selects the second view's player or side where md allows it. Angles in
        /// camera.fil are in radians, so 3.1415927 is π and 6.2831855 is 2π.
        /// </summary>
        internal void UpdateCamera(global::CameraState camera, bool secondary = false) {
            int i, j;
            // Default to the centre of the 640x480 reference screen that the screen-space branch
            // uses.
            float screenX = 320f;
            float screenY = 240f;
            float prevOffsetX = 0f;
            float prevOffsetY = 0f;
            // Retention factors: later lerps move by 1 minus these (or twice that) per call, so
            // 0.96 moves 4% of the remaining gap each time.
            float smoothX = 0.96f;
            float smoothY = 0.96f;
            camera.bub();
            global::CameraPreset preset = (global::CameraPreset)(int)global::CGameTe.ezg.cjs();
            // Clamped to at least zero. Each branch below reuses this value for a different
            // quantity: an inverted height factor, a padding scale or a zoom divisor.
            float distance = Mathf.Max(0f, (float)global::CGameTe.ezh.cjs());
            camera.fjf = (global::CameraFollowMode)(int)global::CGameTe.ezp.cjs();
            Vector3 ballPos = global::FixedConst.cyr(ref this.Ball.cyr);
            // HitTimer is used here as a player index: the first Human-controlled player while md
            // holds its default value, otherwise 0. The follow logic below reads it.
            this.HitTimer = 0;
            if (this.md == default(CCourt.CameraMode)) {
                i = 0;
                while (i < global::CGameSys.m_MaxPlayers) {
                    if (this.Players[i].Car.Soul == global::SoulKind.Human) {
                        this.HitTimer = i;
                        break;
                    }
                    i++;
                }
            }
            // While faw stays nonzero, only the first call (when uo is still 0) runs, with preset
            // forced to bhd. Later calls return before uo is written. Once faw drops back to 0, uo
            // is cleared and normal updates resume.
            if (global::CGameTe.faw != 0) {
                if (this.uo != 0) {
                    return;
                }
                preset = global::CameraPreset.bhd;
            }
            this.uo = global::CGameTe.faw;
            // Ball-trailing preset: the camera moves toward a point behind the ball's motion and
            // turns to face the ball.
            if (preset == global::CameraPreset.bhk) {
                Vector3 target = default(Vector3);
                Vector3 angles = default(Vector3);
                // Points against Ball.biv. When its length is zero the division yields non-finite
                // values, which the next block replaces.
                Vector3 dir = -global::FixedConst.cyr(ref this.Ball.biv);
                float dist = dir.magnitude;
                dir /= dist;
                // With no motion, falls back to the direction from the ball to the camera's
                // current position.
                if (dist == 0f) {
                    target = camera.cyr;
                    global::Telemetry.dkh<float>(ref target.y, ref target.z);
                    dir = target - ballPos;
                    dist = dir.magnitude;
                    dir /= dist;
                }
                if (dist != 0f) {
                    // The clamp followed by the quarter factor puts the target 100 to 1250 units
                    // from the ball. For example, a length of 8000 clamps to 5000 and gives 1250;
                    // a length of 200 clamps to 400 and gives 100.
                    dist = Mathf.Clamp(dist, 400f, 5000f);
                    target = ballPos + dir * dist * 0.25f;
                    // Keeps the target inside a fixed box around the court and at least 100 above
                    // the ground.
                    target.x = Mathf.Clamp(target.x, -600f, 600f);
                    target.y = Mathf.Clamp(target.y, -1400f, 1400f);
                    target.z = Mathf.Max(100f, target.z);
                    global::Telemetry.dkh<float>(ref target.y, ref target.z);
                    i = 0;
                    while (i < 3) {
                        // The y component converges at half the rate of x and z (2.5% against 5%
                        // per call).
                        camera.cyr[i] = Mathf.Lerp(camera.cyr[i], target[i], (i == 1) ? 0.025f : 0.05f);
                        i++;
                    }
                    // The look direction is taken from the smoothed camera position, not from the
                    // target. The copy gets the same dkh step on y and z that the target got
                    // before the lerp.
                    target = camera.cyr;
                    global::Telemetry.dkh<float>(ref target.y, ref target.z);
                    dir = target - ballPos;
                    dir.Normalize();
                    // Yaw comes from the horizontal part of the unit vector and pitch from its z
                    // part. Both are negated so the camera faces back toward the ball.
                    angles.y = -Mathf.Atan2(-dir.x, -dir.y);
                    angles.x = -Mathf.Asin(dir.z);
                } else {
                    // With no direction at all, the view is level and faces 0 or π according to
                    // the sign of Ball.feg.
                    angles.x = 0f;
                    angles.y = ((int)this.Ball.feg > 0f) ? 0f : 3.1415927f;
                }
                angles.z = 0f;
                i = 0;
                while (i < 3) {
                    // Wraps the difference into the range -π to π so the camera turns the short
                    // way. For example, from 6.0 toward 0.2 the raw delta is -5.8, which becomes
                    // 0.483, so the angle advances by 0.072 instead of swinging back almost a full
                    // turn.
                    float delta = angles[i] - camera.fil[i];
                    if (delta > 3.1415927f) {
                        delta = -(6.2831855f - delta);
                    } else if (delta < -3.1415927f) {
                        delta = 6.2831855f + delta;
                    }
                    // Moves 15% of the wrapped difference per call, then passes the sum through
                    // MathUtil.cwj with 2π.
                    camera.fil[i] = global::MathUtil.cwj(camera.fil[i] + delta * 0.15f, 6.2831855f);
                    i++;
                }
                return;
            }
            // Player-attached presets. Each path in this block ends with a return.
            if (preset >= global::CameraPreset.bhi) {
                float mirror = 1f;
                Vector3 lookAt = ballPos;
                // Inverts the height factor: bhi uses the distance setting, and the other presets
                // in this block use camera.fix.
                if (preset == global::CameraPreset.bhi) {
                    distance = 1f - distance;
                } else {
                    distance = 1f - camera.fix;
                }
                Vector3 camPos = default(Vector3);
                // Picks which player carries the camera. In the primary view the fd and fe modes
                // pick players 0 and 1. In a secondary view under any other md they pick the
                // reverse, so two views show different players.
                if (this.md == CCourt.CameraMode.ie) {
                    i = (secondary ? 1 : 0);
                } else if (this.md == default(CCourt.CameraMode) || !secondary) {
                    if (camera.fjf == global::CameraFollowMode.fd) {
                        i = 0;
                    } else if (camera.fjf == global::CameraFollowMode.fe) {
                        i = 1;
                    } else {
                        i = this.HitTimer;
                        // In network status 6, when the chosen player has fwn set and the partner
                        // does not, the index moves to the partner: (i + 2) & 3 maps 0→2, 1→3,
                        // 2→0, 3→1.
                        if (global::NetBase.kio == (global::NetBase.EStatus)6 && this.HasFlag() && this.Players[i].fwn && !this.Players[i + 2 & 3].fwn) {
                            i = (i + 2 & 3);
                        }
                    }
                } else if (camera.fjf == global::CameraFollowMode.fd) {
                    i = 1;
                } else if (camera.fjf == global::CameraFollowMode.fe) {
                    i = 0;
                } else {
                    i = (secondary ? 1 : 0);
                    if (global::NetBase.kio == (global::NetBase.EStatus)6 && this.HasFlag() && this.Players[i].fwn && !this.Players[i + 2 & 3].fwn) {
                        i = (i + 2 & 3);
                    }
                }
                global::PlayerController player = this.Players[i];
                // The camera is anchored at a point on the player's LeftArm bone, offset along y
                // by 10 times Aggressiveness.
                player.TransformBonePoint(player.LeftArm, new global::Point3(global::FixedConst.hlc, 10 * player.Aggressiveness, global::FixedConst.hlc), out camPos);
                // During Anim bar, x follows the player's court position instead of the bone
                // point.
                if (player.Behavior.Anim == global::AnimState.bar) {
                    camPos.x = player.PosX.ToFloat();
                }
                if ((int)player.Circuit > 0f) {
                    mirror = -1f;
                }
                // Preset bhj lifts the camera and pulls it back along the player's Circuit
                // direction.
                if (preset == global::CameraPreset.bhj) {
                    camPos.z += camera.cyu * 150f;
                    // The offset runs from 200 to 650 as distance goes from 0 to 1; distance 0.5
                    // gives 425.
                    float offset = 200f + 450f * distance;
                    camPos.y += offset * (int)player.Circuit;
                    if (this.Ball.fei < 2 && !this.Ball.m_Hidden) {
                        // When the live ball is more than 50 units beyond the player along
                        // Circuit, the camera is placed behind the ball. For example, with offset
                        // 425, Circuit 1 and ball y 800: 800 + (637.5 + 200) = 1637.5, within the
                        // ±2000 clamp.
                        if (this.Ball.y * player.Circuit > player.PosY * player.Circuit + 50) {
                            offset = Mathf.Clamp(this.Ball.y.ToFloat() + (offset * 1.5f + 200f) * (int)player.Circuit, -2000f, 2000f);
                            camPos.y = offset;
                        } else if (this.Ball.z > 300 && this.aes != default(global::Difficulty2)) {
                            camPos.y += offset * 0.5f * (int)player.Circuit;
                        } else if (this.aes == default(global::Difficulty2) && Mathf.Abs(camPos.y) < 1439f && this.PlayerActive[player.ActiveSide & 1] && player.ActiveSide != this.CurrentPlayer && player.ActiveSide != this.Receiver) {
                            camPos.y = 1439f * (int)player.Circuit;
                        }
                    }
                }
                // Shifts the camera sideways by fiy, scaled by 200 and signed by Circuit.
                camPos.x -= camera.fiy * (int)player.Circuit * 200f;
                global::Telemetry.dkh<float>(ref camPos.y, ref camPos.z);
                // desiredPos keeps the full target position. For bhj the look vector below uses
                // the camera's current z instead of the target z.
                Vector3 desiredPos = camPos;
                if (preset == global::CameraPreset.bhj) {
                    camPos.z = camera.cyr.z;
                }
                global::Telemetry.dkh<float>(ref camPos.y, ref camPos.z);
                // Vector from the camera point to the ball, normalized next to give a look
                // direction.
                camPos = lookAt - camPos;
                global::Telemetry.dkh<float>(ref camPos.y, ref camPos.z);
                camPos.Normalize();
                float blend = (preset == global::CameraPreset.bhj) ? 0.15f : 0.4f;
                float temp;
                // With the ball dead (fei of 2 or more) or hidden, the look direction becomes
                // straight along -Circuit on z and the angles ease slowly at 2.5% per call.
                if (this.Ball.fei >= 2 || this.Ball.m_Hidden) {
                    camPos.y = (temp = 0f);
                    camPos.x = temp;
                    camPos.z = -player.Circuit;
                    blend = 0.025f;
                } else if (player.bhz == global::CarClass.den) {
                    blend = 0.075f;
                }
                float targetPitch = 0f;
                // Yaw comes from the look vector's x against its z, signed by Circuit so both ends
                // of the court give a comparable angle, then mirrored.
                float angle = -Mathf.Atan2(camPos.x, -camPos.z * (int)player.Circuit) * mirror;
                if (preset == global::CameraPreset.bhj) {
                    // Target pitch in radians, looking down. For example, cyu 0.5 and distance 0.5
                    // give -(15°) × 0.75 = -11.25°, about -0.196. Yaw is limited to ±60°.
                    targetPitch = -(10f + camera.cyu * 10f) * 3.1415927f / 180f * (1f - distance * 0.5f);
                    angle = Mathf.Clamp(angle, -1.0471976f, 1.0471976f);
                }
                // fvo and fvn are kept on each player, so every player carries its own smoothed
                // yaw and pitch across calls. camera.fil takes the smoothed values.
                player.fvo = (temp = Mathf.Lerp(player.fvo, angle, blend));
                camera.fil.y = temp;
                angle = Mathf.Asin(camPos.y);
                if (preset == global::CameraPreset.bhj) {
                    angle = Mathf.Max(-0.5235988f, angle);
                    // Pitch blends at 5% when it is rising by less than a quarter of fio[1] and at
                    // 15% otherwise, while the ball is live and eya.bjq is off; otherwise it
                    // blends at 1%.
                    blend = ((this.Ball.fei < 2 && !this.Ball.m_Hidden && !global::CGameTe.eya.bjq) ? ((angle - player.fvn < camera.fio[1] * 0.25f) ? 0.05f : 0.15f) : 0.01f);
                }
                player.fvn = (temp = Mathf.Lerp(player.fvn, angle, blend));
                camera.fil.x = temp;
                // MoveTowards toward zero makes a dead zone: only the part of the yaw beyond
                // maxStep turns the camera. With the 30° default (0.5236), a yaw of 0.8 becomes
                // 0.2764 and a yaw of 0.3 becomes 0.
                float maxStep = (preset == global::CameraPreset.bhj) ? (camera.fio[0] * 0.6f) : 0.5235988f;
                camera.fil.y = Mathf.MoveTowards(camera.fil.y, 0f, maxStep);
                if ((int)player.Circuit > 0f) {
                    camera.fil.y -= 3.1415927f;
                }
                maxStep = ((preset == global::CameraPreset.bhj) ? (camera.fio[1] * 0.6f) : 0.34906587f);
                if (preset == global::CameraPreset.bhj) {
                    if (camera.fil.x < 0f) {
                        // When both fil.x and targetPitch are negative, subtracting the larger of
                        // them widens the pitch allowance. For example, maxStep 0.3, targetPitch
                        // -0.2 and fil.x -0.1 give 0.4.
                        maxStep -= Mathf.Max(targetPitch, camera.fil.x);
                    }
                    blend = ((this.Ball.fei < 2 && !this.Ball.m_Hidden && !global::CGameTe.eya.bjq) ? 0.1f : 0.03f);
                    for (j = 0; j < 3; j++) {
                        // x follows at 10% per call; y and z follow at 10% while the ball is live
                        // and at 3% otherwise.
                        camera.cyr[j] = Mathf.Lerp(camera.cyr[j], desiredPos[j], (j == 0) ? 0.1f : blend);
                    }
                    // The near clip plane grows with height above 1950: |z| = 2500 gives 5.5, and
                    // anything at or below 1975 gives the 0.25 floor.
                    camera.fik.nearClipPlane = Mathf.Max(0.25f, 0.01f * (Mathf.Abs(camera.cyr.z) - 1950f));
                } else {
                    for (j = 0; j < 3; j++) {
                        // The other player presets track closely: 75% per call on y and 40% on x
                        // and z.
                        camera.cyr[j] = Mathf.Lerp(camera.cyr[j], desiredPos[j], (j == 1) ? 0.75f : 0.4f);
                    }
                }
                // Same dead-zone treatment for pitch, around targetPitch instead of zero.
                camera.fil.x = Mathf.MoveTowards(camera.fil.x, targetPitch, maxStep);
                camera.bis.Set((desiredPos.z > 0f) ? -1 : 1);
                return;
            }
            // bhf fixes the later padding and zoom scale at 1.
            if (preset == global::CameraPreset.bhf) {
                distance = 1f;
            }
            // wide selects whole-court framing of all players and the ball instead of following
            // CurrentPlayer.
            bool wide = global::CGameTe.eya.bjq || (this.aes != default(global::Difficulty2) && ((int)this.aes < 4 || this.CallIndex == 0));
            if (preset >= global::CameraPreset.bhf) {
                global::RaceStage stage = (global::RaceStage)(int)global::CGameTe.ezj.cjs();
                if (stage == global::RaceStage.bhn || (stage == global::RaceStage.bhm && this.aes == default(global::Difficulty2) && (int)this.oq >= 3)) {
                    wide = true;
                }
            }
            // i = -1 means no player drives the side, and side is then set directly to ±1.
            // Secondary views get the opposite sign from the primary.
            i = -1;
            float side = 0f;
            if (this.md == CCourt.CameraMode.ie) {
                i = (secondary ? 1 : 0);
            } else if (this.md == default(CCourt.CameraMode) || !secondary) {
                if (camera.fjf == global::CameraFollowMode.fd) {
                    i = 0;
                } else if (camera.fjf == global::CameraFollowMode.fe) {
                    i = 1;
                } else if (camera.fjf == default(global::CameraFollowMode)) {
                    i = this.HitTimer;
                } else if (camera.fjf == global::CameraFollowMode.ff) {
                    side = 1f;
                } else {
                    side = -1f;
                }
            } else if (camera.fjf == global::CameraFollowMode.fd) {
                i = 1;
            } else if (camera.fjf == global::CameraFollowMode.fe) {
                i = 0;
            } else if (camera.fjf == default(global::CameraFollowMode)) {
                i = (secondary ? 1 : 0);
            } else if (camera.fjf == global::CameraFollowMode.ff) {
                side = -1f;
            } else {
                side = 1f;
            }
            if (i != -1) {
                global::PlayerController sidePlayer = this.Players[i];
                // The camera looks from the end opposite the chosen player's Circuit. SideSign can
                // flip this for the whole court.
                side = -sidePlayer.Circuit;
            }
            side *= this.SideSign;
            // Keeps the camera's distance on z and puts it on the end given by side: negative z
            // for side > 0.
            camera.cyr.z = -Mathf.Abs(camera.cyr.z) * side;
            // Snaps yaw to face the chosen end when it is more than 90° off: 0 for side > 0, π
            // otherwise.
            if (side > 0f) {
                if (Mathf.Abs(camera.fil.y) > 1.5707964f) {
                    camera.fil.y = 0f;
                }
            } else if (Mathf.Abs(camera.fil.y - 3.1415927f) > 1.5707964f) {
                camera.fil.y = 3.1415927f;
            }
            camera.bis.Set((int)side);
            // View-space framing. The extents are tracked as sines of angles from the camera axis.
            if (this.Stadium.ga == global::GameMode.bfv) {
                float nearestY = 0f;
                Vector3 focusDir = new Vector3(0f, 0f, 0f);
                // The sentinels lie outside ±1, so the first normalized component always replaces
                // them.
                Vector3 minDir = new Vector3(10f, 10f, 10f);
                Vector3 maxDir = new Vector3(-10f, -10f, -10f);
                Vector3 viewPoint = default(Vector3);
                Vector3 projected = default(Vector3);
                Vector3 point = default(Vector3);
                if (side < 0f) {
                    camera.fil.y -= 3.1415927f;
                }
                if (preset >= global::CameraPreset.bhe) {
                    // For example, fix 0.5 and cyu 0.25 give followScale 0.375 and offsetLimit
                    // 150.
                    float followScale = 0.75f * Mathf.Max(camera.fix, (0.25f - camera.cyu) * 4f);
                    float offsetLimit = 300f * Mathf.Max(0f, 1f - camera.fix);
                    float followX;
                    // front is the player at index 0 or 1 on the far side from the camera (Circuit
                    // × side ≥ 0), and back is the same index plus 2.
                    int frontIndex = (((int)this.Players[0].Circuit * side < 0f) ? 0 : 1);
                    global::PlayerController front = this.Players[frontIndex];
                    global::PlayerController back = this.Players[frontIndex + 2];
                    bool doubles = this.PlayerActive[(side < 0f) ? 1 : 0];
                    // In doubles, when cwo of back's x gap to the ball is smaller than front's,
                    // front and back are passed to Telemetry.dkh by reference before the follow
                    // target is chosen. The dead zone also grows by half.
                    if (doubles) {
                        if (global::MathUtil.cwo(back.PosX - this.Ball.x) < global::MathUtil.cwo(front.PosX - this.Ball.x)) {
                            global::Telemetry.dkh<global::PlayerController>(ref front, ref back);
                        }
                        offsetLimit *= 1.5f;
                    }
                    // Follows front when not in doubles or when front's bhz is non-default,
                    // otherwise back if its bhz is non-default. Failing both, it follows the
                    // midpoint with a dead zone cut to a tenth.
                    if (!doubles || front.bhz != default(global::CarClass)) {
                        followX = front.PosX.ToFloat();
                    } else if (back.bhz != default(global::CarClass)) {
                        followX = back.PosX.ToFloat();
                    } else {
                        followX = (front.PosX + back.PosX).ToFloat() * 0.5f;
                        offsetLimit *= 0.1f;
                    }
                    // Only the part of followX beyond offsetLimit from the centre is followed:
                    // with a limit of 150, an x of 400 gives 250 and an x of 100 gives 0.
                    followX = Mathf.MoveTowards(followX, 0f, offsetLimit);
                    camera.cyr.x = Mathf.Lerp(camera.cyr.x, followX * followScale + camera.fiy * side, 0.05f);
                } else {
                    camera.cyr.x = Mathf.Lerp(camera.cyr.x, camera.fiy * side, 0.05f);
                }
                // The camera position is subtracted first, then the view turns 180° for side < 0,
                // then it tilts by fiv converted to degrees (57.29578 per radian).
                Matrix4x4 view = global::MathUtil.cwn((side < 0f) ? 180f : 0f);
                Matrix4x4 tilt = global::MathUtil.cwm(camera.fiv * 57.29578f);
                view = tilt * view;
                view *= Matrix4x4.Translate(-camera.cyr);
                for (i = 0; i < 4; i++) {
                    global::PlayerController p = this.Players[i];
                    if (p.Car.Soul != default(global::SoulKind)) {
                        if (global::CGameTe.eya.bjq) {
                            // While eya.bjq is set, actual car positions are used. Otherwise cbi
                            // supplies a position for cyk(50), and that result is used instead.
                            point = global::FixedConst.cyr(ref p.CarPosition);
                        } else {
                            global::Point3 predicted;
                            p.cbi(out predicted, global::FixedConst.cyk(50), true);
                            point = global::FixedConst.cyr(ref predicted);
                        }
                        point.z = 0f;
                        // A player gets height Gains[33] on the far half, or when far out beyond
                        // 0.8 of the camera's z distance while the camera is above twice that
                        // height.
                        if ((int)p.Circuit * side > 0f || (Mathf.Abs(camera.cyr.z) * 0.8f < global::MathUtil.cwo(p.PosY).ToInt() && camera.cyr.y > (p.Gains[33] << 1).ToInt())) {
                            point.z = p.Gains[33].ToFloat();
                        }
                        // Extends y to the player's own PosY on its Circuit side, so the framed
                        // point covers both the predicted and the current position.
                        if ((int)p.Circuit < 0f) {
                            point.y = Mathf.Min(point.y, p.PosY.ToFloat());
                        } else {
                            point.y = Mathf.Max(point.y, p.PosY.ToFloat());
                        }
                        global::Telemetry.dkh<float>(ref point.y, ref point.z);
                        // Projecting onto the x–z and y–z planes and normalizing gives the sines
                        // of the horizontal and vertical angles to the point.
                        viewPoint = view.MultiplyPoint3x4(point);
                        projected.x = viewPoint.x;
                        projected.y = 0f;
                        projected.z = viewPoint.z;
                        projected.Normalize();
                        minDir.x = Mathf.Min(minDir.x, projected.x);
                        maxDir.x = Mathf.Max(maxDir.x, projected.x);
                        projected.x = 0f;
                        projected.y = viewPoint.y;
                        projected.z = viewPoint.z;
                        projected.Normalize();
                        minDir.y = Mathf.Min(minDir.y, projected.y);
                        maxDir.y = Mathf.Max(maxDir.y, projected.y);
                        // Players on the camera's half update nearestY (most negative PosY × side)
                        // and add their view direction to focusDir.
                        if ((int)p.Circuit * side < 0f) {
                            nearestY = Mathf.Min(p.PosY.ToFloat() * side, nearestY);
                            viewPoint.Normalize();
                            focusDir += viewPoint;
                        }
                    }
                }
                if (!this.Ball.m_Hidden) {
                    focusDir.Normalize();
                    // Sample time for the ball prediction. It is reduced by Ball.fef when it
                    // reaches or passes fef, and the wrapped flag goes to bsu.
                    global::Fixed time = this.Ball.cb + DefaultMaterial;
                    bool wrapped = time >= this.Ball.fef;
                    if (wrapped) {
                        time -= this.Ball.fef;
                    }
                    // Pass 0 uses the predicted point from bsu (pointKind 1, or 0 when bsu returns
                    // false). Pass 1 uses the current ball position (pointKind 2), which also
                    // applies from pass 0 when the ball is dead or eya.bjq is set. The loop ends
                    // after a pointKind 2 pass.
                    for (j = 0; j < 2; j++) {
                        int pointKind = 1;
                        if (this.Ball.fei >= 2 || global::CGameTe.eya.bjq || j != 0) {
                            pointKind = 2;
                            point = global::FixedConst.cyr(ref this.Ball.cyr);
                        } else {
                            global::Point3 ballPoint;
                            pointKind = this.Ball.bsu(time, out ballPoint, wrapped, false) ? 1 : 0;
                            if (pointKind != 0) {
                                point = global::FixedConst.cyr(ref ballPoint);
                            }
                        }
                        if (pointKind != 0) {
                            // Clamps the ball point to ±800 on x, ±1800 on y and to the ground or
                            // above.
                            point.x = Mathf.Clamp(point.x, -800f, 800f);
                            point.y = Mathf.Clamp(point.y, -1800f, 1800f);
                            point.z = Mathf.Max(0f, point.z);
                            global::Telemetry.dkh<float>(ref point.y, ref point.z);
                            viewPoint = view.MultiplyPoint3x4(point);
                            projected.x = 0f;
                            projected.y = viewPoint.y;
                            projected.z = viewPoint.z;
                            projected.Normalize();
                            // The ball widens the extents when it is the current position, or when
                            // it lies more than 50 units past the nearest near-side player. It
                            // must also lie above -fip[1] vertically or have fei ≤ 2, and feg must
                            // be zero or share the sign of biv.y. In that state vertical easing
                            // speeds up to 8%.
                            if (pointKind == 2 || this.Ball.y.ToFloat() * side < nearestY - 50f) {
                                if (projected.y > -camera.fip[1] || this.Ball.fei <= 2) {
                                    if ((int)this.Ball.feg == 0 || (int)this.Ball.feg * this.Ball.biv.y.ToFloat() > 0f) {
                                        if (this.Ball.y.ToFloat() * side < nearestY - 50f) {
                                            smoothY = 0.92f;
                                        }
                                        minDir.y = Mathf.Min(minDir.y, projected.y);
                                        maxDir.y = Mathf.Max(maxDir.y, projected.y);
                                        projected.x = viewPoint.x;
                                        projected.y = 0f;
                                        projected.z = viewPoint.z;
                                        projected.Normalize();
                                        minDir.x = Mathf.Min(minDir.x, projected.x);
                                        maxDir.x = Mathf.Max(maxDir.x, projected.x);
                                    }
                                }
                            }
                            // The predicted ball direction counts for half of focusDir; the
                            // players' summed direction counts for the other half.
                            if (j == 0) {
                                float weight = 0.5f;
                                viewPoint.Normalize();
                                focusDir = viewPoint * weight + focusDir * (1f - weight);
                            }
                        }
                        if (pointKind == 2) {
                            break;
                        }
                    }
                }
                // A dead ball eases at 1.5% on both axes. Wide or xp framing eases vertically at
                // 1.5% only when bst() is true. Otherwise easing runs at 2% and the scale distance
                // is reset to 1.
                if (this.Ball.fei >= 2) {
                    smoothX = (smoothY = 0.985f);
                } else if (this.aes == global::Difficulty2.xp || this.CallIndex == 0 || wide) {
                    if (this.Ball.bst()) {
                        smoothY = 0.985f;
                    }
                } else {
                    smoothX = (smoothY = 0.98f);
                    distance = 1f;
                }
                // Widens the extents by fir scaled by the ezh amount. For example, fir[0] = 0.6
                // and amount 1 add 0.3 on each side horizontally. Vertically, the lower edge gets
                // half as much.
                if (preset >= global::CameraPreset.bhg) {
                    float amount = global::CGameTe.ezh.cjt();
                    for (j = 0; j < 2; j++) {
                        float extra = camera.fir[j] * amount * 0.5f;
                        maxDir[j] = Mathf.Min(1f, maxDir[j] + extra);
                        if (j == 1) {
                            extra *= 0.5f;
                        }
                        minDir[j] = Mathf.Max(-1f, minDir[j] - extra);
                    }
                }
                // ServiceTimers serves as scratch space: the fir values (horizontal raised by
                // |fiy|/800) cap each half-extent.
                ServiceTimers[1] = camera.fir[1];
                ServiceTimers[0] = camera.fir[0] + Mathf.Abs(camera.fiy) / 800f;
                for (j = 0; j < 2; j++) {
                    minDir[j] = Mathf.Max(minDir[j], -ServiceTimers[j]);
                    maxDir[j] = Mathf.Min(maxDir[j], ServiceTimers[j]);
                }
                // When not wide and roughly centred, the fip values also set a minimum
                // half-extent.
                if (!wide && Mathf.Abs(camera.fiy) < 50f) {
                    ServiceTimers[1] = camera.fip[1];
                    ServiceTimers[0] = camera.fip[0] + Mathf.Abs(camera.fiy) / 800f;
                    for (j = 0; j < 2; j++) {
                        minDir[j] = Mathf.Min(minDir[j], -ServiceTimers[j]);
                        maxDir[j] = Mathf.Max(maxDir[j], ServiceTimers[j]);
                    }
                }
                // Turns the extents into a centre angle and a zoom. For example, y from -0.2 to
                // 0.4 gives asin values of -0.2014 and 0.4115, centre 0.105 and half-angle 0.306;
                // with fis 1, zoomY = 0.5 / tan(0.306) ≈ 1.58.
                if (preset > global::CameraPreset.bhe) {
                    float edge = Mathf.Asin(maxDir.y);
                    float centerPitch = (Mathf.Asin(minDir.y) + edge) * 0.5f;
                    float halfPitch = edge - centerPitch;
                    float tanPitch = Mathf.Max(0.01f, Mathf.Tan(halfPitch));
                    float zoomY = 0.5f / (camera.fis * tanPitch);
                    edge = Mathf.Asin(maxDir.x);
                    float centerYaw = (Mathf.Asin(minDir.x) + edge) * 0.5f;
                    float halfYaw = edge - centerYaw;
                    float tanYaw = Mathf.Max(0.01f, Mathf.Tan(halfYaw));
                    float zoomX = camera.m_AspectRatio * 0.5f / (camera.fis * tanYaw);
                    // Wide bhf replaces the framing zoom with a setting-driven value: dividing by
                    // the smaller zoom makes that one equal the lerp result, and the other keeps
                    // its ratio.
                    if (preset == global::CameraPreset.bhf && wide) {
                        distance = Mathf.Lerp(camera.fit * 0.75f, 1.75f, 1f - global::CGameTe.ezh.cjt());
                        if (zoomX < zoomY) {
                            distance /= zoomX;
                        } else {
                            distance /= zoomY;
                        }
                        zoomX *= distance;
                        zoomY *= distance;
                    }
                    // The axis with slack (the one whose zoom is not the limit) would show more
                    // than needed, so half of that surplus angle moves its centre toward 0.
                    if (preset == global::CameraPreset.bhg || preset == global::CameraPreset.bhf) {
                        if (zoomX < zoomY) {
                            float shiftPitch = (Mathf.Atan(tanPitch * zoomY / zoomX) - halfPitch) * 0.5f;
                            centerPitch = Mathf.MoveTowards(centerPitch, 0f, shiftPitch);
                        } else {
                            float shiftYaw = (Mathf.Atan(tanYaw * zoomX / zoomY) - halfYaw) * 0.5f;
                            centerYaw = Mathf.MoveTowards(centerYaw, 0f, shiftYaw);
                        }
                    }
                    // The zoom eases by 1 - smoothY per call; pitch and yaw ease at twice their
                    // rates.
                    zoomX = Mathf.Min(zoomX, zoomY);
                    camera.fji = Mathf.Lerp(camera.fji, zoomX, 1f - smoothY);
                    camera.fil.x = Mathf.Lerp(camera.fil.x, centerPitch + camera.fiv, (1f - smoothY) * 2f);
                    camera.fil.y = Mathf.Lerp(camera.fil.y, -centerYaw, (1f - smoothX) * 2f);
                } else {
                    // Presets up to bhe use a fixed zoom of 0.75 and pitch fiv. Yaw turns only
                    // when fiy is more than 50 off centre.
                    camera.fji = 0.75f;
                    camera.fil.x = camera.fiv;
                    if (Mathf.Abs(camera.fiy) > 50f) {
                        float yaw = -Mathf.Atan2(camera.fiy, camera.cyr.y) * 0.5f;
                        camera.fil.y = Mathf.Lerp(camera.fil.y, -yaw, (1f - smoothX) * 2f);
                    }
                }
                // At the base zoom, bhe steers yaw toward the near players and ball. Each focus
                // yaw loses fio[0] as a dead zone and is then capped at fiw: with fio[0] 0.2 and
                // fiw 0.25, -0.5 gives -0.3 and then -0.25.
                if (Mathf.Approximately(camera.fji, 0.75f)) {
                    if (preset == global::CameraPreset.bhe && focusDir.x != 0f) {
                        focusDir.y = 0f;
                        focusDir.Normalize();
                        float focusYaw = -Mathf.Asin(focusDir.x);
                        if (focusYaw < 0f) {
                            focusYaw = Mathf.Clamp(focusYaw + camera.fio[0], -camera.fiw, 0f);
                        } else {
                            focusYaw = Mathf.Clamp(focusYaw - camera.fio[0], 0f, camera.fiw);
                        }
                        camera.fil.y = Mathf.Lerp(camera.fil.y, focusYaw, 1f - smoothX);
                    } else if (Mathf.Abs(camera.fiy) <= 50f) {
                        camera.fil.y = 0f;
                    }
                    if (preset <= global::CameraPreset.bhe) {
                        // Presets up to bhe blend zoom from fit × 0.75 toward 1.75 plus |0.5 -
                        // cyu| as the ezh amount falls.
                        camera.fji = Mathf.Lerp(camera.fit * 0.75f, 1.75f + Mathf.Abs(0.5f - camera.cyu), 1f - global::CGameTe.ezh.cjt());
                    }
                }
                if (side < 0f) {
                    camera.fil.y += 3.1415927f;
                }
            } else {
                // Starts the bounding rectangle inverted, past the 640x480 screen on every side
                // (ijk/ijm as min/max x, ijl/ijn as min/max y), so any projected point tightens
                // it.
                RightCourtTexture.ijk = 740f;
                RightCourtTexture.ijl = 480f;
                RightCourtTexture.ijm = -100f;
                RightCourtTexture.ijn = 0f;
                // LeftCourtTexture holds the visible x range, widened by ViewOffsetX on both
                // sides.
                LeftCourtTexture.ijk = -this.ViewOffsetX;
                LeftCourtTexture.ijm = 640f + this.ViewOffsetX;
                // 114.59156 is 2 × 180/π, so this is twice atan(0.5/fis) in degrees: fis 1 gives
                // about 53.13°.
                camera.fik.fieldOfView = 114.59156f * Mathf.Atan(0.5f / camera.fis);
                camera.fik.ResetAspect();
                camera.fik.ResetProjectionMatrix();
                // Without wide framing, only the current player's position from cbi is projected,
                // and the rectangle is handed to doo with LeftCourtTexture.
                if (!wide) {
                    global::PlayerController current = this.Players[this.CurrentPlayer];
                    global::Point3 currentPos;
                    current.cbi(out currentPos, global::FixedConst.cyk(50), true);
                    this.ToScreenPoint(camera, currentPos.x.ToFloat(), currentPos.y.ToFloat(), 0f, out screenX, out screenY);
                    RightCourtTexture.doo(LeftCourtTexture);
                    smoothX = (smoothY = 0.98f);
                } else {
                    float sumX = 0f;
                    float count = 0f;
                    float minX = 640f;
                    float maxX = 0f;
                    float nearY = 0f;
                    for (i = 0; i < 4; i++) {
                        global::PlayerController q = this.Players[i];
                        if (q.Car.Soul != default(global::SoulKind)) {
                            global::Point3 qPos;
                            float height = 0f;
                            // Far-half players, or players beyond the camera's z distance, are
                            // projected at height Gains[33] so the rectangle covers them.
                            if ((int)q.Circuit * side > 0f || Mathf.Abs(camera.cyr.z) < global::MathUtil.cwo(q.PosY).ToFloat()) {
                                height = q.Gains[33].ToFloat();
                            }
                            if (global::CGameTe.eya.bjq) {
                                qPos = q.CarPosition;
                            } else {
                                q.cbi(out qPos, global::FixedConst.cyk(50), true);
                            }
                            this.ToScreenPoint(camera, qPos.x.ToFloat(), qPos.y.ToFloat(), height, out screenX, out screenY);
                            RightCourtTexture.ijk = Mathf.Min(screenX, RightCourtTexture.ijk);
                            RightCourtTexture.ijm = Mathf.Max(screenX, RightCourtTexture.ijm);
                            RightCourtTexture.ijl = Mathf.Min(screenY, RightCourtTexture.ijl);
                            // The bottom edge gets 15 × distance extra room below each player.
                            RightCourtTexture.ijn = Mathf.Max(screenY + 15f * distance, RightCourtTexture.ijn);
                            if ((int)q.Circuit * side < 0f) {
                                minX = Mathf.Min(screenX, minX);
                                maxX = Mathf.Max(screenX, maxX);
                                // Near-side players feed minX, maxX, nearY and the average screen
                                // x in sumX.
                                nearY = Mathf.Min(q.PosY.ToFloat() * side, nearY);
                                sumX += screenX;
                                count += 1f;
                            }
                        }
                    }
                    sumX /= count;
                    if (!this.Ball.m_Hidden) {
                        // Same two-pass ball logic as the view-space branch, but with a fixed
                        // look-ahead of cyk(33).
                        global::Fixed time = this.Ball.cb + global::FixedConst.cyk(33);
                        bool wrapped = time >= this.Ball.fef;
                        Vector3 ballScreen = default(Vector3);
                        if (wrapped) {
                            time -= this.Ball.fef;
                        }
                        for (j = 0; j < 2; j++) {
                            int pointKind = 1;
                            if (this.Ball.fei >= 2 || global::CGameTe.eya.bjq || j != 0) {
                                pointKind = 2;
                                ballScreen = global::FixedConst.cyr(ref this.Ball.cyr);
                            } else {
                                global::Point3 predicted;
                                pointKind = this.Ball.bsu(time, out predicted, wrapped, false) ? 1 : 0;
                                if (pointKind != 0) {
                                    ballScreen = global::FixedConst.cyr(ref predicted);
                                }
                            }
                            if (pointKind != 0) {
                                this.ToScreenPoint(camera, ballScreen.x, ballScreen.y, Mathf.Max(0f, ballScreen.z), out screenX, out screenY);
                                // Unlike the view-space branch, a feg of zero does not qualify
                                // here: feg × biv.y must be positive, and the ball must lie above
                                // the screen bottom or have fei ≤ 2.
                                if (pointKind == 2 || this.Ball.y.ToFloat() * side < nearY - 50f) {
                                    if (screenY < 480f || this.Ball.fei <= 2) {
                                        if (this.Ball.feg * this.Ball.biv.y > 0) {
                                            if (this.Ball.y.ToFloat() * side < nearY - 50f) {
                                                smoothY = 0.9f;
                                            }
                                            RightCourtTexture.ijk = Mathf.Min(screenX, RightCourtTexture.ijk);
                                            RightCourtTexture.ijm = Mathf.Max(screenX, RightCourtTexture.ijm);
                                            RightCourtTexture.ijl = Mathf.Min(screenY, RightCourtTexture.ijl);
                                            // A qualifying ball gets 250 × distance extra room
                                            // below it.
                                            RightCourtTexture.ijn = Mathf.Max(screenY + 250f * distance, RightCourtTexture.ijn);
                                        }
                                    }
                                }
                                if (j == 0) {
                                    float weight = 0.5f;
                                    screenX = screenX * weight + sumX * (1f - weight);
                                }
                            }
                            if (pointKind == 2) {
                                break;
                            }
                        }
                    } else {
                        screenX = sumX;
                    }
                    if (screenX > minX) {
                        screenX = Mathf.Min(screenX, Mathf.Max(minX, maxX - 640f));
                    } else if (screenX < maxX) {
                        screenX = Mathf.Max(screenX, Mathf.Min(maxX, minX + 640f));
                    }
                    if (this.aes == global::Difficulty2.xp || this.CallIndex == 0 || wide) {
                        // Pads the rectangle: with distance 1 the sides move out 250, the top 125
                        // and the bottom 62.5.
                        RightCourtTexture.ijk -= 250f * distance;
                        RightCourtTexture.ijm += 250f * distance;
                        RightCourtTexture.ijl -= 250f * distance * 0.5f;
                        RightCourtTexture.ijn += 250f * distance * 0.25f;
                        RightCourtTexture.dor(LeftCourtTexture);
                        if (this.Ball.bst()) {
                            smoothY = 0.985f;
                        }
                    } else {
                        smoothX = (smoothY = 0.98f);
                        RightCourtTexture.doo(LeftCourtTexture);
                    }
                }
                if (preset >= global::CameraPreset.bhe) {
                    prevOffsetX = camera.fjj / (camera.fji * 2f * this.ViewScale / 640f);
                    prevOffsetY = camera.fjk / (camera.fji * 2f / 480f);
                    // Zoom needed to fit the rectangle: a 320-wide rectangle gives zoomX 2. The
                    // Math.Max guards against widths or heights below 1.
                    float zoomX = 640f / Math.Max(1f, RightCourtTexture.ijm - RightCourtTexture.ijk);
                    float zoomY = 480f / Math.Max(1f, RightCourtTexture.ijn - RightCourtTexture.ijl);
                    // Moves the rectangle so it is measured from the screen centre (320, 240).
                    RightCourtTexture.ijk -= 320f;
                    RightCourtTexture.ijm -= 320f;
                    RightCourtTexture.ijl -= 240f;
                    RightCourtTexture.ijn -= 240f;
                    // Wide bhf fixes the zoom from fit and the ezh amount, then scales the
                    // rectangle by the same factor.
                    if (preset == global::CameraPreset.bhf && wide) {
                        distance = camera.fit + 0.75f * (1f - global::CGameTe.ezh.cjt());
                        if (zoomX < zoomY) {
                            distance /= zoomX;
                        } else {
                            distance /= zoomY;
                        }
                        zoomX *= distance;
                        zoomY *= distance;
                        RightCourtTexture.ijk *= distance;
                        RightCourtTexture.ijm *= distance;
                        RightCourtTexture.ijl *= distance;
                        RightCourtTexture.ijn *= distance;
                    }
                    if (preset == global::CameraPreset.bhg || preset == global::CameraPreset.bhf || preset == global::CameraPreset.bhe) {
                        // The axis that does not limit the zoom has spare room. The rectangle
                        // grows on its nearer edge by at most |min + max|, twice the rectangle
                        // centre's offset from screen centre, so the growth pulls the centre
                        // toward 0. After either case zoomX holds the smaller zoom.
                        if (zoomX < zoomY) {
                            float spanY = Mathf.Abs(RightCourtTexture.ijn + RightCourtTexture.ijl);
                            float growY = Mathf.Min(spanY, (RightCourtTexture.ijn - RightCourtTexture.ijl) * (zoomY / zoomX - 1f) / zoomX);
                            if (-RightCourtTexture.ijl > RightCourtTexture.ijn) {
                                RightCourtTexture.ijn += growY;
                            } else {
                                RightCourtTexture.ijl -= growY;
                            }
                        } else {
                            float spanX = Mathf.Abs(RightCourtTexture.ijm + RightCourtTexture.ijk);
                            float growX = Mathf.Min(spanX, (RightCourtTexture.ijm - RightCourtTexture.ijk) * (zoomX / zoomY - 1f) / zoomY);
                            if (-RightCourtTexture.ijk > RightCourtTexture.ijm) {
                                RightCourtTexture.ijm += growX;
                            } else {
                                RightCourtTexture.ijk -= growX;
                            }
                            zoomX = zoomY;
                        }
                    } else {
                        zoomX = Mathf.Min(zoomX, zoomY);
                    }
                    // Higher presets ease toward the fitted zoom, keeping the smoothY share of the
                    // old value (98% at 0.98). bhe blends between fit and fiu by the ezh amount.
                    camera.fji = (preset > global::CameraPreset.bhe) ? Mathf.Lerp(zoomX, camera.fji, smoothY) : Mathf.Lerp(camera.fit, camera.fiu, 1f - global::CGameTe.ezh.cjt());
                    bool shiftY = false;
                    // The horizontal offset is limited to what the zoom allows: with fit 1, fji 2
                    // and ViewOffsetX 0, the limit is 160 pixels.
                    float limitX = this.ViewOffsetX + 320f * (1f - camera.fit / camera.fji);
                    float centerX = Mathf.Clamp((RightCourtTexture.ijm + RightCourtTexture.ijk) * 0.5f, -limitX, limitX);
                    camera.fjj = Mathf.Clamp(Mathf.Lerp(centerX, prevOffsetX, smoothX), -limitX, limitX);
                    camera.fjj *= camera.fji * 2f * this.ViewScale / 640f;
                    // Vertical panning is used only while zoomed past fit, or when md is id and
                    // the rectangle needs more than 1.0005. Otherwise fji snaps to fit.
                    if (preset > global::CameraPreset.bhe) {
                        if (camera.fji > camera.fit + 0.0005f || zoomX > camera.fit + 0.0005f) {
                            shiftY = true;
                        } else {
                            camera.fji = camera.fit;
                            if (this.md == CCourt.CameraMode.id && zoomY > 1.0005f) {
                                shiftY = true;
                            }
                        }
                    }
                    if (shiftY) {
                        // The vertical limit grows with zoom: fji 2 gives ±120 pixels, and fji 1
                        // gives none.
                        float limitY = 240f * (1f - 1f / camera.fji);
                        float centerY = Mathf.Clamp((RightCourtTexture.ijn + RightCourtTexture.ijl) * 0.5f, -limitY, limitY);
                        if (zoomY < camera.fit) {
                            // When the rectangle needs less than fit vertically, the centre is
                            // pulled toward 0 by 120 pixels per unit of the shortfall.
                            float pull = 120f * (camera.fit - zoomY);
                            centerY = Mathf.MoveTowards(centerY, 0f, pull);
                        }
                        camera.fjk = Mathf.Clamp(Mathf.Lerp(centerY, prevOffsetY, smoothY), -limitY, limitY);
                        camera.fjk *= camera.fji * 2f / 480f;
                    } else {
                        camera.fjk = 0f;
                    }
                } else {
                    // Presets below bhe blend zoom between fit and fiu by the ezh amount, with no
                    // offset.
                    camera.fji = Mathf.Lerp(camera.fit, camera.fiu, 1f - global::CGameTe.ezh.cjt());
                    camera.fjk = 0f;
                    camera.fjj = 0f;
                }
            }
        }

        /// <summary>
        /// Without CourtTexture this returns before anything changes. Otherwise it stores mode in
        /// me and, when og is set, calls og.fok with a zero vector.
        /// </summary>
        internal void SetMode(CCourt.CameraMode mode = CCourt.CameraMode.ib) {
            if (this.CourtTexture == null) {
                return;
            }
            this.me = mode;
            if (this.og != null) {
                this.og.fok(Vector2.zero, true, true, false);
            }
        }
    }
}
