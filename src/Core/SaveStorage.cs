/*
 * Saves the current game to WT_Current.Sav, calls dbl, and reloads that file when dbl reports
 * Rollback; ResetSession releases held objects before calling the base dcy.
 */
using UnityEngine;

internal partial class SaveStorage : Localizer
{
    internal SaveStorage()
    {
        dzr = null;
        dzs = null;
    }

    internal Localizer.SaveResult SyncCurrentSave(bool skipSave = false)
    {
        // Saving needs skipSave false and either GameConfig.IsEnabled or a false CGameSys.m_Trial.
        if (!skipSave && (GameConfig.IsEnabled || !CGameSys.m_Trial))
        {
            CGame.Saves.SaveToFile("WT_Current.Sav", TournamentData.SaveMode.Quick);
        }
        var result = dbl(false);
        if (result == Localizer.SaveResult.Rollback)
        {
            // Same condition as the save, without skipSave.
            if (GameConfig.IsEnabled || !CGameSys.m_Trial)
            {
                CGame.Saves.Load("WT_Current.Sav", false);
            }
        }
        return result;
    }

    internal void ResetSession()
    {
        ReleaseResources();
        base.dcy();
    }

    internal void ReleaseResources()
    {
        dzr = null;
        if (dzt != null)
        {
            dzt.cta();
            dzt = null;
        }
        base.ddb();
    }
}
