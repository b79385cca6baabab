/*
 * Follows longer paths through the menus with TableTest's script runner: the setup console's
 * questions, the options screen, the free-game limit with its ad and store, and the leaderboard,
 * win screen, music and Steam overlay. Ads, purchases and leaderboard uploads answer on later
 * frames, so each step waits some seconds, or polls frame by frame, before checking. Results are
 * read from the shown text and from Settings. Several tests boot the player again to see that a
 * value was kept.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SetupTests : TableTest
{
    /// <summary>
    /// Types the answer, submits it and waits five seconds, then returns the shown text for the
    /// next assert.
    /// </summary>
    string Answer(string text) => Run("type " + text, "key Return", "wait 5", "show");

    [Fact]
    public void TheConsoleAsksConfirmsStoresEachStepThenLoadsMain()
    {
        Player.Boot();
        string first = Run("wait 10", "key U", "wait 10", "show");
        Assert.Equal("Setup", SceneManager.GetActiveScene().name);
        Assert.Contains("What is your name?", first);
        Assert.Contains("Your name is ANN? (Y/N)", Answer("ANN"));
        // The console keeps its earlier lines, so the counts grow. MAYBE and an empty answer each
        // ask the same question again, and NO goes back to asking the name.
        Assert.Equal(2, CountOf("Your name is ANN?", Answer("MAYBE")));
        Assert.Equal(3, CountOf("Your name is ANN?", Answer("")));
        Assert.Equal(2, CountOf("What is your name?", Answer("NO")));
        Answer("BOB");
        Assert.Contains("Great!", Answer("YES"));
        CGACamera cam = Camera.main.GetComponent<CGACamera>();
        // Answering Y here sets the camera's shift speed to 40 within 0.2 seconds.
        Run("type Y", "key Return", "wait 0.2");
        Assert.Equal(40, cam.ShiftSpeed);
        Assert.Contains("Got it!", Run("wait 5", "show"));
        Assert.Contains("No problem!", Answer("N"));
        // After the N answer, the Sound setting is off.
        Assert.False(Settings.CheckSettingBool(Settings.Setting.Sound));
        Assert.True(Object.FindObjectOfType<SetUp>().transform.parent == null && GameObject.FindObjectsOfType<TMPro.TMP_Text>().Any(t => t.text.Contains("[0]")));
        Answer("");
        // An empty answer and one more Return finish the console and load Main. The name BOB is
        // still there after the reboot below.
        Run("key Return", "wait 2");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Assert.Equal("BOB", Settings.CheckString(Settings.StringSetting.PlayerName));
        Player.Boot();
        Assert.True(Settings.CheckSettingBool(Settings.Setting.FirstTime));
        Assert.Equal("BOB", Settings.CheckString(Settings.StringSetting.PlayerName));
    }

    /// <summary>
    /// Counts non-overlapping copies by how much the text shrinks when they are removed. For
    /// example, "ab ab" with "ab" gives (5 - 1) / 2 = 2. The searched string must not be empty,
    /// because its length is the divisor.
    /// </summary>
    static int CountOf(string what, string text) => (text.Length - text.Replace(what, "").Length) / what.Length;
}

public class OptionsTests : TableTest
{
    [Fact]
    public void LanguagesGamesNameAndSettingsChangeFromTheOptions()
    {
        Player.Boot();
        string options = Run("wait 10", "key O", "wait 1", "press LANGUAGE", "press GAMES", "show");
        Assert.Contains("button [English YES]", options);
        Assert.Contains("button [Spanish NO]", options);
        Assert.Contains("text 0 wins / 0 defeats / 0.00 hours", options);
        // At the start, exactly three lines of the screen end in " ON]".
        Assert.Equal(3, options.Split('\n').Count(l => l.EndsWith(" ON]")));
        // Buttons are pressed by their shown label, so after a switch the next press uses the new
        // label, such as "English NO".
        string spanish = Run("press Spanish NO", "show");
        Assert.Contains("button [EMPEZAR]", spanish);
        Assert.Contains("button [English NO]", spanish);
        Assert.Contains("text 0 victorias / 0 derrotas / 0.00 horas", spanish);
        // English and the second game are copies of the lists' first buttons.
        Assert.Contains("button [START]", Run("press English NO", "show"));
        string second = Settings.CurrentLanguage().LookUp(GameAssets.Games.games[1].gameName);
        // Turning off the second game sets the mask to 2.
        Assert.Contains("button [" + second + " OFF]", Run("press " + second + " ON", "show"));
        Assert.Equal(2, Settings.CheckSetting(Settings.Setting.MinigameMask));

        // The name field takes codes. "unlock all minigames" sets UnlockedCode, and the next
        // entry, ANN, becomes the name. Below, "show me ads" turns Ads back on and leaves the name
        // as it was.
        Run("press Name", "type unlock all minigames", "key Return", "press Name", "type ANN", "key Return");
        Assert.True(Settings.CheckSettingBool(Settings.Setting.UnlockedCode));
        Assert.Contains("text HELLO ANN", Run("show"));
        Assert.Equal("ANN", Settings.CheckString(Settings.StringSetting.PlayerName));
        Settings.SetSetting(Settings.Setting.Ads, false);
        Run("press Name", "type show me ads", "key Return");
        Assert.True(Settings.CheckSettingBool(Settings.Setting.Ads));
        Assert.Equal("ANN", Settings.CheckString(Settings.StringSetting.PlayerName));
        Assert.Contains("text SOUNDS OFF / MUSIC OFF", Run("press SOUND", "show"));
        Assert.Contains("text TABLE LAYOUT: / RIGHT BOTTOM", Run("press LAYOUT", "show"));
        Assert.Contains("text HINTS OFF", Run("press HINTS", "show"));
        // The options screen keeps the game paused until CLOSE, and closing also removes the name
        // button.
        Assert.Equal(0, Time.timeScale);
        Run("press CLOSE", "wait 1");
        Assert.Equal(1, Time.timeScale);
        Assert.Null(Object.FindObjectOfType<NameSetButton>());
    }
}

public class AdsTests : TableTest
{
    /// <summary>
    /// Sets the free-game count to 0, so START opens no table; the ad and store tests start from
    /// this point.
    /// </summary>
    void OutOfFreeGames()
    {
        Player.Boot();
        Settings.SetSetting(Settings.Setting.FreeGames, 0);
        Run("wait 10", "press START", "wait 3");
        Assert.Null(Table);
    }

    [Fact]
    public void WatchingAnAdOpensTheTableWithTwoFreeGames()
    {
        OutOfFreeGames();
        // The ad runs for AdLength, five seconds, so eight seconds covers it and the table
        // opening; afterwards the free-game count reads 2.
        Run("press WATCH", "wait 8");
        Assert.NotNull(Table);
        Assert.Equal(2, Settings.CheckSetting(Settings.Setting.FreeGames));
    }

    [Fact]
    public void AnAdWithNoSceneWaitingGrantsTheFreeGamesAndLeavesTheTitleWorking()
    {
        Player.Boot();
        Run("wait 10", "press WATCH");
        // With no scene waiting, the grant comes only after the ad ends, so this polls up to 600
        // frames for the count to reach 2.
        for (int i = 0; i < 600 && Settings.CheckSetting(Settings.Setting.FreeGames) != 2; i++) Engine.RunFrames(1);
        Assert.Equal(2, Settings.CheckSetting(Settings.Setting.FreeGames));
        // The ad just shown is spent, so a tap before the next one loads counts down.
        Assert.Contains("skipping in / 30 SECONDS", Run("press WATCH", "show"));
        Run("press START", "wait 3");
        Assert.NotNull(Table);
    }

    [Fact]
    public void AnAdServiceThatFailsCountsDownThirtySecondsAndStillOpensTheTable()
    {
        // An empty game id makes Initialize report failure, so the title offers NO ADS. The static
        // id is set back in finally so that later tests get ads again.
        GameScenes.AdGameId = "";
        try
        {
            OutOfFreeGames();
            Assert.Contains("button [NO ADS]", Run("show"));
            Assert.Contains("skipping in / 30 SECONDS", Run("press NO ADS", "show"));
            // The countdown is 30 seconds: after 25 no table is open, and 8 more seconds (33 in
            // all) pass it.
            Run("wait 25");
            Assert.Null(Table);
            Run("wait 8");
            Assert.NotNull(Table);
        }
        finally { GameScenes.AdGameId = "5000001"; }
    }

    [Fact]
    public void TheStoreAnswersUnpaidUnlessATestApproves()
    {
        OutOfFreeGames();
        // The store declines the first purchase, so ads stay on and no table opens. Once purchases
        // are approved, buying turns ads off and opens the table.
        Run("press BUY", "wait 3");
        Assert.True(Settings.CheckSettingBool(Settings.Setting.Ads));
        Assert.Null(Table);
        UnityEngine.Purchasing.UnityPurchasing.ApprovePurchasesForTest(true);
        Run("press BUY", "wait 3");
        Assert.False(Settings.CheckSettingBool(Settings.Setting.Ads));
        Assert.NotNull(Table);
    }
}

public class SteamAndSoundTests : TableTest
{
    [Fact]
    public void TheLeaderboardShowsTheStatsThatSettingsSent()
    {
        Player.Boot();
        // Sends 3 games, 2 hours and 1 win. The third board shows 2 games, matching the stored
        // SuperQuit stat of 2, which fits games minus wins.
        Settings.IncrementStat(Settings.Setting.Games, 3);
        Settings.IncrementStat(Settings.Setting.Time, 2);
        Settings.IncrementStat(Settings.Setting.Wins, 1);
        string board = Run("wait 10", "key R", "wait 3", "show");
        Assert.Contains("text TIME PLAYED", board);
        Assert.Contains("text PLAYER ~ 2.00 hours", board);
        // Each board stays up for about six seconds, so each wait of 6 moves on to the next one.
        string next = Run("wait 6", "show");
        Assert.Contains("text GAMES WON", next);
        Assert.Contains("text PLAYER ~ 1 game", next);
        Assert.Contains("text PLAYER ~ 2 games", Run("wait 6", "show"));
        Assert.Equal(2, SteamManager.GetStoredStat("SuperQuit"));
    }

    [Fact]
    public void AWinNamesTheGameItUnlocksSpeaksAndPlaysMusicThatNavigatingFades()
    {
        OpenWinningTable();
        AudioSource[] channels = Object.FindObjectOfType<Audio>().GetComponentsInChildren<AudioSource>();
        Run("rclick", "wait 0.3");
        // The right click finishes the winning table, and at least one channel after the first is
        // playing 0.3 seconds later.
        Assert.Contains(channels.Skip(1), c => c.isPlaying);
        string win = "";
        // Polls every quarter second, at most 60 times (15 seconds), gathering shown text until
        // the unlock line appears.
        for (int i = 0; i < 60 && !win.Contains("UNLOCKED!"); i++) win += Run("wait 0.25", "show");
        string unlocked = Settings.CurrentLanguage().LookUp(GameAssets.Games.games[3].gameName);
        Assert.Contains("text " + unlocked + " UNLOCKED!", win);
        Assert.Contains("text Good job FRIEND", win);
        // channels[0] plays during the win screen and has stopped ten seconds later, when the
        // unlock line is gone too.
        Assert.True(channels[0].isPlaying);
        Run("wait 10");
        Assert.False(channels[0].isPlaying);
        Assert.DoesNotContain("UNLOCKED!", Run("show"));
    }

    [Fact]
    public void MusicPlaysItsPatternAndTheSoundSettingsSilenceTheirParts()
    {
        Player.Boot();
        Run("wait 12");
        Assert.Contains(Object.FindObjectsOfType<MusicGeneratorTrigger>(), t => t.Playback.isPlaying);
        // The first S press turns sounds and music off, which removes both the music generator and
        // the Audio object.
        Run("key S");
        Assert.Null(Object.FindObjectOfType<MusicGenerator>());
        Assert.Null(Object.FindObjectOfType<Audio>());
    }

    [Fact]
    public void TheSteamOverlayPausesAndResumes()
    {
        OpenTable();
        // Opening the overlay brings up the help screen and pauses, and closing it restores the
        // time scale.
        Assert.Contains("[F1] Show/hide this screen", Run("overlay open", "show"));
        Assert.Equal(0, Time.timeScale);
        Run("overlay close");
        Assert.Equal(1, Time.timeScale);
    }
}
