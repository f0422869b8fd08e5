internal static partial class Voice
{
    /// <summary>
    /// Static, so every user of Voice shares this clip; null until assigned.
    /// </summary>
    internal static UnityEngine.AudioClip igk;
}
