internal static partial class UiText
{
    /// <summary>
    /// Screen width divided by height; a height below 1 counts as 1, so it never divides by zero.
    /// </summary>
    internal static float m_Ratio
    {
        get { return (float)UnityEngine.Screen.width / UnityEngine.Mathf.Max(1, UnityEngine.Screen.height); }
    }
}
