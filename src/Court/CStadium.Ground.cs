/*
 * Sets a texture and a smoothness value on the stadium ground's material, through the shader's
 * _MainTex (cached in lv.jjw) and _Glossiness properties.
 */
using UnityEngine;

namespace n
{
    internal partial class CStadium
    {
        internal void gj(Texture texture, float smoothness)
        {
            // The definition's ground object is used first and groundRenderer otherwise; if
            // neither gives a MeshRenderer, gj changes nothing.
            MeshRenderer renderer = Definition != null && Definition.m_Ground != null ? Definition.m_Ground.GetComponent<MeshRenderer>() : groundRenderer;
            if (renderer == null)
            {
                return;
            }
            renderer.material.SetTexture(lv.jjw, texture);
            renderer.material.SetFloat("_Glossiness", smoothness);
        }
    }
}
