/*
 * Owns one spawned GameObject together with its transform and, optionally, a material taken from
 * its first Renderer. Load spawns a named prefab through CGameSys.cmc and releases any earlier
 * object first, and the helpers move, scale, rename and show or hide it. The static converters
 * swap the y and z axes and scale by 0.01 when going from game coordinates to Unity positions.
 */
using System;
using UnityEngine;

namespace n
{
    partial class CObject3D
    {
        internal GameObject RootObject;
        internal Transform Transform;
        internal Material Material;

        public CObject3D()
        {
        }

        internal CObject3D(string a, MaterialMode b = MaterialMode.None, bool c = false)
        {
            // c only decides whether the new object starts hidden; the load itself always passes
            // false.
            this.Load(a, b, false);
            if (!c)
            {
                return;
            }
            this.RootObject.SetActive(false);
        }

        public override string ToString()
        {
            GameObject gameObject = this.RootObject;
            return (!(gameObject != null)) ? "<none>" : gameObject.name;
        }

        internal virtual void Release()
        {
            Telemetry.dkr(ref this.RootObject);
            this.Transform = null;
            this.Material = null;
        }

        internal void Load(string a, MaterialMode b = MaterialMode.None, bool c = false)
        {
            // Loading a name that is already loaded does nothing, compared case-insensitively, so
            // calling this again is cheap.
            if (this.RootObject != null && this.RootObject.name.Equals(a, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            if (this.RootObject != null)
            {
                this.Release();
            }
            this.RootObject = CGameSys.cmc(a, default(CGameSys.SpawnFlags));
            this.RootObject.name = a;
            this.Transform = this.RootObject.transform;
            if (b == default(MaterialMode))
            {
                return;
            }
            Renderer componentInChildren = this.RootObject.GetComponentInChildren<Renderer>();
            if (componentInChildren != null)
            {
                // Instanced reads renderer.material, which in Unity gives this renderer its own
                // copy; any other non-None mode uses the shared material.
                this.Material = ((b != MaterialMode.Instanced) ? componentInChildren.sharedMaterial : componentInChildren.material);
                return;
            }
            Debug.LogWarningFormat("Couldn't find a Renderer in {0}", new object[]{a});
        }

        internal void SetActive(bool a)
        {
            // Calls SetActive only when the state actually changes.
            if ((this.RootObject.activeSelf ^ a) == false)
            {
                return;
            }
            this.RootObject.SetActive(a);
        }

        internal void PrefixName(int a, string b = null)
        {
            // Example: a = 3, name "Ball" and b = "_x" give "3-Ball_x".
            this.RootObject.name = a + "-" + this.RootObject.name;
            if (b == null)
            {
                return;
            }
            this.RootObject.name += b;
        }

        internal static Vector3 SwapAxesScaled(Vector3 a)
        {
            // Swaps y and z and scales by 0.01. Example: (100, 200, 300) becomes (1, 3, 2).
            return new Vector3(a.x, a.z, a.y) * 0.01f;
        }

        internal static Vector3 ToWorldScaled(Point3 a)
        {
            return new Vector3(a.x.ToFloat(), a.z.ToFloat(), a.y.ToFloat()) * 0.01f;
        }

        internal void SetLocalPosition(Vector3 a)
        {
            this.Transform.localPosition = CObject3D.SwapAxesScaled(a);
        }

        internal void SetLocalPositionFromPoint(Point3 a)
        {
            this.Transform.localPosition = CObject3D.ToWorldScaled(a);
        }

        internal void SetUniformScale(float a)
        {
            this.Transform.localScale = new Vector3(a, a, a);
        }
    }
}
