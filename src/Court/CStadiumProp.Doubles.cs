/*
 * Shifts the prop by m_DoublesOffset while CGameTe.Court.ActiveSlot is nonzero. The offset always
 * starts from the local position captured on the first call.
 */
using UnityEngine;

internal partial class CStadiumProp
{
    public Vector3 m_DoublesOffset;
    private Vector3 basePosition;
    private bool hasBase;

    internal void ApplyDoublesOffset()
    {
        if (!hasBase)
        {
            basePosition = transform.localPosition;
            hasBase = true;
        }
        transform.localPosition = CGameTe.Court.ActiveSlot != 0 ? basePosition + m_DoublesOffset : basePosition;
    }
}
