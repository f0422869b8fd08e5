/// <summary>
/// Caches the shader property ID of _ShadowTex, so it is looked up only once.
/// </summary>
internal static class mLib
{
    internal static readonly int nShadow = UnityEngine.Shader.PropertyToID("_ShadowTex");
}
