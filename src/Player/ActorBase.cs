/*
 * Spawns the object for name a, then builds a flat table of all its transforms in which each entry
 * links to its parent's entry. The bone helpers look entries up by name in that table to show,
 * hide or scale them. LoadMesh fills the table and fko, and bve, bvd, bvf and bvg read it. bhr
 * empties it, and lookups then find nothing until the next LoadMesh.
 */
using System;
using UnityEngine;

// Base of PlayerController and of the ball: the 3D model, its animator, animation timings and bones.
internal partial class ActorBase
{
    internal class BoneLink
    {
        internal Transform fh;
        /// <summary>
        /// Set by LoadMesh to the entry of this transform's parent; stays null for entry 0.
        /// </summary>
        internal BoneLink fkj;
        /// <summary>
        /// False only for entry 0, the spawned object itself, and true for every transform under
        /// it.
        /// </summary>
        internal bool fkl;
    }

    internal static float fdw = 10f;
    internal GameObject dad;
    internal Transform fh;
    internal n.CAnimator el;
    internal PlayerController frp;
    internal n.CAnim3D[] dah;
    internal BoneLink[] fkn;
    internal int fko;

    /// <summary>
    /// Example: a lossyScale.x of 20 with fdw at 10 gives 2.
    /// </summary>
    internal static float bvh(BoneLink a)
    {
        return a.fh.lossyScale.x / fdw;
    }

    internal void LoadMesh(string a, n.CObject3D.MaterialMode b, bool c, bool d, bool e)
    {
        this.dad = CGameSys.cmc(a, default(CGameSys.SpawnFlags));
        this.dad.name = a;
        this.fh = this.dad.transform;
        Transform[] all = this.dad.GetComponentsInChildren<Transform>(true);
        this.fkn = new BoneLink[all.Length];
        this.fko = all.Length;
        for (int i = 0; i < all.Length; i++)
        {
            this.fkn[i] = new BoneLink { fh = all[i], fkl = i > 0 };
            // Only earlier entries are searched, which relies on GetComponentsInChildren listing
            // each parent before its children.
            for (int j = 0; j < i; j++)
            {
                if (all[j] == all[i].parent)
                {
                    this.fkn[i].fkj = this.fkn[j];
                }
            }
        }
    }

    internal int bve(string a)
    {
        for (int i = 0; i < this.fko; i++)
        {
            // The name match ignores case, and the first match wins when two transforms share a
            // name.
            if (string.Equals(this.fkn[i].fh.name, a, StringComparison.OrdinalIgnoreCase))
            {
                return i;
            }
        }
        return -1;
    }

    internal BoneLink bvd(string a, bool b)
    {
        int i = this.bve(a);
        if (i < 0 && b)
        {
            Debug.LogWarningFormat("Bone '{0}' not found\n", a);
        }
        return i < 0 ? null : this.fkn[i];
    }

    internal void bvf(string a, bool b, bool c)
    {
        BoneLink bone = this.bvd(a, c);
        if (bone != null)
        {
            bone.fh.gameObject.SetActive(b);
        }
    }

    internal void bvg(string a, float b, bool c)
    {
        BoneLink bone = this.bvd(a, c);
        if (bone != null)
        {
            bone.fh.localScale = Vector3.one * b;
        }
    }

    internal void bhr()
    {
        Telemetry.dkr(ref this.dad);
        this.fh = null;
        this.fkn = null;
        // With fko at 0, bve's loop stops before it touches the nulled fkn, so bve returns -1 and
        // bvf and bvg do nothing.
        this.fko = 0;
    }
}

internal partial class ActorBase
{
    internal er fkz;

    // Puts the model and all its parts on layer a.
    internal void bvk(int a)
    {
        if (this.dad != null)
        {
            Telemetry.dkt(this.dad.transform, a);
        }
    }
}
