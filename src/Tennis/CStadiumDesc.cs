using System;
using TMPro;
using UnityEngine;
using UnityEngine.PostProcessing;

public partial class CStadiumDesc : MonoBehaviour
{
    /// <summary>This is the radius of the stadium</summary>
    public float    m_Radius = 100.0f;                          // 100 meters radius

    /// <summary>This mask defines which part of the stadium should use the court texture, rather than the 'out' texture</summary>
    public int      m_GroundMatOut;

    /// <summary>This mask defines which part of the stadium should use the background texture</summary>
    public int      m_GroundMatIn = 1;

    /// <summary>This is the GameObject of the whole ground</summary>
    public GameObject m_Ground;

    /// <summary>This is the GameObject of the Scoreboard</summary>
    public GameObject m_Sign;

    /// <summary>This is the scale applied to the ground material, usually from 0.1 (small) to 1.0 (big)</summary>
    public float    m_ColorScale = 1f;

    /// <summary>This is the GameObject with all the seats (the seated spectators)</summary>
    public GameObject   m_SeatRoot;

    /// <summary>This is the GameObject with all the decoration (in the air, above the seats)</summary>
    public GameObject   m_Extra;

    /// <summary>This is the material used by UI elements of the stadium</summary>
    public Material m_Material;

    /// <summary>This is the material used for the advertisement billboards of the 2 first rows</summary>
    public Material m_AdsMaterial;

    /// <summary>This is the object used to display the serve speed of one of the 2 players</summary>
    public GameObject[] m_ServeSpeed;

    /// <summary>This is the object used to display the serve speed unit (normally KPH regardless of the player)</summary>
    public GameObject[] m_SpeedUnit;

    /// <summary>This is the object used to display the time elapsed spent on the match</summary>
    public GameObject[] m_MatchTime;

    /// <summary>Defines the direction of the forward vector. Should always be (-1, 0, 0), except for stadiums with the seats on the left</summary>
    public Vector3      m_SeatForward = new Vector3(-1.0f, 0.0f, 0.0f);

    /// <summary>These are Unity Light attached to the G_StadiumLight_Shadow object, used to determine if a pixel is in shadow</summary>
    public Light[]  m_ShadowingLight;

    [Tooltip("If a chair pivot hasn't been correctly rotated in 3DS Max (and thus gives a forward vector going up or down), then use this forward instead")]
    public Vector3  m_SeatRotatedForward = new Vector3(-1.0f, 0.0f, 0.0f);

    /// <summary>This is the delta to be added to the Seat position, in order to position the class 'B' seats on the ground</summary>
    public Vector3  m_PlaneSeatDelta = new Vector3(0f, -0.02f, 0.05f);

    /// <summary>This is the angular offset (in degrees) for the class 'B' chairs (planes)</summary>
    public float    m_SeatB_RotY = -45f;

    /// <summary>
    /// Seats_FindIn raises values of zero or below to 1.
    /// </summary>
    public int      m_NbChairPerRow = 1;    

    /// <summary>This is the post processing profile (for depth of field etc.)</summary>
    public PostProcessingProfile m_PostProcessingProfile;

    /// <summary>When Line judges are enabled, this is the array of references</summary>
    public Transform[]  m_LineJudge;

    /// <summary>This is the part of the stadium name, which will validate binding a scoreboard</summary>
    public string   PlaneSeatContains = string.Empty;

    [Serializable]
    public class CSeat
    {
        public Vector3 m_Pos;
        public float m_AngY;
    }

    [Serializable]
    public class CSeatZone
    {
        public GameObject m_Root;
        /// <summary>
        /// Seats_FindIn fills this from the first digit in the zone's name, or -1 when the name has
        /// none.
        /// </summary>
        public int m_Level;                 // square zones have a level (zone closer to ground are higher), and the height is below zero
        public CSeat[] m_Seat;
    }

    /// <summary>The seat zones of the Stadium. A zone is geometrically a cylinder (horizontal for flat zone, with height & radius, or vertical for circular zones, with height & angle)</summary>
    public CSeatZone[]  m_SeatZone;

    /// <summary>This is the decoration game objects above the seats</summary>
    public GameObject[] m_Prop;

    /// <summary>This is the component of the decoration game objects</summary>
    internal CStadiumProp[][]   PropComponents;

    internal float  CachedLineX;

    internal float  CachedLineY;

    /// <summary>On the line where the scoreboards are, this is the text that displays the score</summary>
    internal TextMeshPro[]  ScoreLabels;

    /// <summary>On the line where the scoreboards are, this is the text that displays the name of the current player</summary>
    internal TextMeshPro[]  SideLabels;

    /// <summary>On the line where the scoreboards are, this is the text that displays the time elapsed on the match</summary>
    internal TextMeshPro[]  TimeLabels;

    /// <summary>For all players, the name of 1st player</summary>
    static CareerState    ms_PlayerName1;

    /// <summary>For all players, the name of 2nd player</summary>
    static CareerState    ms_PlayerName2;

    /// <summary>The previously rendered score, so that we can update the display only when it changes</summary>
    int     m_PreviousScore     = -1;

    /// <summary>The player index as integer, since string are slower to compare and copy</summary>
    int     m_PreviousPlayerId  = -1;

    /// <summary>The previous match time, still to avoid re-draw text and copy strings, when the match time is still the same</summary>
    string  m_PreviousMatchTime = string.Empty;

    /// <summary>Changes the pivot object</summary>
    internal void SetProps (GameObject[] i_PropObj)
    {
        // A null array changes nothing and keeps the previous props.
        if (i_PropObj != null)
        {
            m_Prop  = i_PropObj;
            PropComponents = new CStadiumProp[i_PropObj.Length][];

            for (int st=0 ; st < PropComponents.Length ; st++)
            {
                // A null entry leaves its row of PropComponents null, so readers must check each
                // row.
                if (i_PropObj[st] == null)
                    continue;

                Transform   trP;

                trP = i_PropObj[st].transform;

                // One entry is made per direct child only; deeper descendants are not scanned.
                PropComponents[st] = new CStadiumProp[trP.childCount];

                for (int ch=0 ; ch < trP.childCount ; ch++)
                {
                    Transform   trOne;

                    trOne = trP.GetChild(ch);

                    PropComponents[st][ch] = trOne.GetComponent<CStadiumProp>();

                    // Adding the missing component means every slot of a non-null row is filled
                    // after this call.
                    if (PropComponents[st][ch] == null)
                        PropComponents[st][ch] = trOne.gameObject.AddComponent<CStadiumProp>();
                }
            }
        }
    }

    /// <summary>Changes the material of the Stadium Interface (score, time elapsed, etc.)</summary>
    internal void ApplyBoardMaterial (Material i_Mat)
    {
        TextMeshPro[]   obj;

        obj = GetComponentsInChildren<TextMeshPro>();

        // Rebuilt on each call. Slot 0 takes the "b" object and slot 1 the "f" object; a slot
        // stays null when no label has that name.
        m_ServeSpeed    = new GameObject[2];
        m_SpeedUnit     = new GameObject[2];
        m_MatchTime     = new GameObject[2];

        for (int ob=0 ; ob < obj.Length ; ob++)
        {
            GameObject      go;
            Renderer        rend;

            go      = obj[ob].gameObject;
            rend    = obj[ob].GetComponent<Renderer>();

            rend.material               = i_Mat;
            obj[ob].fontMaterial        = i_Mat;

            // Names are matched whole and case-insensitively. An unknown label still receives the
            // material and only logs a warning.
            switch (go.name.ToLowerInvariant())
            {
                case "servespeedb":
                    m_ServeSpeed[0] = go;
                    break;

                case "servespeedf":
                    m_ServeSpeed[1] = go;
                    break;

                case "servespeedb-unit":
                    m_SpeedUnit[0] = go;
                    break;

                case "servespeedf-unit":
                    m_SpeedUnit[1] = go;
                    break;

                case "matchtimeb":
                    m_MatchTime[0]  = go;
                    break;

                case "matchtimef":
                    m_MatchTime[1]  = go;
                    break;

                default:
                    Debug.LogWarningFormat("InfoBoard {0} is unknown", go.name);
                    break;
            }
        }

        // Both slots of each pair must have been found, because AlignBoardPair reads both parents.
        // The unit labels aren't realigned.
        AlignBoardPair(m_ServeSpeed);
        AlignBoardPair(m_MatchTime);
    }

    /// <summary>Modifies the positions of the 2 serve speed display (on the front and back) so that they face the proper direction</summary>
    internal void AlignBoardPair (GameObject[] i_Obj)
    {
        Transform   trF;
        Transform   trB;

        // This moves the parents of the labels, not the labels themselves. Index 1 (front) is the
        // reference and index 0 (back) is placed from it, so both entries must be set.
        trF = i_Obj[1].transform.parent;
        trB = i_Obj[0].transform.parent;

        Vector3     p;

        p   = trF.localPosition;

        // Mirrors through the parent's origin on X and Z and keeps the height. A front at (3, 2,
        // -5) puts the back at (-3, 2, 5).
        p.x = -p.x;
        p.z = -p.z;

        trB.localPosition = p;

        // Multiplying on the right turns the back board 180 degrees about its own Y axis, so the
        // two boards face away from each other.
        trB.localRotation = trF.localRotation * Quaternion.Euler(0f, 180f, 0f);
    }

    /// <summary>Recursively search for any child in hierachy, with name containing the specified String (not Equal), case-sensitive</summary>
    internal static Transform FindChildByPartialName (Transform i_TrRoot, string i_Keyword, bool i_ErrorIfNotFound = true)
    {
        // The search is depth-first and pre-order: the root is tested before its children, and the
        // first match in child order wins. The match is ordinal, so case matters.
        if (i_TrRoot.name.Contains(i_Keyword))
            return i_TrRoot;

        for (int ch=0 ; ch < i_TrRoot.childCount ; ch++)
        {
            Transform trFound;

            // Recursive calls pass false so that only the outermost call logs a miss.
            trFound = FindChildByPartialName(i_TrRoot.GetChild(ch), i_Keyword, false);

            if (trFound != null)
                return trFound;
        }

        if (i_ErrorIfNotFound)
            Debug.LogWarningFormat("Didn't find partial name '{0}' in {1}\n", i_Keyword, i_TrRoot.name);

        return null;
    }

    private void OnDestroy()
    {
        // The texture is removed from the material object itself, not from a per-stadium copy.
        if (m_Material != null)
        {
            m_Material.SetTexture(mLib.nShadow, null);
        }
    }

    /// <summary>
    /// Each label group is rewritten only when its input differs from the cached value, so calling
    /// this every frame costs no text updates while nothing changes.
    /// </summary>
    internal void UpdateBoardText (int i_Score, bool i_IsPlayer1, string i_MatchTime)
    {
        // The cache is updated only inside this branch. While ScoreLabels is null the score stays
        // pending, and it is written on the first call after the labels exist.
        if ((ScoreLabels != null) & (i_Score != m_PreviousScore))
        {
            string  sScore;

            // Format "#" prints no digit for zero, so 0 shows as three spaces. 15 becomes " 15",
            // and longer values such as 1234 are not cut.
            sScore  = i_Score.ToString("#").PadLeft(3);

            m_PreviousScore  = i_Score;

            for (int i=0 ; i < ScoreLabels.Length ; i++)
            {
                ScoreLabels[i].text = sScore;
            }
        }

        // Compares the side index rather than the name text, so the name is only looked up when
        // the side changes.
        if ((SideLabels != null) & (Telemetry.Index(i_IsPlayer1) != m_PreviousPlayerId))
        {
            string  sPlayer;

            // These names come from statics shared by every stadium instance.
            sPlayer = i_IsPlayer1 ? ms_PlayerName1.fqa(false) : ms_PlayerName2.fqa(false);

            m_PreviousPlayerId  = Telemetry.Index(i_IsPlayer1);

            for (int i=0 ; i < SideLabels.Length ; i++)
            {
                SideLabels[i].text = sPlayer;
            }
        }

        if ((TimeLabels != null) & (i_MatchTime != m_PreviousMatchTime))
        {
            m_PreviousMatchTime = i_MatchTime;

            for (int m=0 ; m < TimeLabels.Length ; m++)
            {
                TimeLabels[m].text = i_MatchTime;
            }
        }
    }

    /// <summary>Returns the distance (in centimeters) between net and the line judge (the second one if requested and available)</summary>
    internal float GetLineJudgeDistance (bool i_IsA = false)
    {
        // Without line judges the distance defaults to 1850 cm.
        if (m_LineJudge == null    ||   m_LineJudge.Length == 0)
            return 1850f;

        float   z;

        // The second judge is used only when requested and present; otherwise the first is used.
        z = m_LineJudge[i_IsA && (m_LineJudge.Length >= 2) ? 1 : 0].position.z;

        // Converts world Z in meters to centimeters, unsigned so that either side of the net
        // works. z = -18.5 gives 1850.
        return Mathf.Abs(z) * 100f;
    }

    /// <summary>Returns the distance (in centimeters) between net and the longest line judge position (where the net is x=0)</summary>
    internal float GetLineJudgeX ()
    {
        float   x;

        // A first judge within 1 m of x = 0 is treated as unplaced, and the default of -845 cm is
        // returned.
        if (m_LineJudge == null || m_LineJudge.Length == 0 || Mathf.Abs(m_LineJudge[0].position.x) < 1f)
            return -845f;

        // Unlike the distance, the sign is kept here: x = -8.45 gives -845.
        x = m_LineJudge[0].position.x * 100f;

        return x;
    }

    /// <summary>We need to get all seats. The root transform contains the CSeatZone (flat, circular, square), and then each transform is a CSeat at a certain position, or for planes 4 CSeat</summary>
    [ContextMenu("Find All Seats")][EditorTool]
    void Seats_FindIn ()
    {
        // This editor tool only fills m_SeatZone and logs, and it needs m_SeatRoot assigned.
        if (m_SeatRoot == null)
        {
            Debug.LogError("Assign 'SeatRoot' 1st !");
            return;
        }

        // Allocate all the Seat Zones
        int zone = m_SeatRoot.transform.childCount;
        
        // Rebuilt from scratch with one zone per direct child of m_SeatRoot, discarding any zones
        // found before.
        m_SeatZone = ArrayUtil.chq<CSeatZone>(zone, true);

        // Values of zero or below are raised to 1.
        if (m_NbChairPerRow <= 0)
            m_NbChairPerRow = 1;

        Debug.LogFormat("Got {0} seat zones\n", zone);

        // For each seat zone, we'll have to get their children
        for (int z=0 ; z < zone ; z++)
        {
            CSeatZone       sz;
            Transform       trZ;

            sz = m_SeatZone[z];
            trZ = m_SeatRoot.transform.GetChild(z);
            sz.m_Root = trZ.gameObject;

            // The level is the first decimal digit in the zone name, one digit only: "Tier12"
            // gives 1. It stays -1 when the name has no digit.
            sz.m_Level = -1;

            for (int c=0 ; c < trZ.name.Length ; c++)
            {
                char    zz = trZ.name[c];

                if (zz >= '0' & zz <= '9')
                {
                    sz.m_Level = zz - '0';
                    break;
                }
            }

            Debug.LogFormat("Zone-{0} [{1}] : {2} children ; Level {3}\n", z, trZ.name, trZ.childCount, sz.m_Level);

            // Do it twice, first counting the exact amount of chairs
            for (int loop=0 ; loop < 2 ; loop++)
            {
                // Both passes must accept and reject exactly the same children. Pass 0 sizes
                // m_Seat from this counter and pass 1 writes through it, so any drift overruns the
                // array or leaves slots unfilled. The assert after the loop checks this.
                int iSeat   = 0;

                for (int c=0 ; c < trZ.childCount ; c++)
                {
                    Transform   trC;

                    trC = trZ.GetChild(c);

                    string    name;

                    name = trC.name.ToLowerInvariant();

                    // Rejected children are skipped in both passes. The warning is logged only on
                    // the counting pass so it appears once.
                    if (! Telemetry.Contains(name, "seat", 0))
                    {
                        if (loop == 0)
                            Debug.LogWarningFormat("{0}->{1}-{2} isn't a seat ?!\n", trZ.name, c, trC.name);

                        continue;
                    }

                    MeshFilter  mf;

                    mf = trC.GetComponent<MeshFilter>();

                    // A mesh is required because the plane width comes from its bounds. It is
                    // checked for every chair so both passes skip the same children.
                    if (mf == null || mf.sharedMesh == null)
                    {
                        if (loop == 0)
                            Debug.LogWarningFormat("{0}->{1}-{2} doesn't have a Mesh !\n", trZ.name, c, trC.name);

                        continue;
                    }

                    char    cLast;

                    // The fifth character of the name, lowercased by setting the ASCII case bit,
                    // picks the chair class. 'b' is a plane of four seats; 'c' and any other
                    // letter give a single seat. The name must have at least five characters.
                    cLast   = (char)(trC.name[4] | 32);

                    if (loop == 0)
                    {
                        // On the counting pass a plane contributes four seats and any other chair
                        // one.
                        if (cLast == 'b')
                            iSeat += 4;
                        else
                            iSeat += 1;
                    }
                    else
                    {
                        Vector3     vForward;

                        // The forward is defined in the chair's own space and brought into this
                        // stadium's space, so m_AngY is relative to the stadium transform.
                        vForward = base.transform.InverseTransformDirection(trC.TransformDirection(m_SeatForward));

                        // If more than half of the forward's length points up or down, the chair
                        // pivot is tipped, so the alternative forward from the inspector is used
                        // instead.
                        if (Mathf.Abs(vForward.y) > 0.5f)
                        {
                            vForward = base.transform.InverseTransformDirection(trC.TransformDirection(m_SeatRotatedForward));
                        }

                        float   angY;

                        // Yaw in degrees, measured from +Z towards +X to match Unity's Y rotation.
                        // The default forward (-1,0,0) gives -90.
                        angY = Mathf.Atan2(vForward.x, vForward.z) * Mathf.Rad2Deg;

                        // For Planes (Class B)
                        if (cLast == 'b')
                        {
                            angY += m_SeatB_RotY;

                            // A positive product of the scale axes means the plane isn't mirrored,
                            // and only then is the extra 90 degrees added. A zero axis or an odd
                            // number of negative axes skips it.
                            if (trC.localScale.x * trC.localScale.y * trC.localScale.z > 0)
                                angY    += 90f;
                                                        
                            float   radY;
                            Vector3 vX;
                            Vector3 vExtent;
                            int     iNb;
                            Vector3 vPos;
                            float   largeStep;
                            Vector3 vDelta;

                            radY        = angY * Mathf.Deg2Rad;

                            // vX and vDelta are the +X and +Z axes turned by the yaw about Y,
                            // which are the plane's sideways and facing directions. At 0 degrees
                            // they are (1,0,0) and (0,0,1).
                            vX          = new Vector3(Mathf.Cos(radY), 0, -Mathf.Sin(radY));

                            // The mesh size is taken to world scale and rotation, then flattened
                            // to the ground. Its length serves as the width of the whole plane.
                            vExtent     = trC.TransformVector(mf.sharedMesh.bounds.size);
                            vExtent.y   = 0f;
                            largeStep   = vExtent.magnitude;

                            iNb         = 4;

                            vPos        = trC.localPosition;
                            // Gives the per-seat spacing in stadium-local units. The horizontal
                            // length is split into four and divided by this stadium's X scale, so
                            // a 4 m plane at scale 2 gives 0.5 per seat.
                            largeStep   = largeStep / (iNb * base.transform.localScale.x);

                            vDelta      = new Vector3(Mathf.Sin(radY), 0f, Mathf.Cos(radY));

                            for (int ch=0 ; ch < iNb ; ch++)
                            {
                                CSeat   st;

                                st          = sz.m_Seat[iSeat++];
                                // Spreads the four seats evenly across the plane, centred on its
                                // pivot, at offsets of -1.5, -0.5, 0.5 and 1.5 steps along vX.
                                st.m_Pos    = vPos + vX * (ch - iNb * 0.5f + 0.5f) * largeStep;
                                st.m_AngY   = angY;

                                // Moves every plane seat along its facing direction by
                                // m_PlaneSeatDelta.z and vertically by its y. The x component
                                // isn't read.
                                st.m_Pos    += vDelta * m_PlaneSeatDelta.z;
                                st.m_Pos.y  += m_PlaneSeatDelta.y;
                            }
                        }
                        else
                        {
                            CSeat   st;

                            st          = sz.m_Seat[iSeat++];
                            st.m_Pos    = trC.localPosition;
                            st.m_AngY   = angY;

                            // Class 'c' seats move 0.05 forward and 0.2 down. All other single
                            // seats move 0.2 back and 0.02 down.
                            if (cLast == 'c')
                            {
                                st.m_Pos    += vForward * 0.05f;
                                st.m_Pos.y  -= 0.2f;
                            }
                            else
                            {
                                st.m_Pos        -= vForward * 0.2f;
                                st.m_Pos.y      -= 0.02f;
                            }
                        }
                    }
                }

                if (loop== 0)
                {
                    // Allocated with the exact count, so pass 1 fills every slot.
                    sz.m_Seat    = ArrayUtil.chq<CSeat>(iSeat, true);
                    Debug.LogFormat("Zone-{0}: {1} seats\n", z, iSeat);
                }
                else
                {
                    Assert.IsTrue(iSeat == sz.m_Seat.Length, string.Empty);
                }
            }
        }

        // Info
        InfoPrint();
    }

    /// <summary>This method print the info about the StadiumDesc, i.g. all seats found & the total count</summary>
    [ContextMenu("Print Info")][EditorTool]
    void InfoPrint ()
    {
        if (m_SeatZone != null)
        {
            int iTotalSeat;

            iTotalSeat  = 0;

            for (int z=0 ; z < m_SeatZone.Length ; z++)
            {
                CSeatZone   sz;

                sz = m_SeatZone[z];

                // Every zone is expected to have m_Seat filled, as Seats_FindIn leaves it.
                iTotalSeat += sz.m_Seat.Length;
            }

            Debug.LogFormat("{0} Seat Zones, with a total of {1} seats\n", m_SeatZone.Length, iTotalSeat);
        }
        else
        {
            Debug.Log("Seat Zones not computed. Run 'Find All Seats'.\n");
        }
    }
}
