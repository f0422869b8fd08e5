/*
 * Stadium prop component holding a rendering mode, an optional fixed LOD level and the court half
 * it stands on.
 */
using UnityEngine;

internal partial class CStadiumProp : MonoBehaviour
{
    internal enum PropRendering
    {
        uz,
        va,
        vb
    }

    public PropRendering m_Rendering;
    public int m_LodLevel = -1;

    internal int GetLodLevel(int group)
    {
        // Example: m_LodLevel 2 gives 2 for any group, while the default -1 returns the group
        // unchanged.
        return m_LodLevel >= 0 ? m_LodLevel : group;
    }

    internal int GetServiceSide()
    {
        // A prop exactly at z = 0 counts as side 1.
        return transform.position.z >= 0f ? 1 : -1;
    }
}
