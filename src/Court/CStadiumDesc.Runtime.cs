/*
 * Adds a stadium kind and fu, which sets up the props once and then applies the board material
 * under a condition.
 */
using UnityEngine;

public partial class CStadiumDesc
{
    public enum StadiumKind
    {
        en,
        eo,
        ep,
        eq
    }

    public StadiumKind m_Type;

    internal void fu(bool instant)
    {
        // SetProps runs only while PropComponents is null.
        if (PropComponents == null)
        {
            SetProps(m_Prop);
        }
        // Needs m_Material, plus either instant or an empty or null serve-speed array.
        if (m_Material != null && (instant || m_ServeSpeed == null || m_ServeSpeed.Length == 0))
        {
            ApplyBoardMaterial(m_Material);
        }
    }
}
