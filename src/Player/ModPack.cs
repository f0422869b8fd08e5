using UnityEngine;

// A mod pack: its asset bundles, per kind (0 = animations).
internal class ModPack : RecordBase
{
    internal class BundleRef
    {
        internal string Name;
        internal AssetBundle Bundle;

        internal BundleRef(string a, bool b)
        {
            this.Name = a;
            this.Bundle = SaveStream.drj(a, b);
        }
    }

    internal BundleRef[][] Bundles = new BundleRef[1][];
}
