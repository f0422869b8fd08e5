internal partial class CameraState
{
    /// <summary>
    /// Stores the stadium's scaled aspect ratio before btx runs.
    /// </summary>
    internal void buh(n.CStadium stadium)
    {
        m_AspectRatio = stadium.GetScaledAspectRatio();
        btx();
    }
}
