/*
 * Releases the marker, center and arrow objects of a trajectory view. Each reference is set to
 * null after its release, so calling this again skips parts already freed.
 */
using UnityEngine;

partial class TrajectoryView
{
    internal Material HighlightMaterial;
    internal Point3 Anchor;
    internal int ActiveIndex;
    internal float StrikeY;
    internal float Alpha;

    internal void DisposeParts()
    {
        if (this.Marker != null)
        {
            this.Marker.Release();
            this.Marker = null;
        }
        if (this.Center != null)
        {
            this.Center.Release();
            this.Center = null;
        }
        if (this.Arrow != null)
        {
            this.Arrow.Release();
            this.Arrow = null;
        }
    }
}
