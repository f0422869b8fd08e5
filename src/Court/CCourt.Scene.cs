/*
 * Rebuilds everything placed around the court: ball boys, their stands, camera men, the chair
 * umpire, ten line judges plus four spares, the one-time crowd prefabs and animators, and the net.
 * Each actor is positioned from stadium heights and the ActiveSlot value. RebuildScene then calls
 * ApplyAnimations, which reads the animators created earlier in the same call, so that call must
 * stay after actor creation. It also fills LineMarkers and darkens shared effects by a color
 * scale. BuildLines writes a flat court-line mesh. The HUD, scoreboard and player-loading methods
 * publish values into the SaveStore "Intern" section or NetBase fields, or load a player model
 * named after CourtKey.
 */
using System;
using UnityEngine;

namespace n
{
	////////////////
	// classes
	//

	// Environnement du terrain
	internal partial class CCourt
	{
		////////
		// CCourt.RebuildScene
		//
		internal void RebuildScene()
		{
			// Settings
			this.Stadium.gj(this.CourtTexture, ob.GetFloat("Data", "Smoothness", 0.5f));

			// The two split cameras (indices 0 and 1) are reset to the same fixed values only
			// outside bfv mode. In bfv mode they keep their current state.
			if (this.Stadium.ga != global::GameMode.bfv)
			{
				for (int k = 0; k <= 1; k++)
				{
					CameraState camera = CGameTe.SplitCameras[k];
					camera.cyr.x = 0f;
					camera.fil.y = 0f;
					camera.fjj = camera.fjk = 0f;
					camera.fit = camera.fji = 1.5140024f;
				}
			}

			// A non-empty CourtKey builds and places all actors. An empty key skips every actor
			// and only resolves the stadium name from the saved "Stadium" integer, which defaults
			// to -1.
			if (this.CourtKey.Length > 0)
			{
				// Without a stadium definition, ball boys, stands and camera men are placed by
				// hand from the constants below. With a definition, those actors are not touched
				// and each non-null prop group applies its doubles offset instead.
				if (!this.Stadium.HasDefinition())
				{
					// BallBoy
					for (int k = 0; k < 2; k++)
					{
						if (this.BallBoys[k] == null)
						{
							// Each actor is created once and reused on later rebuilds, but its
							// skin is reapplied on every call.
							this.BallBoys[k] = new CObject3D("BallBoy", CObject3D.MaterialMode.dcd, false);
						}
						this.SetHudElement(this.BallBoys[k], CCourt.HudElement.jd, "BallBoySkin", null);
						Transform objTransform = this.BallBoys[k].Transform;
						Vector3 localPosition = objTransform.localPosition;
						// The existing local position is read back first, so only x is replaced
						// and y and z are kept. A non-zero ActiveSlot gives x = -1.37 for the
						// first ball boy. The second is mirrored to +1.37 and turned 180 degrees
						// to face the other way.
						localPosition.x = ((this.ActiveSlot != 0) ? -1.37f : 0f);
						if (k != 0)
						{
							localPosition.x *= -1f;
						}
						objTransform.localPosition = localPosition;
						if (k == 1)
						{
							objTransform.localRotation = Quaternion.Euler(0f, 180f, 0f);
						}
					}

					for (int k = 0; k < 4; k++)
					{
						if (this.BallBoyStands[k] == null)
						{
							this.BallBoyStands[k] = new CObject3D("BallBoyStand", CObject3D.MaterialMode.dcd, false);
						}
						this.SetHudElement(this.BallBoyStands[k], CCourt.HudElement.jd, "BallBoySkin", null);
						Transform objTransform = this.BallBoyStands[k].Transform;
						Vector3 euler = Vector3.zero;
						Vector3 localPosition = Vector3.zero;
						localPosition.x = -750f;
						// The four stands mirror one template. k=0 sits at x -750, y
						// -(maxHeight(true)+25), yaw 22.5. k=1 moves to x 750, yaw -22.5. k=2 uses
						// maxHeight(false), x 750, y positive, yaw 202.5. k=3 sits at x -750, y
						// positive, yaw 157.5.
						localPosition.y = -(this.Stadium.GetMaxHeight(k < 2) + 25f);
						euler.y = 22.5f;

						if ((k & 1) != 0)
						{
							localPosition.x *= -1f;
							euler.y *= -1f;
						}

						if (k >= 2)
						{
							localPosition.x *= -1f;
							localPosition.y *= -1f;
							euler.y += 180f;
						}

						// Positions here, for camera men and for line judges are composed in one
						// shared x/y layout and converted through CObject3D.SwapAxesScaled before
						// they are assigned.
						objTransform.localPosition = CObject3D.SwapAxesScaled(localPosition);
						objTransform.localRotation = Quaternion.Euler(euler);
					}

					// CameraMan
					for (int k = 0; k < 2; k++)
					{
						if (this.CameraMen[k] == null)
						{
							this.CameraMen[k] = new CObject3D("CameraMan", CObject3D.MaterialMode.dcd, false);
						}
						this.SetHudElement(this.CameraMen[k], CCourt.HudElement.je, "CameraManSkin", null);
						Transform objTransform = this.CameraMen[k].Transform;
						Vector3 euler = Vector3.zero;
						Vector3 localPosition = Vector3.zero;
						// Camera man 0 sits at (-1140, -1300, -30) with yaw -20+90 = 70. Camera
						// man 1 mirrors y to +1300 and gets yaw 20+90 = 110.
						euler.y = -20f;
						localPosition.x = -1140f;
						localPosition.y = -1300f;
						localPosition.z = -30f;

						if (k != 0)
						{
							euler.y *= -1f;
							localPosition.y *= -1f;
						}

						euler.y += 90f;
						objTransform.localPosition = CObject3D.SwapAxesScaled(localPosition);
						objTransform.localRotation = Quaternion.Euler(euler);
						// Indoor stadiums pass the index of the "InDark" layer, and all others
						// pass 0.
						Telemetry.dkt(objTransform, (this.Stadium.IsIndoor() ? LayerMask.NameToLayer("InDark") : 0));
					}
				}
				else
				{
					// Prop groups may be null and are skipped.
					for (int group = 0; group < this.Stadium.Definition.PropComponents.Length; group++)
					{
						CStadiumProp[] props = this.Stadium.Definition.PropComponents[group];
						if (props != null)
						{
							for (int p = 0; p < props.Length; p++)
							{
								props[p].ApplyDoublesOffset();
							}
						}
					}
				}

				// ChairUmpire
				if (this.ChairUmpire == null)
				{
					// The umpire shell is created empty once and reloaded from Commentator on
					// every rebuild.
					this.ChairUmpire = new CObject3D();
				}
				// The previous root is kept so that a change of loaded model can be detected once
				// Load returns.
				GameObject previousRoot = this.ChairUmpire.RootObject;
				Vector3 umpirePosition = Vector3.zero;
				// A non-zero ActiveSlot shifts the umpire to x = 0.685. Otherwise the umpire stays
				// at the origin.
				umpirePosition.x = ((this.ActiveSlot != 0) ? 0.685f : 0f);
				this.ChairUmpire.Load(this.Commentator, CObject3D.MaterialMode.dcd, false);
				this.ChairUmpire.Transform.localPosition = umpirePosition;
				this.ChairUmpire.Transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
				// A new umpire model clears the cached original texture of overlay 2, so it is
				// taken again from the new model.
				if (this.ChairUmpire.RootObject != previousRoot)
				{
					this.Overlays[2].OriginalTexture = null;
				}
				this.SetHudElement(this.ChairUmpire, CCourt.HudElement.jf, "ChairUmpireSkin", null);
				// The head comes from CChairUmpireDesc.m_Head and its world rotation is cached.
				// The neck is read only when a head was found.
				CChairUmpireDesc component = ((Component)this.ChairUmpire.Transform).GetComponent<CChairUmpireDesc>();
				if (component != null)
				{
					this.CameraTransform = component.m_Head;
					if (this.CameraTransform != null)
					{
						this.CameraRotation = this.CameraTransform.rotation;
						this.CourtTransform = component.m_Neck;
						if (this.CourtTransform != null)
						{
							this.CourtRotation = this.CourtTransform.rotation;
						}
					}
				}
				// With no descriptor, CameraTransform keeps whatever value it already had. The
				// path lookup runs only while that value is null, and a warning is logged if it
				// still finds nothing.
				if (this.CameraTransform == null)
				{
					this.CameraTransform = this.ChairUmpire.Transform.Find("Ump_Body/Ump_Head");
					if (this.CameraTransform == null)
					{
						Debug.LogWarningFormat("Warning: can't find Chair Umpire Head in '{0}'\n", new object[]
						{
							this.ChairUmpire.RootObject.name
						});
					}
				}

				// On an earlier rebuild each spare was moved by its source judge's position (see
				// the += below). Subtracting that position now, before the judges are moved,
				// brings the spare back to its own offset, so repeated rebuilds do not add up.
				// This step must stay ahead of the line-judge loop.
				if (this.LineJudgeSpares[0] != null)
				{
					for (int k = 0; k < 4; k++)
					{
						// Maps k = 0..3 to judges 3, 4, 8 and 9, which are roles 3 and 4 on each
						// side.
						int judgeIndex = k % 2 + k / 2 * 5 + 3;
						Transform objTransform = this.LineJudgeSpares[k].Transform;
						Transform sourceTransform = this.LineJudges[judgeIndex].Transform;
						objTransform.localPosition -= sourceTransform.localPosition;
					}
				}

				// LineJudge
				for (int k = 0; k < 10; k++)
				{
					// Judges 0-4 are on one side and 5-9 on the other, with role = k % 5. An
					// animator is made only when its judge is first created, so PlayerAnimators[k]
					// always follows LineJudges[k].
					if (this.LineJudges[k] == null)
					{
						this.LineJudges[k] = new CObject3D("LineJudge", CObject3D.MaterialMode.dcd, false);
						this.PlayerAnimators[k] = new CAnimator(this.LineJudges[k].RootObject);
					}
					this.SetHudElement(this.LineJudges[k], CCourt.HudElement.jg, "LineJudgeSkin", null);
					Transform objTransform = this.LineJudges[k].Transform;
					bool active = this.PlayerActive[Telemetry.dkk(k >= 5)];
					ActorRole role = (ActorRole)(k % 5);
					Vector3 euler = Vector3.zero;
					Vector3 localPosition = Vector3.zero;
					// Roles 0, 1 and 2 stand at x = -d, 0 and +d, where d is LineMarkerRight when
					// that side is active and BaseReachDistance otherwise. Their y is the
					// stadium's max height for that side.
					if ((int)role < 3)
					{
						localPosition.x = ((!active) ? CCourt.BaseReachDistance : CCourt.LineMarkerRight).ToFloat() * ((float)((int)role - 1));
						localPosition.y = this.Stadium.GetMaxHeight(k >= 5);
					}
					else
					{
						// Roles 3 and 4 share the stadium min height as x. Their y is 1189 for
						// ActorRole.bcg and 640 for the other role, and they face ±90 degrees by
						// the sign of x.
						localPosition.x = this.Stadium.GetMinHeight();
						localPosition.y = ((role != ActorRole.bcg) ? 640f : 1189f);
						euler.y = ((localPosition.x >= 0f) ? 90f : -90f);
					}
					// The far side flips y. For roles 0-2 it also sets yaw 180, which the +180
					// below turns into 360, while near-side roles 0-2 end at 180.
					if (k >= 5)
					{
						localPosition.y *= -1f;
						if ((int)role < 3)
						{
							euler.y = 180f;
						}
					}
					euler.y += 180f;
					objTransform.localPosition = CObject3D.SwapAxesScaled(localPosition);
					objTransform.localEulerAngles = euler;
				}

				for (int k = 0; k < 4; k++)
				{
					// A spare is rebuilt when it is missing or its root name no longer matches
					// LineJudgeName. The old one is released first.
					if (this.LineJudgeSpares[k] == null || this.LineJudgeSpares[k].RootObject.name != this.LineJudgeName)
					{
						if (this.LineJudgeSpares[k] != null)
						{
							this.LineJudgeSpares[k].Release();
						}
						this.LineJudgeSpares[k] = new CObject3D(this.LineJudgeName, CObject3D.MaterialMode.dcd, false);
					}
					this.SetHudElement(this.LineJudgeSpares[k], CCourt.HudElement.jg, "LineJudgeSkin", null);
					int judgeIndex = k % 2 + k / 2 * 5 + 3;
					Transform objTransform = this.LineJudgeSpares[k].Transform;
					Transform sourceTransform = this.LineJudges[judgeIndex].Transform;
					// The spare's own offset becomes relative to its source judge, and the judge's
					// rotation is copied.
					objTransform.localPosition += sourceTransform.localPosition;
					objTransform.localRotation = sourceTransform.localRotation;
				}

				// Crowd
				if (this.Stadium.ga == global::GameMode.bfv && this.CrowdModels[0][0][0][0] == null)
				{
					// Create Prefabs
					Transform crowdRoot = new GameObject("CrowdPrefabRoot").transform;
					// The root outlives scene loads and is inactive, so every crowd instance
					// parented under it stays hidden. The whole block runs only once, in bfv mode,
					// while the first crowd slot is still empty.
					UnityEngine.Object.DontDestroyOnLoad(crowdRoot.gameObject);
					crowdRoot.gameObject.SetActive(false);
					//
					for (int wa = 0; wa < 1 + Telemetry.Index(false); wa++)
					{
						for (int k = 0; k < 2; k++)
						{
							for (int sex = 0; sex < 2; sex++)
							{
								// Set wa 0 loads from "Crowd/", and every other set loads from
								// "Crowd.Low/". For example, wa=1, k=1, sex=1 gives
								// "Crowd.Low/CrowdFemaleStatic".
								string prefabPath = (wa != 0 ? "Crowd.Low/" : "Crowd/") + ((sex != 0) ? "CrowdFemale" : "CrowdMale");
								if (k == 1)
								{
									prefabPath += "Static";
								}
								GameObject prefab = CGameSys.cmc(prefabPath, CGameSys.SpawnFlags.g1, true);
								// Each prefab is instantiated 8 times. The instance names run
								// "CrowdM_1".."CrowdStaticF_8", and each takes the matching
								// "male_n" or "female_n" material.
								for (int numBla = 0; numBla < 8; numBla++)
								{
									string objectName = "Crowd";
									if (k == 1)
									{
										objectName += "Static";
									}
									objectName = objectName + ((sex != 0) ? "F_" : "M_") + (numBla + 1);
									this.CrowdModels[wa][k][sex][numBla] = new CObject3D();
									CObject3D crowdObject = this.CrowdModels[wa][k][sex][numBla];
									crowdObject.RootObject = UnityEngine.Object.Instantiate<GameObject>(prefab);
									UnityEngine.Object.DontDestroyOnLoad(crowdObject.RootObject);
									crowdObject.RootObject.name = objectName;
									crowdObject.Transform = crowdObject.RootObject.transform;
									crowdObject.Transform.SetParent(crowdRoot, false);
									string materialName = ((sex != 0) ? "female_" : "male_") + (numBla + 1);
									// The material is set on the first child renderer found, if
									// there is one.
									crowdObject.Material = (Resources.Load("Models/Crowd/Materials/" + materialName, typeof(Material)) as Material);
									Renderer crowdRenderer = crowdObject.RootObject.GetComponentInChildren<Renderer>();
									if (crowdRenderer != null)
									{
										crowdRenderer.sharedMaterial = crowdObject.Material;
									}
									crowdObject.SetActive(false);
								}
							}
						}
					}

					// Create the Animators
					int animIndex = 0;
					// Eight animators are created, with indices 0-3 male and 4-7 female. Each is
					// wrapped in a CCrowdAnimator held at the same index in CrowdAnimators2.
					this.Stadium.tempObject = new GameObject("CrowdAnimatorRoot");
					UnityEngine.Object.DontDestroyOnLoad(this.Stadium.tempObject);
					for (int k = 0; k < 2; k++)
					{
						GameObject animPrefab = CGameSys.cmc("Crowd/" + ((k == 0) ? "CrowdMaleAnim" : "CrowdFemaleAnim"), CGameSys.SpawnFlags.g1, true);
						for (int l = 0; l < 4; l++)
						{
							string animName = ((k == 0) ? "CrowdAnimM_" : "CrowdAnimF_") + (l + 1);
							this.CrowdAnimators[animIndex] = new CObject3D();
							this.CrowdAnimators[animIndex].RootObject = UnityEngine.Object.Instantiate<GameObject>(animPrefab);
							CObject3D animObject = this.CrowdAnimators[animIndex];
							UnityEngine.Object.DontDestroyOnLoad(animObject.RootObject);
							animObject.RootObject.name = animName;
							animObject.Transform = animObject.RootObject.transform;
							this.CrowdAnimators2[animIndex] = new CCrowdAnimator(animObject.RootObject);
							animObject.Transform.SetParent(this.Stadium.tempObject.transform, false);
							animIndex++;
						}
					}
				}
			}
			else
			{
				// Reached only when CourtKey is empty.
				this.Stadium.ResolveStadiumName(Telemetry.SaveStore.GetInt(this.CourtKey, "Stadium", -1, true));
			}

			// Stadium animator
			this.ApplyAnimations();

			// Five actor slots are handled. The base Anim is None in bfv mode and yu otherwise. On
			// the first call (CallIndex 0), slots 1 and 4 start in bbo and the rest in yu.
			for (int k = 0; k < 5; k++)
			{
				ActorSlot slot = (ActorSlot)k;
				AnimationTrack track = this.Animators[(int)slot];
				track.Anim = ((this.Stadium.ga == global::GameMode.bfv) ? AnimState.None : AnimState.yu);
				if (this.CallIndex == 0 && (k == 1 || k == 4))
				{
					this.SetAnimation(slot, AnimState.bbo, true);
				}
				else
				{
					this.SetAnimation(slot, AnimState.yu, true);
				}
			}

			// Net
			string netName = Telemetry.SaveStore.GetString(this.Stadium.stadiumName, "Net", Telemetry.SaveStore.GetString("Game", "DefaultNet", "Net"));
			// The net is reloaded only when its name changes. The old net is released and overlay
			// 4 restored before the new one is made.
			if (this.NetObject == null || netName != this.NetObject.RootObject.name)
			{
				if (this.NetObject != null)
				{
					this.NetObject.Release();
					this.Overlays[4].Restore();
				}
				this.NetObject = new CObject3D(netName, CObject3D.MaterialMode.dcd, false);
			}
			this.SetHudElement(this.NetObject, CCourt.HudElement.jh, "NetSkin", "Nets");
			// When the stadium sets no NetWidthScale, the default is 1 for ActiveSlot 0 and
			// (IdleAnimationSet+10)/(DoublesWidth+10) otherwise. Only the x scale changes.
			float netWidthScale = Telemetry.SaveStore.GetFloat(this.Stadium.stadiumName, "NetWidthScale", (this.ActiveSlot != 0) ? ((CCourt.IdleAnimationSet.ToFloat() + 10f) / (CCourt.DoublesWidth.ToFloat() + 10f)) : 1f);
			this.NetObject.Transform.localScale = new Vector3(netWidthScale, 1f, 1f);

			if (this.Stadium.HasDefinition())
			{
				// With a definition there are 16 markers: net, umpire, ten judges and four spares.
				// Radius is +1 for judges 0-2, -1 for judges 5-7 and 0 elsewhere, which follows
				// the side each judge stands on.
				this.LineMarkers = new CCourt.BallMarker2[]
				{
					new CCourt.BallMarker2
					{
						Target = this.NetObject,
						Radius = 0f,
						Ticks = 0,
						Hits = 1
					},
					new CCourt.BallMarker2
					{
						Target = this.ChairUmpire,
						Radius = 0f,
						Ticks = 1,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudges[0],
						Radius = 1f,
						Ticks = 1,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudges[1],
						Radius = 1f,
						Ticks = 1,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudges[2],
						Radius = 1f,
						Ticks = 1,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudges[3],
						Radius = 0f,
						Ticks = 3,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudges[4],
						Radius = 0f,
						Ticks = 3,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudges[5],
						Radius = -1f,
						Ticks = 1,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudges[6],
						Radius = -1f,
						Ticks = 1,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudges[7],
						Radius = -1f,
						Ticks = 1,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudges[8],
						Radius = 0f,
						Ticks = 3,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudges[9],
						Radius = 0f,
						Ticks = 3,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudgeSpares[0],
						Radius = 0f,
						Ticks = 3,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudgeSpares[1],
						Radius = 0f,
						Ticks = 3,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudgeSpares[2],
						Radius = 0f,
						Ticks = 3,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudgeSpares[3],
						Radius = 0f,
						Ticks = 3,
						Hits = 2
					}
				};
			}
			else
			{
				// Without a definition there are 24 markers. Ball boys, camera men and the four
				// stands are added ahead of the judges. Camera men and stands set IsActive, and
				// stands also set IsVisible.
				this.LineMarkers = new CCourt.BallMarker2[]
				{
					new CCourt.BallMarker2
					{
						Target = this.NetObject,
						Radius = 0f,
						Ticks = 0,
						Hits = 1
					},
					new CCourt.BallMarker2
					{
						Target = this.ChairUmpire,
						Radius = 0f,
						Ticks = 1,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.BallBoys[0],
						Radius = 0f,
						Ticks = 1,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.BallBoys[1],
						Radius = 0f,
						Ticks = 1,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.CameraMen[0],
						Radius = 1f,
						Ticks = 3,
						Hits = 10,
						IsActive = true
					},
					new CCourt.BallMarker2
					{
						Target = this.CameraMen[1],
						Radius = -1f,
						Ticks = 3,
						Hits = 10,
						IsActive = true
					},
					new CCourt.BallMarker2
					{
						Target = this.BallBoyStands[0],
						Radius = 1f,
						Ticks = 3,
						Hits = 2,
						IsActive = true,
						IsVisible = true
					},
					new CCourt.BallMarker2
					{
						Target = this.BallBoyStands[1],
						Radius = 1f,
						Ticks = 3,
						Hits = 2,
						IsActive = true,
						IsVisible = true
					},
					new CCourt.BallMarker2
					{
						Target = this.BallBoyStands[2],
						Radius = -1f,
						Ticks = 3,
						Hits = 2,
						IsActive = true,
						IsVisible = true
					},
					new CCourt.BallMarker2
					{
						Target = this.BallBoyStands[3],
						Radius = -1f,
						Ticks = 3,
						Hits = 2,
						IsActive = true,
						IsVisible = true
					},
					// LineJudge
					new CCourt.BallMarker2
					{
						Target = this.LineJudges[0],
						Radius = 1f,
						Ticks = 1,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudges[1],
						Radius = 1f,
						Ticks = 1,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudges[2],
						Radius = 1f,
						Ticks = 1,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudges[3],
						Radius = 0f,
						Ticks = 3,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudges[4],
						Radius = 0f,
						Ticks = 3,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudges[5],
						Radius = -1f,
						Ticks = 1,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudges[6],
						Radius = -1f,
						Ticks = 1,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudges[7],
						Radius = -1f,
						Ticks = 1,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudges[8],
						Radius = 0f,
						Ticks = 3,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudges[9],
						Radius = 0f,
						Ticks = 3,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudgeSpares[0],
						Radius = 0f,
						Ticks = 3,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudgeSpares[1],
						Radius = 0f,
						Ticks = 3,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudgeSpares[2],
						Radius = 0f,
						Ticks = 3,
						Hits = 2
					},
					new CCourt.BallMarker2
					{
						Target = this.LineJudgeSpares[3],
						Radius = 0f,
						Ticks = 3,
						Hits = 2
					},
				};
			}

			// The definition's m_ColorScale is used only in bfv mode with a definition. Every
			// other case uses 1.
			float colorScale = (this.Stadium.ga == global::GameMode.bfv && this.Stadium.Definition != null) ? this.Stadium.Definition.m_ColorScale : 1f;

			// Things to darken by ColorScale
			SetColorScale(this.BallLine, colorScale);
			SetColorScale(this.BallShadow, colorScale);
			SetColorScale(this.BallMarker, colorScale);
			SetColorScale(this.Aim.Marker, colorScale);
			SetColorScale(this.Aim.Center, colorScale);
			SetColorScale(this.Aim.Arrow, colorScale);
			SetColorScale(this.Players[0].fxd, colorScale);
			// Only players whose Soul is not None get their two extra effects scaled.
			for (int k = 0; k < 4; k++)
			{
				PlayerController player = this.Players[k];
				if (player.Car.Soul != SoulKind.None)
				{
					SetColorScale(player.fxg, colorScale);
					SetColorScale(player.fxh, colorScale);
				}
			}
		}

		////////
		// CCourt.GetLerpScale
		//
		internal static float GetLerpScale(int level)
		{
			// Maps level 0..3 linearly onto 0.8..1.2, so level 1 gives about 0.933. Mathf.Lerp
			// clamps t, so levels above 3 give 1.2 and negative levels give 0.8.
			return Mathf.Lerp(0.8f, 1.2f, (float)level / 3f);
		}

		////////
		// CCourt.ApplyAnimations
		//
		internal void ApplyAnimations()
		{
			// Every clip speed is reset before the clips are relinked.
			for (int k = 0; k < this.AnimClips.Length; k++)
			{
				this.AnimClips[k].Speed = FixedConst.hld;
			}

			// Link Stadium anim name and anim enum
			for (int i = 0; i < 2; i++)
			{
				// Pass 0 reads the first line judge's animator and pass 1 the first crowd
				// animator. A pass is skipped when its animator is null, as happens when no crowd
				// has been created.
				bool usePlayers = i == 0;
				CAnimator cAnimator = usePlayers ? this.PlayerAnimators[0] : this.CrowdAnimators2[0];
				if (cAnimator != null)
				{
					Animator controller = cAnimator.Controller;
					AnimationClip[] animationClips = controller.runtimeAnimatorController.animationClips;
					for (int j = 0; j < animationClips.Length; j++)
					{
						// Player clips are searched in AnimState 69..79 and crowd clips in 80..81.
						// Since index = k - 69, AnimClips needs at least 13 entries.
						int start = usePlayers ? 69 : 80;
						int end = usePlayers ? (start + 10 + 1) : 82;
						int k;
						for (k = start; k < end; k++)
						{
							AnimationClip animationClip = animationClips[j];
							if (PlayerController.gbs[k] != null)
							{
								if (PlayerController.gbs[k].EndsWith(animationClip.name))
								{
									// A clip matches when the state's name in gbs ends with the
									// clip name. The first match wins.
									int index = k - 69;
									this.AnimClips[index].gf = (AnimState)k;
									this.AnimClips[index].LoadFrames(animationClip, AnimState.None);
									break;
								}
							}
						}
						// Fails when a clip in the controller matched no state in its range,
						// because the loop then ran to end.
						Assert.IsTrue(k < end, animationClips[j].name);
					}
				}
			}
		}

		////////
		// CCourt.BuildLines
		//
		internal void BuildLines(Mesh mesh, bool singles)
		{
			// Doubles needs 5*2+4+2 = 16 quads and singles 3*2+6 = 12. That covers 7 side strips
			// (5 in singles), with 5 of them split in two at the net, plus 4 cross strips. Adding
			// a line means changing this count.
			int segmentCount = (5 - (singles ? 2 : 0)) * 2 + 4 + 2;
			Vector3[] vertices = new Vector3[segmentCount * 4];
			Vector3[] normals = new Vector3[segmentCount * 4];
			Vector2[] uvs = new Vector2[segmentCount * 4];
			int[] indices = new int[segmentCount * 2 * 3];
			float[] xs = new float[2];
			float[] zs = new float[2];
			// Coordinates are built in hundredths and multiplied by 0.01 at the end, so 1189
			// becomes 11.89.
			float lineInset = 0.875f;
			// Line codes pick from this table with |code|-1. For example, code 4 gives
			// LineMarkerRight, or BaseReachDistance in singles, and code 5 gives 1167 minus the
			// thickness extra.
			float[] lengths = new float[]
			{
				1189f,
				640f,
				CCourt.BaseReachDistance.ToFloat(),
				CCourt.LineMarkerRight.ToFloat(),
				1167f,
				-1f
			};
			if (singles)
			{
				lengths[3] = CCourt.BaseReachDistance.ToFloat();
			}

			// Each cross entry holds: x start code, x end code (the sign gives the side), z code,
			// and an inset flag.
			int[][] crossLines = new int[][]
			{
				new int[]
				{
					-4,
					4,
					1,
					1
				},
				new int[]
				{
					-3,
					3,
					2,
					0
				}
			};
			// Each side entry holds: x code (0 means a centered strip 7 wide), z start code, z end
			// code, and an inset flag. Negative z codes place that end on the far half.
			int[][] sideLines = new int[][]
			{
				new int[]
				{
					4,
					-1,
					1,
					1
				},
				new int[]
				{
					3,
					-1,
					1,
					0
				},
				new int[]
				{
					0,
					-2,
					2,
					0
				},
				new int[]
				{
					0,
					1,
					5,
					0
				},
				new int[]
				{
					0,
					-1,
					-5,
					0
				}
			};
			// Two triangles per quad over corners ordered (x0,z0), (x1,z0), (x0,z1), (x1,z1).
			int[] quadIndices = new int[]
			{
				0,
				2,
				1,
				1,
				2,
				3
			};
			// Only entries 0 and 1 are indexed, by i%2 and i/2.
			float[] uvCoords = new float[]
			{
				0.0625f,
				0.9375f,
				0f
			};
			int vertexCount = 0;
			int triangleCount = 0;
			// The strip width is 7.875. The depth of the strips is 2.5 times that, 19.6875, plus
			// the screen-dependent extra below.
			float lineWidth = 7f + lineInset;
			float outerOffset = 0f;
			float depthWidth = lineWidth * 2.5f;
			// The extra grows on short screens. With a height of 400 (or 800 in CameraMode.id),
			// extra = 7.875*(200/200) = 7.875, so lengths[4] becomes 1159.125. Heights of 600 or
			// more give 0, and the factor is capped at 1.5.
			float extra = (float)Screen.height;
			if (this.md == CCourt.CameraMode.id)
			{
				extra *= 0.5f;
			}
			extra = lineWidth * Mathf.Clamp((600f - extra) / 200f, 0f, 1.5f);
			lengths[4] -= extra;
			// Multisampling takes half a width off the extra. This runs after lengths[4] was
			// trimmed, so only depthWidth sees the reduction.
			if (Telemetry.SaveStore.GetInt("Display", "MultiSample", 0, true) > 1)
			{
				extra -= lineWidth * 0.5f;
			}
			depthWidth += extra;
			// Side 0 draws all five side entries with positive x, and side 1 mirrors only the
			// first two to negative x.
			for (int k = 0; k < 2; k++)
			{
				bool firstSide = k == 0;
				int sideCount = firstSide ? 5 : 2;
				float sign = firstSide ? 1f : -1f;
				for (int j = 0; j < sideCount; j++)
				{
					// Both ends are read before the singles check, which then drops entry 0, the
					// outer line.
					xs[0] = ((sideLines[j][0] != 0) ? lengths[Mathf.Abs(sideLines[j][0]) - 1] : 0f) * sign;
					xs[1] = 0f;
					zs[0] = lengths[Mathf.Abs(sideLines[j][1]) - 1];
					zs[1] = lengths[Mathf.Abs(sideLines[j][2]) - 1];
					if (j == 0 && singles)
					{
						continue;
					}
					for (int i = 0; i < 2; i++)
					{
						if (sideLines[j][i + 1] < 0)
						{
							zs[i] = -zs[i];
						}
					}
					if (sideLines[j][0] == 0)
					{
						xs[0] = -3.5f - outerOffset;
						xs[1] = -xs[0];
					}
					else
					{
						xs[1] = xs[0];
						if (xs[0] < 0f)
						{
							xs[0] -= outerOffset;
							xs[1] += lineWidth;
						}
						else
						{
							xs[0] -= lineWidth;
							xs[1] += outerOffset;
						}
					}
					// Without the inset flag, both ends move toward the net by depthWidth-7, which
					// is 12.6875 with no extra.
					if (sideLines[j][3] == 0)
					{
						for (int i = 0; i < 2; i++)
						{
							if (zs[i] < 0f)
							{
								zs[i] += depthWidth - 7f;
							}
							else
							{
								zs[i] -= depthWidth - 7f;
							}
						}
						if (sideLines[j][2] == 5)
						{
							Telemetry.dkh<float>(ref xs[0], ref xs[1]);
						}
					}
					// A strip whose ends lie on opposite sides of z = 0 is split into two quads at
					// the net. skipRow marks the row lying on z = 0 so that row is not shifted.
					bool crossesNet = zs[0] * zs[1] < 0f;
					int pieceCount = (!crossesNet) ? 1 : 2;
					int skipRow = -1;
					float savedZ = zs[1];
					if (crossesNet)
					{
						zs[1] = 0f;
						skipRow = 1;
					}
					for (int l = 0; l < pieceCount; l++)
					{
						for (int i = 0; i < 4; i++)
						{
							int row = i / 2;
							vertices[i + vertexCount].x = xs[i % 2];
							vertices[i + vertexCount].z = zs[row];
							vertices[i + vertexCount].y = 0f;
							normals[i + vertexCount] = Vector3.up;
							uvs[i + vertexCount].x = uvCoords[i % 2];
							uvs[i + vertexCount].y = uvCoords[i / 2];
							// For inset strips, a corner where the column bit XOR x>0 holds is
							// pulled toward the net by depthWidth. Any other corner is pushed
							// outward by outerOffset.
							if (sideLines[j][3] != 0 && row != skipRow)
							{
								if ((((i & 1) != 0) ^ vertices[i + vertexCount].x > 0f))
								{
									if (vertices[i + vertexCount].z < 0f)
									{
										vertices[i + vertexCount].z += depthWidth;
									}
									else
									{
										vertices[i + vertexCount].z -= depthWidth;
									}
								}
								else if (vertices[i + vertexCount].z < 0f)
								{
									vertices[i + vertexCount].z -= outerOffset;
								}
								else
								{
									vertices[i + vertexCount].z += outerOffset;
								}
							}
							vertices[i + vertexCount] *= 0.01f;
						}
						for (int i = 0; i < 6; i++)
						{
							indices[triangleCount * 3 + i] = quadIndices[i] + vertexCount;
						}
						vertexCount += 4;
						triangleCount += 2;
						// Sets up the second half, from the net to the saved far end. Its net row
						// is now row 0.
						if (crossesNet)
						{
							zs[0] = 0f;
							zs[1] = savedZ;
							skipRow = 0;
						}
					}
				}
				// Cross strip 0 spans ±lengths[3] at z = ±1189, and strip 1 spans
				// ±BaseReachDistance at z = ±640. The strip's thickness extends from that z toward
				// the net.
				for (int j = 0; j < 2; j++)
				{
					xs[0] = lengths[Mathf.Abs(crossLines[j][0]) - 1];
					xs[1] = lengths[Mathf.Abs(crossLines[j][1]) - 1];
					zs[0] = lengths[Mathf.Abs(crossLines[j][2]) - 1] * sign;
					zs[1] = 0f;
					for (int i = 0; i < 2; i++)
					{
						if (crossLines[j][i] < 0)
						{
							xs[i] = -xs[i];
						}
					}
					zs[1] = zs[0];
					if (zs[0] < 0f)
					{
						zs[0] -= outerOffset;
						zs[1] += depthWidth;
					}
					else
					{
						zs[0] -= depthWidth;
						zs[1] += outerOffset;
					}
					// Without the inset flag, both x ends are pulled in by 5.25.
					if (crossLines[j][3] == 0)
					{
						for (int i = 0; i < 2; i++)
						{
							if (xs[i] < 0f)
							{
								xs[i] += 5.25f;
							}
							else
							{
								xs[i] -= 5.25f;
							}
						}
					}
					for (int i = 0; i < 4; i++)
					{
						int row = i / 2;
						vertices[i + vertexCount].x = xs[i % 2];
						vertices[i + vertexCount].z = zs[row];
						vertices[i + vertexCount].y = 0f;
						normals[i + vertexCount] = Vector3.up;
						// The UV axes are swapped compared with the side strips, so the texture
						// runs along x.
						uvs[i + vertexCount].x = uvCoords[i / 2];
						uvs[i + vertexCount].y = uvCoords[i % 2];
						// In doubles, inset cross-strip corners are narrowed by lineWidth at the
						// ends chosen by the row/z-sign XOR.
						if (crossLines[j][3] != 0 && !singles)
						{
							if (i >= 2 ^ vertices[i + vertexCount].z > 0f)
							{
								if (vertices[i + vertexCount].x < 0f)
								{
									vertices[i + vertexCount].x += lineWidth;
								}
								else
								{
									vertices[i + vertexCount].x -= lineWidth;
								}
							}
							else if (vertices[i + vertexCount].x < 0f)
							{
								vertices[i + vertexCount].x -= outerOffset;
							}
							else
							{
								vertices[i + vertexCount].x += outerOffset;
							}
						}
						vertices[i + vertexCount] *= 0.01f;
					}
					for (int i = 0; i < 6; i++)
					{
						indices[triangleCount * 3 + i] = quadIndices[i] + vertexCount;
					}
					vertexCount += 4;
					triangleCount += 2;
				}
			}
			// Both counts must exactly fill the arrays sized from segmentCount.
			Assert.IsTrue(vertexCount == vertices.Length, string.Empty);
			Assert.IsTrue(triangleCount * 3 == indices.Length, string.Empty);
			mesh.vertices = vertices;
			mesh.normals = normals;
			mesh.uv = uvs;
			mesh.SetIndices(indices, MeshTopology.Triangles, 0);
		}

		////////
		// CCourt.StopPlayers
		//
		internal void StopPlayers()
		{
			// Applies only to players whose Soul is not None. Hit points are recomputed after both
			// calls with false.
			for (int k = 0; k < 4; k++)
			{
				PlayerController player = this.Players[k];
				if (player.Car.Soul != SoulKind.None)
				{
					player.bxo(false);
					player.bxk(false);
					player.ComputeHitPoints();
				}
			}
		}

		////////
		// CCourt.ProcessHudEvent
		//
		internal HudEvent ProcessHudEvent(HudEvent hudEvent, float value = 0f, int ballIndex = 0, bool suppress = true)
		{
			// Publishing is rate-limited. suppress stays true only while less than 3000 units of
			// CGameTe.dao have passed since BallX. For example, BallX 10000 stays silent at 12500
			// but publishes at 13500.
			suppress &= (this.BallX + 3000f) > CGameTe.dao.ToFloat();
			if (hudEvent == HudEvent.bdk)
			{
				ballIndex = 1;
				// The first bdk event of a rally adds one to stat 30 for the current set and the
				// side of CurrentPlayer & 1.
				if (!this.HasRecordedHit)
				{
					this.HasRecordedHit = true;
					this.BallStates[this.CurrentSet2][this.CurrentPlayer & 1].Values[30]++;
				}
				// The previous event rd remaps bdk: bdo becomes bdm and bdn becomes bdl.
				if (this.rd == HudEvent.bdo)
				{
					hudEvent = HudEvent.bdm;
				}
				else if (this.rd == HudEvent.bdn)
				{
					hudEvent = HudEvent.bdl;
				}
			}
			else if (hudEvent == HudEvent.bdv)
			{
				if (this.rd == HudEvent.bdj)
				{
					hudEvent = HudEvent.bdm;
				}
				else if (this.rd == HudEvent.bgr)
				{
					hudEvent = HudEvent.bdl;
				}
				else
				{
					// An unmatched bdv returns at once and is never published, even when not
					// suppressed.
					return hudEvent;
				}
			}
			else if (hudEvent == HudEvent.bdp || hudEvent == HudEvent.bds)
			{
				// Stores the number and the localized scene name for ballIndex. value is zeroed
				// either way, so HudNbBall is published as 0.
				if (!suppress)
				{
					Telemetry.SaveStore.SetDouble("Intern", "HudInfoNum", (double)value);
					Telemetry.SaveStore.SetString("Intern", "HudInfoOther", Localizer.ddo(CCourt.SceneNames[ballIndex], true, false));
				}
				value = 0f;
			}
			else if (hudEvent == HudEvent.bdq || hudEvent == HudEvent.bdr || hudEvent == HudEvent.bdt || hudEvent == HudEvent.bdw || hudEvent == HudEvent.bdx)
			{
				if (!suppress)
				{
					Telemetry.SaveStore.SetDouble("Intern", "HudInfoOther", (double)value);
				}
				value = 0f;
			}
			else if (hudEvent == HudEvent.bdu)
			{
				// cjv selects the second unit key and the 0.621 conversion. The speed is rounded
				// half up, so 200 becomes floor(124.2+0.5) = 124.
				bool useMiles = CGameTe.eu.cjv();
				if (!suppress)
				{
					Telemetry.SaveStore.SetString("Intern", "HudInfoNum", Localizer.ddo((!useMiles) ? "MphKmh01" : "MphKmh02", true, false));
					if (useMiles)
					{
						value *= 0.621f;
					}
					value = Mathf.Floor(value + 0.5f);
					Telemetry.SaveStore.SetDouble("Intern", "HudInfoOther", (double)value);
				}
				value = 0f;
			}
			if (suppress)
			{
				return hudEvent;
			}
			// Publishing restarts the 3000-unit window.
			this.BallX = CGameTe.dao.ToFloat();
			Telemetry.SaveStore.SetDouble("Intern", "HudInfo", (double)hudEvent);
			Telemetry.SaveStore.SetDouble("Intern", "HudNbBall", (double)value);
			Telemetry.SaveStore.SetDouble("Intern", "HudBallRed", (double)ballIndex);
			return hudEvent;
		}

		////////
		// CCourt.UpdateHudInfo
		//
		internal void UpdateHudInfo()
		{
			// Each player is mapped to a HUD slot. Bit 0 flips when Orientation * Players[0].PosY
			// > 0. Bit 1 flips when the slot's side is active and its partner (slot+2) has the
			// smaller PosX*Orientation.
			for (int index = 0; index < 4; index++)
			{
				PlayerController player = this.Players[index];
				int hudIndex = index;
				if (this.Conditions.Orientation * this.Players[0].PosY > 0)
				{
					hudIndex ^= 1;
				}
				// For example, index 0 with orientation 1 and Players[0].PosY 5 gives slot 1. If
				// PlayerActive[1] is set and Players[3].PosX < Players[1].PosX, the slot becomes 3
				// and Hud_p1 is written as 4.
				if (this.PlayerActive[hudIndex & 1] && this.Players[(hudIndex & 1) + 2].PosX * this.Conditions.Orientation < this.Players[hudIndex & 1].PosX * this.Conditions.Orientation)
				{
					hudIndex ^= 2;
				}
				PlayerController display = player;
				Telemetry.SaveStore.SetDouble("Intern", "Hud_p" + (index + 1), (double)(hudIndex + 1));
				// A player with no Soul, or one not retired, gets only the fixed 2.0. Every other
				// player writes all four values.
				if (player.Car.Soul == SoulKind.None || !player.Car.IsRetired)
				{
					display.fyq.cjx(2.0);
				}
				else
				{
					display.fyq.cjx((double)MathUtil.cwp(player.fatigue, FixedConst.hlc, FixedConst.hld).ToFloat());
					// Strategy 50 gives LevelMultipliers[0,1] and strategy 100 gives 1. Lerp
					// clamps t, so strategies below 50 keep the first value.
					display.fyr.cjx((double)(Mathf.Sqrt(player.ReferenceHeight.ToFloat()) * Mathf.Lerp(TournamentData.LevelMultipliers[0, 1], 1f, 2f * (float)(player.GetStrategy(ModifierKind.EnergySaving) - 50) * 0.01f)));
					display.fys.cjx((double)player.Tuning[24].ToFloat());
					// The boost shrinks from 1.5 to 1 as effortRatio goes from 10 to 40. Ratios
					// 10, 25 and 40 give 30, 62.5 and 80.
					float effort = player.effortRatio * 2f * Mathf.Lerp(1.5f, 1f, Mathf.Clamp01((player.effortRatio - 10f) / 30f));
					display.fyt.cjx((double)effort);
				}
			}
		}

		////////
		// CCourt.UpdateScoreboard
		//
		internal void UpdateScoreboard()
		{
			// Runs only while NetBase.kio is kik.
			if (NetBase.kio != NetBase.EStatus.kik)
			{
				return;
			}
			NetBase.klb = this.Players[0].fso.DisplayName + " vs " + this.Players[1].fso.DisplayName;
			NetBase.pi = string.Empty;
			// Set scores are joined by spaces through the current set, e.g. "6/4 3/2".
			for (int k = 0; k <= this.CurrentSet2; k++)
			{
				NetBase.pi += string.Format("{0}{1:D}/{2:D}", (k != 0) ? " " : string.Empty, this.SetScores[k][0], this.SetScores[k][1]);
			}
			// Point text is appended unless aes is xs or xt. A non-zero RallyPhase shows raw
			// counts, and otherwise localized keys are used: a count of 0 looks up "Score01".
			if (this.aes != Difficulty2.xs && this.aes != Difficulty2.xt)
			{
				string left;
				string right;
				if (this.RallyPhase != 0)
				{
					left = this.FaultCounts[0].ToString();
					right = this.FaultCounts[1].ToString();
				}
				else
				{
					left = Localizer.ddo("Score" + (this.FaultCounts[0] + 1).ToString("D2"), true, false);
					right = Localizer.ddo("Score" + (this.FaultCounts[1] + 1).ToString("D2"), true, false);
				}
				// The bullet marks the side of PrevPrevPlayer & 1. An even value puts it before
				// the left text and an odd value after the right text.
				if ((this.PrevPrevPlayer & 1) == 0)
				{
					left = "•" + left;
				}
				else
				{
					right += "•";
				}
				string current = NetBase.pi;
				NetBase.pi = string.Concat(new string[]
				{
					current,
					" -- ",
					left,
					":",
					right
				});
			}
			// A single "pt" entry carries CGameTe.dao divided by 1000 and truncated.
			global::hx[] entries = new global::hx[]
			{
				new global::hx
				{
					hcq = "pt",
					gki = (int)(CGameTe.dao.ToFloat() / 1000f),
					Mode = global::hw.bki
				}
			};
			NetBase.gia(true, null, entries);
		}

		////////
		// CCourt.HasFlag
		//
		internal bool HasFlag()
		{
			// Tests bit 2 (value 4) of ActiveSlot, which other code checks only for being
			// non-zero.
			return (this.ActiveSlot & 4) != 0;
		}

		////////
		// CCourt.LoadPlayer
		//
		internal void LoadPlayer(int index, bool reload = false, int sourceIndex = -1)
		{
			PlayerController player = this.Players[index];
			player.ModelName = this.CourtKey;
			player.ModelName += "_p";
			// The log runs before sourceIndex is defaulted, so it can show -1 and a name with no
			// digit yet.
			UnityEngine.Debug.LogFormat("\tLoading Player #{0} from {1}[{2}]", new object[]
			{
				index,
				player.ModelName,
				sourceIndex
			});
			if (sourceIndex < 0) sourceIndex = index;
			// Adding 49 turns 0 into '1'. For example, CourtKey "X" with index 2 and sourceIndex
			// -1 gives "X_p3".
			player.ModelName += (char)(sourceIndex + 49);
			// In demo mode bhy, the grunt is updated and no model is loaded.
			if (CGameSys.m_DemoMode == DemoMode.bhy)
			{
				player.UpdateGrunt();
				return;
			}
			player.Load(player.ModelName, reload);
			player.RefreshLevelHash();
			// When TourNum is -1, the surname starts at the last space. A name with no space gives
			// -1, which is clamped to 0.
			if (player.fso.TourNum == -1)
			{
				int lastSpace = player.fso.Name.LastIndexOf(' ');
				player.fso.SurnameStart = (byte)Mathf.Max(0, lastSpace);
			}
			player.fso.UpdateNames(true);
		}
	}
}
