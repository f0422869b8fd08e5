/*
 * Holds a static table of 100 string-array rows, shared by every instance, and empties it together
 * with the instance state; ResetAll runs ClearCache then ResetSession.
 */
using UnityEngine;

internal partial class StringCache : SaveStorage
{
    public StringCache()
    {
    }

    static StringCache()
    {
        fhw = new string[100][];
        fhx = -1;
        fhy = new string[2];
        fhz = null;
        fia = null;
    }

    internal void ResetAll()
    {
        ClearCache();
        ResetSession();
    }

    internal void ClearCache()
    {
        // Must come before ReleaseResources, which nulls dzr without calling csy.
        if (dzr != null)
        {
            ((CacheHolder)dzr).csy();
            dzr = null;
        }
        ReleaseResources();
        for (int i = 0; i < fhw.Length; i++)
        {
            if (fhw[i] == null)
            {
                continue;
            }
            for (int j = 0; j < fhw[i].Length; j++)
            {
                // Entries are nulled first so any other holder of this row sees it emptied.
                fhw[i][j] = null;
            }
            fhw[i] = null;
        }
    }

    public bool ResolveLookup(ResourceHandle defaultItem, ref int index, int systemValue, ref bool isStop, ref int selectedIndex, ResourceHandle result = null)
    {
        return bkc(defaultItem, ref index, systemValue, ref isStop, ref selectedIndex, result);
    }
}
