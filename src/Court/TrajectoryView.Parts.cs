/*
 * Adds three CObject3D parts and a cz field to the TrajectoryView class.
 */
using n;

partial class TrajectoryView
{
    internal CObject3D Marker;
    internal CObject3D Center;
    internal CObject3D Arrow;
    internal cz Aiming;
}
