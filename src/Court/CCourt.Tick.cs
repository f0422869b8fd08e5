/*
 * Drives the court once per fixed step (ix) and once per rendered frame (lg), and builds its scene
 * objects (hy). In playback, ix takes inputs from the demo file through NextDemoFrame; otherwise
 * it reads cheat keys. It advances play while the match is on and moves the stage on when
 * CGameTe.dao reaches NextPointTime. It then writes or reads the rest of the demo frame, and
 * returns false when the stage is xt, the demo runs out, or a finished match is left.
 * ToScreenPoint maps court coordinates onto a VirtualWidth by 480 screen.
 */
using UnityEngine;

namespace n
{
    internal partial class CCourt
    {
        internal bool ix()
        {
            // Under xt, nothing else runs and the tick reports false.
            if (aes == global::Difficulty2.xt)
            {
                return false;
            }
            // In playback, a frame that cannot be read ends the demo and the tick.
            if (global::CGameSys.m_DemoMode == global::DemoMode.Play)
            {
                if (!NextDemoFrame())
                {
                    EndDemo();
                    return false;
                }
            }
            else
            {
                HandleCheatKeys();
            }
            ProcessCheatCode(false);
            if (aes != global::Difficulty2.xs)
            {
                // This relies on the enum's order: every stage up to xp counts FaultCooldown.
                if (aes <= global::Difficulty2.xp)
                {
                    FaultCooldown++;
                }
                if (oq == global::GameState.yn)
                {
                    ApplauseLevel += 1;
                }
                UpdateCourtPlay();
            }
            // Stage timeouts: xo moves to xp, xu resets the rally, xv returns to the stage saved
            // in aet, and xs leaves the match, returning before any demo frame tail is handled.
            // Other stages wait.
            if (global::CGameTe.dao >= NextPointTime)
            {
                switch (aes)
                {
                    case global::Difficulty2.xo:
                        aes = global::Difficulty2.xp;
                        break;
                    case global::Difficulty2.xu:
                        ResetRally(true, false);
                        break;
                    case global::Difficulty2.xv:
                        aes = aet;
                        break;
                    case global::Difficulty2.xs:
                        // The match is over: a career match's result goes into its draw, and the game goes back to the menus.
                        if (AutoAdjustScores)
                        {
                            global::CGame.Saves.SetPendingResult(this);
                        }
                        global::CGameSys.m_pCurrent.OnMatchEnd();
                        return false;
                }
            }
            // Recording needs an open demo file. Playback needs no check here, because
            // NextDemoFrame has already returned false when the file is null.
            if (global::CGameSys.m_DemoMode == global::DemoMode.Record && global::CGameSys.m_pDemoFile != null)
            {
                WriteFrame(false);
            }
            // The rest of the frame, written after the tick's play, is read and checked after it (the point's end, clock, random numbers).
            else if (global::CGameSys.m_DemoMode == global::DemoMode.Play)
            {
                ReadFrame(false);
            }
            return true;
        }

        internal bool NextDemoFrame()
        {
            global::SaveStream demoFile = global::CGameSys.m_pDemoFile;
            // Returning false makes ix call EndDemo.
            if (demoFile == null || demoFile.dtg() - demoFile.dte(0, System.IO.SeekOrigin.Current) < 2)
            {
                return false;
            }
            int stage = 0;
            bool first = true;
            // One packed input is read per human slot. Slot 3 also reads one when nothing was read
            // before it, so every frame starts with at least one input. For example, humans in
            // slots 0 and 2 give two reads, and slot 0's Score becomes the stage; with no humans
            // there is a single read at slot 3, whose input is not applied.
            for (int i = 0; i < 4; i++)
            {
                global::PlayerController player = Players[i];
                if (player.Car.Soul != global::SoulKind.Human && (i != 3 || !first))
                {
                    continue;
                }
                global::PeerSync.PackedInput input = default(global::PeerSync.PackedInput);
                input.Data = demoFile.dtr();
                if (player.Car.Soul == global::SoulKind.Human)
                {
                    player.InputDirection = input.Direction;
                    player.InputAmplitude = input.Amplitude;
                    player.ActionCode = input.Button;
                }
                if (first)
                {
                    stage = input.Score;
                    first = false;
                }
            }
            FrameFlags = (global::ReplayFlags)0;
            // Stage 3 is a marker: a flags byte follows, plus a second byte as bits 8 to 15 when
            // Extended is set, and the real stage comes from StageTwo or StageOne. Any other stage
            // leaves FrameFlags at 0, so none of the sections below is read.
            if (stage == 3)
            {
                FrameFlags = (global::ReplayFlags)(byte)demoFile.dtz();
                if ((FrameFlags & global::ReplayFlags.Extended) != 0)
                {
                    FrameFlags |= (global::ReplayFlags)((byte)demoFile.dtz() << 8);
                }
                stage = (FrameFlags & global::ReplayFlags.StageTwo) != 0 ? 2 : (FrameFlags & global::ReplayFlags.StageOne) != 0 ? 1 : 0;
            }
            // The sections are read in this fixed order, so the file has to hold them in that
            // order.
            if ((FrameFlags & global::ReplayFlags.BallEnergy) != 0)
            {
                int index = demoFile.dtz();
                Players[index].Energy = demoFile.dtx();
            }
            if ((FrameFlags & global::ReplayFlags.Loadout) != 0)
            {
                int mask = demoFile.dtz();
                // Bits 0 to 3 of mask select the players. ChangedMask bit k + 32*l marks
                // Strategy[l][k] for k from 0 to 17, so bit 33 is Strategy[1][1]. Entry 17 carries
                // two more bytes for the XpBoost values.
                for (int j = 0; j < 4; j++)
                {
                    if ((mask & 1 << j) == 0)
                    {
                        continue;
                    }
                    global::PlayerController player = Players[j];
                    player.ChangedMask = demoFile.ReadLong();
                    for (int l = 0; l < 2; l++)
                    {
                        for (int k = 0; k < 18; k++)
                        {
                            if ((player.ChangedMask & 1L << k + l * 32) != 0L)
                            {
                                player.Strategy[l][k] = demoFile.dtz();
                                if (k == 17)
                                {
                                    player.matchRecord.SetDouble("XpBoostCost", demoFile.dtz(), global::Telemetry.SaveStore);
                                    player.matchRecord.SetDouble("XpBoostNbPoint", demoFile.dtz(), global::Telemetry.SaveStore);
                                }
                            }
                        }
                    }
                }
            }
            if ((FrameFlags & global::ReplayFlags.Lighting) != 0)
            {
                for (int o = 0; o < 4; o++)
                {
                    global::PlayerController player = global::CGameTe.Court.Players[o];
                    // Players whose Soul is nonzero read Rate and ChargeLevel; humans also read
                    // AutoPos and Level.
                    if ((byte)player.Car.Soul != 0)
                    {
                        player.Rate = demoFile.dtx();
                        player.ChargeLevel = demoFile.dtx();
                        if (player.Car.Soul == global::SoulKind.Human)
                        {
                            player.Car.AutoPos = (global::AutoPositionKind)demoFile.dty();
                            player.Car.Level = demoFile.dtz();
                        }
                    }
                }
            }
            if ((FrameFlags & global::ReplayFlags.Action) != 0)
            {
                ResyncGame(demoFile.dts());
            }
            // An Action frame resyncs the game and sets CourtSide to 0; other frames take the
            // stage.
            CourtSide = (FrameFlags & global::ReplayFlags.Action) == 0 ? stage : 0;
            return true;
        }

        internal void js(bool resync)
        {
            // m_pDemoFile must be set, since it is used here without a check.
            WriteFrame(resync);
            global::CGameSys.m_pDemoFile.Flush();
        }

        internal void lg()
        {
            // Runs once per rendered frame rather than per step: animators advance by Unity's
            // frame time, then the HUD and the cameras update.
            if (aes == global::Difficulty2.xt)
            {
                return;
            }
            UpdateAnimators(Time.deltaTime);
            UpdateHudInfo();
            // The cameras that the fixed steps moved (SyncServeState -> UpdateCamera) take their place, blended between
            // two steps: the main one, or the split screen's two.
            if (md <= CameraMode.ib)
            {
                // CameraMode ie (-1) and ib (0) both use the main camera; only id uses the split
                // cameras.
                global::CGameTe.MainCamera.Update(global::CGameTe.eyh);
            }
            else
            {
                foreach (global::CameraState camera in global::CGameTe.SplitCameras)
                {
                    camera.Update(global::CGameTe.eyh);
                }
            }
        }

        internal void hy(bool rebuild)
        {
            // CourtRoot and its two children, Corridor and NoCorridor, are made once and kept
            // across scene loads by DontDestroyOnLoad.
            if (CourtRoot == null)
            {
                CourtRoot = new GameObject("Court");
                Object.DontDestroyOnLoad(CourtRoot);
                for (int i = 0; i < 2; i++)
                {
                    CachedObjects[i] = new GameObject(i == 0 ? "Corridor" : "NoCorridor");
                    CachedObjects[i].transform.SetParent(CourtRoot.transform, false);
                }
            }
            // The lines object is parented to CourtRoot, which the step above has made. Its first
            // creation forces a rebuild, because it has no mesh yet.
            if (BallShadow == null)
            {
                BallShadow = new CObject3D("BallShadow", CObject3D.MaterialMode.dcd, false);
                BallMarker = new CObject3D("BallMarker", CObject3D.MaterialMode.dcd, true);
                BallLine = new CObject3D("DangerZone", CObject3D.MaterialMode.Instanced, true);
                LinesObject = new CObject3D();
                LinesObject.RootObject = new GameObject("Lines");
                LinesObject.Transform = LinesObject.RootObject.transform;
                LinesObject.Transform.SetParent(CourtRoot.transform, false);
                LinesObject.RootObject.AddComponent<MeshFilter>();
                LinesObject.RootObject.AddComponent<MeshRenderer>();
                rebuild = true;
            }
            // The aim's and the players' markers, which the court shows and nothing else makes.
            if (Aim.Marker == null)
            {
                Aim.Marker = new CObject3D("AimMarker", CObject3D.MaterialMode.dcd, false);
                Aim.Center = new CObject3D("AimCenter", CObject3D.MaterialMode.dcd, false);
                Aim.Arrow = new CObject3D("AimArrow", CObject3D.MaterialMode.dcd, false);
                foreach (global::PlayerController player in Players)
                {
                    player.fxd = new CObject3D("PlayerMarker", CObject3D.MaterialMode.dcd, false);
                    player.fxg = new CObject3D("ServeMarker", CObject3D.MaterialMode.dcd, false);
                    player.fxh = new CObject3D("PlayerShadow", CObject3D.MaterialMode.dcd, false);
                }
            }
            if (rebuild)
            {
                Mesh mesh = new Mesh();
                BuildLines(mesh, !Doubles);
                LinesObject.RootObject.GetComponent<MeshFilter>().mesh = mesh;
            }
            // This runs on every call, whether or not the lines were rebuilt.
            RefreshDangerTexture();
        }

        internal void ToScreenPoint(global::CameraState camera, float x, float y, float z, out float screenX, out float screenY)
        {
            // Unity's screen point counts pixels from the bottom left. x is scaled to
            // VirtualWidth, and y is flipped onto a 480-high, top-down scale: with pixelHeight
            // 1080, point.y 1080 gives 0 and point.y 0 gives 480. Max(1, ...) avoids dividing by a
            // zero size.
            Vector3 point = camera.fik.WorldToScreenPoint(CObject3D.SwapAxesScaled(new Vector3(x, y, z)));
            screenX = point.x * VirtualWidth / Mathf.Max(1f, camera.fik.pixelWidth);
            screenY = (1f - point.y / Mathf.Max(1f, camera.fik.pixelHeight)) * 480f;
        }
    }
}
