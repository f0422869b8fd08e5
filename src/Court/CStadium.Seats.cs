/*
 * Builds the crowd from the scene's CStadiumDesc. Each described seat zone becomes a SeatZone
 * attached under the parent of that zone's root, and each of its seats gets a Spectator whose sex,
 * hair and body are drawn from a System.Random seeded with randomSeed. The body model is picked
 * from CGameTe.Court.CrowdModels, copied and placed at the seat. All spectators end in one flat
 * array. A fixed seed with the same zones gives the same crowd on every run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace n
{
    internal partial class CStadium
    {
        internal void BindDefinition()
        {
            // FindObjectOfType gives null when the scene has no CStadiumDesc, and the next line
            // then uses an empty zone list, so no zones or spectators are built.
            Definition = Object.FindObjectOfType<CStadiumDesc>();
            List<Spectator> all = new List<Spectator>();
            CStadiumDesc.CSeatZone[] zones = Definition != null && Definition.m_SeatZone != null ? Definition.m_SeatZone : new CStadiumDesc.CSeatZone[0];
            // Per seat, the draws come in a fixed order: sex, then hair, then body. Adding or
            // moving a draw changes every spectator after it for the same seed.
            System.Random random = new System.Random((int)randomSeed);
            CObject3D[][][][] models = CGameTe.Court.CrowdModels;
            seatZones = new SeatZone[zones.Length];
            for (int z = 0; z < zones.Length; z++)
            {
                SeatZone zone = seatZones[z] = new SeatZone(zones[z]);
                zone.root.transform.SetParent(zones[z].m_Root.transform.parent, false);
                for (int s = 0; s < zone.seats.Length; s++)
                {
                    Spectator spectator = zone.seats[s] = new Spectator();
                    all.Add(spectator);
                    spectator.Female = random.Next(2) != 0;
                    spectator.hairType = (byte)random.Next(4);
                    spectator.bodyType = (byte)random.Next(8);
                    // The body index is 0 to 7 and the sex index is 0 or 1, so CrowdModels[0][0]
                    // needs two rows of eight entries.
                    CObject3D model = models[0][0][spectator.Female ? 1 : 0][spectator.bodyType];
                    if (model == null || model.RootObject == null)
                    {
                        // A missing model leaves the spectator in the seats and spectators arrays
                        // with no body. Its draws are already taken, so the later seats keep the
                        // values this seed gives them.
                        continue;
                    }
                    GameObject body = Object.Instantiate(model.RootObject);
                    body.SetActive(true);
                    spectator.body = body.transform;
                    spectator.body.SetParent(zone.root.transform, false);
                    // Seat s of zone.seats reads entry s of the description's m_Seat, so both need
                    // at least as many entries as zone.seats.
                    spectator.body.localPosition = zones[z].m_Seat[s].m_Pos;
                    spectator.body.localRotation = Quaternion.Euler(0f, zones[z].m_Seat[s].m_AngY, 0f);
                    spectator.head = CStadiumDesc.FindChildByPartialName(spectator.body, "Head", false);
                    spectator.bones[0] = CStadiumDesc.FindChildByPartialName(spectator.body, "L Clavicle", false);
                    spectator.bones[1] = CStadiumDesc.FindChildByPartialName(spectator.body, "R Clavicle", false);
                    spectator.renderer = body.GetComponentInChildren<SkinnedMeshRenderer>();
                    // A spectator is marked Active only when a skinned renderer and both clavicle
                    // bones were found under the copied body.
                    spectator.Active = spectator.renderer != null && spectator.bones[0] != null && spectator.bones[1] != null;
                }
            }
            // The array order is zone by zone, and seat by seat within each zone.
            spectators = all.ToArray();
        }
    }
}
