/*
 * A layer's phase is one of inactive, fading in, active or fading out.
 */
namespace n
{
    internal partial class CSkinMeshLayer
    {
        internal enum LayerPhase
        {
            Inactive, FadeIn, Active, FadeOut
        }

        internal LayerPhase CurrentPhase;
    }
}
