/// <summary>
/// Caches the shader property ID of _MainTex, which CStadium.gj passes to SetTexture.
/// </summary>
internal static class lv
{
    internal static readonly int jjw = UnityEngine.Shader.PropertyToID("_MainTex");
}
