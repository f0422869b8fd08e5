using System.Collections;
using UnityEngine;

// The component on the player model that keeps the heels on the ground: each leg's ground height (the court is flat, at 0).
internal class PlantHeels : MonoBehaviour
{
    internal class Leg
    {
        internal Transform Foot;
        internal float jcl;
    }

    internal bool m_Ignore;
    internal bool m_DelayStart = true;
    internal Leg[] legs = new Leg[2];

    // Finds the feet again under the model, one frame later when a was given, and sets their ground.
    internal IEnumerator Restart(bool a)
    {
        if (a)
        {
            yield return null;
        }
        string[] names = { "FootL", "FootR" };
        for (int i = 0; i < this.legs.Length; i++)
        {
            Transform foot = this.FindChild(this.transform, names[i]);
            this.legs[i] = foot == null ? null : new Leg { Foot = foot, jcl = 0f };
        }
    }

    private Transform FindChild(Transform a, string b)
    {
        if (a.name == b)
        {
            return a;
        }
        for (int i = 0; i < a.childCount; i++)
        {
            Transform found = this.FindChild(a.GetChild(i), b);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
