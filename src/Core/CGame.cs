internal partial class CGame : CGameSys {
    internal const int NoSlot = -1;
    internal const string DurationFormat = "0.0";
    internal const int FirstSlot = 0;
    internal const int SecondSlot = 1;
    internal const int ThirdSlot = 2;
    public bool m_LoadMenuWhenStartGame;
    public bool m_LoadTour;
    internal static TournamentData Saves;
    internal static CGameSys.CIniEntry IniEntry;
    internal static bool PendingStart;
    internal static bool SaveLoaded;
    /// <summary>
    /// Slot kinds indexed by slot number. The constructor fills twenty entries, all default except
    /// index 13, which starts Active.
    /// </summary>
    internal SlotInfo.Kind[] Slots;
    internal static CCoachCenter CoachCenter;
    private static SlotInfo.Callback slotCallback;

    /// <summary>
    /// Starts with the default start mode and tour loading on, while m_LoadMenuWhenStartGame keeps
    /// its false default.
    /// </summary>
    internal CGame() {
        this.m_StartGame = CGame.StartMode.Default;
        this.m_LoadTour = true;
        this.Slots = new SlotInfo.Kind[]{default(SlotInfo.Kind), default(SlotInfo.Kind), default(SlotInfo.Kind), default(SlotInfo.Kind), default(SlotInfo.Kind), default(SlotInfo.Kind), default(SlotInfo.Kind), default(SlotInfo.Kind), default(SlotInfo.Kind), default(SlotInfo.Kind), default(SlotInfo.Kind), default(SlotInfo.Kind), default(SlotInfo.Kind), SlotInfo.Kind.Active, default(SlotInfo.Kind), default(SlotInfo.Kind), default(SlotInfo.Kind), default(SlotInfo.Kind), default(SlotInfo.Kind), default(SlotInfo.Kind)};
    }

    public override bool CanStart(int a = 0) {
        return true;
    }

    private void Start() {
        UnityEngine.Debug.Log((object)"Start - CGame");
        this.LoadIni("Tennis.ini");
        this.SetAppName("Tennis Elbow Manager");
    }

    internal void ClearSession() {
        Localizer.Reset();
        this.sessionData = null;
        this.ReleaseResources();
    }

    public override void ResetInput() {
        base.ResetInput();
        StringCache.fhx = -1;
    }

    /// <summary>
    /// Returns entry 0 of the recent save paths only when two conditions hold. The first is a gate:
    /// there is no save store, or the WT_Intern/InWT flag is set, or m_Initializing equals
    /// CGameSys.c.dnh. The second is a usable entry: Saves exists, entry 0 is non-null and the file
    /// is present. Every other case gives null. FileExists is passed true, so SaveStream.drl
    /// rethrows access errors other than a missing file or folder instead of answering false.
    /// </summary>
    internal static string GetCurrentSaveFile() {
        return ((object)Telemetry.SaveStore == null || Telemetry.SaveStore.GetBool("WT_Intern", "InWT", false) || CGameSys.m_Initializing == CGameSys.c.dnh) && (CGame.Saves != null && CGame.Saves.recentSavePaths[0] != null && SaveStream.FileExists(CGame.Saves.recentSavePaths[0], true)) ? CGame.Saves.recentSavePaths[0] : null;
    }

    public override void UpdateSaveFlag() {
        // SaveLoaded only ever gains true here: the OR keeps an earlier true even when no current
        // save file is found now.
        CGame.SaveLoaded |= CGame.GetCurrentSaveFile() != null;
        base.UpdateSaveFlag();
    }

    public override string GetSaveName() {
        return CGame.Saves.DescribeState();
    }

    internal void OnApplicationQuit() {
        // Quick-saves the tour to WT_Current.Sav on quit only when all of these hold: no new game
        // is being created, saving is not switched off, the data needs saving, the dev-mode check
        // passes, and UpdateSaveFlag never found a current save file.
        if (!Telemetry.SaveStore.GetBool("WT_Intern", "CreatingNewGame", false) && !Telemetry.SaveStore.GetBool("WT_Intern", "NoSave", false) && CGame.Saves.NeedsSave) {
            if (!CGameSys.m_pDevMode.cjv() || Localizer.hyh) {
                if (!CGame.SaveLoaded) {
                    CGame.Saves.SaveToFile("WT_Current.Sav", TournamentData.SaveMode.Quick);
                }
            }
        }
        // Runs whether or not the save happened, so the arrays are always cleared before the base
        // quit handling.
        CGame.Saves.ClearArrays();
        base.OnApplicationQuit();
    }

    internal string LoadCurrentSave() {
        // Remembers whether this call started the timer, so it is stopped at the end only in that
        // case and an already running timer keeps running.
        bool startedTimer = Telemetry.iba.StartIfStopped();
        double startTime = Telemetry.iba.dol();
        string result = null;
        CGame.Saves.Prepare();
        // SaveCorrupted acts as a crash guard. It is set and flushed before loading, then cleared
        // and flushed after. If Load never returns, the flag stays set, and the next call skips
        // the load and starts a new game instead.
        if (!Telemetry.SaveStore.GetBool("Game", "SaveCorrupted", false)) {
            Telemetry.SaveStore.SetBool("Game", "SaveCorrupted", true);
            Telemetry.SaveStore.Flush((string)null);
            CGame.Saves.Load("WT_Current.Sav", true);
            Telemetry.SaveStore.SetBool("Game", "SaveCorrupted", false);
            Telemetry.SaveStore.Flush((string)null);
            // A locked save is marked locked through SetLocked and reported to the caller as
            // "WT_Locked"; otherwise the result stays null.
            if (CGame.Saves.IsLocked) {
                CGame.Saves.SetLocked(true);
                result = "WT_Locked";
            }
        } else {
            UnityEngine.Debug.Log((object)"Info: last attempt to load the current saved game crashed ! Starting a new game instead\n");
            // In trial mode a stamp is stored under WT_Static/WTA before the new game starts.
            if (CGame.m_Trial) {
                Telemetry.SaveStore.SetDouble("WT_Static", "WTA", (double)Telemetry.GetStamp(2));
            }
            CGame.Saves.StartNew(TournamentData.ModeEvent.NewGame);
        }
        // The logged figure is the difference of the two dol() readings taken around the load or
        // the new game.
        UnityEngine.Debug.LogFormat("Time to init World Tour : {0:f1}ms", new object[]{(object)(Telemetry.iba.dol() - startTime)});
        if (startedTimer) {
            Telemetry.iba.Stop();
        }
        return result;
    }

    internal static string[] ExtraSaveKeys = new string[0];
    internal static int MaxSaveSlots = 7;
    internal static bool DebugMode = false;
    internal static bool SkipIntro = false;
    internal static string[] GameScreens = new string[]{"Game", "Win", "Lost", "Menu", "Menu_Ingame", "MatchEnd"};
    internal static string[] AchievementIds = new string[]{"NbAce_1", "NbAce_10", "NbAce_100", "NbAce_1000", "NbSeason_1", "NbSeason_2", "NbSeason_5", "NbSeason_10", "NbSeason_16", "NbMatchWT_1", "NbMatchWT_10", "NbMatchWT_100", "NbMatchWT_1000", "NbReturnWinner_1", "NbReturnWinner_10", "NbReturnWinner_100", "RunDistance_1", "RunDistance_10", "RunDistance_100", "ShoulderHeightAccWinnerFH_1", "ShoulderHeightAccWinnerFH_10", "ShoulderHeightAccWinnerFH_100", "Rank1_0", "Rank1_1", "Rank1_2", "Rank1_3", "Rank1_4", "Rank10", "Rank20", "Rank50", "Rank100", "Rank200", "Rank500", "GrandSlamNonYear", "GrandSlam", "GrandSlamCareer", "SaveBreakPointWithAce", "Save3BreakPointInSameGameWithAce", "Win6_0", "Lose6_0", "BeatNumber1", "WinTieBreak", "VolleyDropShotWinner", "WinMatchAfterSavingMatchPoint", "LongRally", "Modding", "TheCoach", "Tactician", "ATeam", "FullyStaffed", "WithTennisCourtView", "DanceWithTheStar", "AnOfferHeCantRefuse"};
    internal static string[] StatKeys = new string[]{"StatsVersion", "LastRunTime", "Difficulty", "Difficulty3D", "PlayTimeWin", "PlayTimeMac", "PlayTimeLinux", "NbAce", "NbSeason", "NbMatchWT", "GrandSlamFlag", "CareerScore", "NbReturnWinner", "RunDistance", "ShoulderHeightAccWinnerFH", "NbOnlineSingles", "NbOnlineDoublesVs", "NbOnlineDoublesCoop", "NbRealtTimeWorldTourMatchCoached", "NbRealtTimeWorldTourMatchPlayed"};
}
