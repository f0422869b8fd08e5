/*
 * Holds a target position cyr and target angles fil for a Unity camera, then drives that camera's
 * transform and projection from them. btw must come first, because SetActive, btx and Update use
 * the camera and transform it stores. Update moves the transform part of the way toward the
 * targets by blend, and btx snaps it there with a blend of 1. Update also applies View
 * (orthographic or not), Clear (solid colour or skybox) and a field of view computed from fis and
 * fji.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

internal partial class CameraState
{
    internal enum a
    {
        il,
        im
    }

    internal enum b
    {
        il,
        im
    }

    internal Transform fh;
    internal Camera fik;
    internal Vector3 cyr;
    internal Vector3 fil;
    internal float[] fio = new float[2];
    internal float[] fip = new float[2];
    internal float[] fir = new float[2];
    internal float fis = 1.4356f;
    internal float fit = 1.5140024f;
    internal float fiu = 1.5140024f;
    internal float fiv;
    internal float fiw;
    internal float fix;
    internal float fiy;
    internal float fji = 1.5140024f;
    internal float fjj;
    internal float fjk;
    internal float fjm;
    internal float cyu;
    internal float m_AspectRatio = 1.7777778f;
    internal bool fjh;
    internal CameraFollowMode fjf;
    internal PostProcessingBehaviour fjg;
    internal Direction bis = new Direction().Set(1);
    internal a View;
    internal b Clear;

    internal void btw(Camera camera)
    {
        fik = camera;
        fh = camera.transform;
        fjg = camera.GetComponent<PostProcessingBehaviour>();
    }

    internal void bty(a view)
    {
        View = view;
    }

    internal void btz(b clear)
    {
        Clear = clear;
    }

    internal void bub()
    {
        // Copies the current fji into fjm.
        fjm = fji;
    }

    internal void btx()
    {
        Update(1f);
    }

    internal void SetActive(bool active)
    {
        fik.gameObject.SetActive(active);
    }

    // The pitch fil.x is negative looking down (ApplyRenderSettings: -GameCamera.Angle; CCourt.Camera.cs:183), Unity's x angle the other way.
    internal void Update(float blend)
    {
        // cyr is scaled by 0.01 before it becomes the local position. A cyr of (100, 0, 0) ends up
        // at 1 unit along x.
        fh.localPosition = Vector3.Lerp(fh.localPosition, cyr * 0.01f, blend);
        // The fil angles are in radians and are turned into degrees for Quaternion.Euler.
        fh.localRotation = Quaternion.Slerp(fh.localRotation, Quaternion.Euler(new Vector3(-fil.x, fil.y, fil.z) * Mathf.Rad2Deg), blend);
        fik.orthographic = View == a.im;
        fik.clearFlags = Clear == b.il ? CameraClearFlags.SolidColor : CameraClearFlags.Skybox;
        // Vertical field of view in degrees is 2·atan(0.5 / (fis·fji)), where 114.59156 is
        // 2·180/π. With the defaults fis 1.4356 and fji 1.5140024 the product is about 2.1735,
        // which gives about 25.9°. The Max keeps the divisor from reaching zero.
        fik.fieldOfView = 114.59156f * Mathf.Atan(0.5f / (fis * Mathf.Max(0.01f, fji)));
    }
}
