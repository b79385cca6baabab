/*
 * Checks the keyboard commands by driving the game through the script runner. Each Run call takes
 * commands such as wait, key, hold and show, and the text from show holds lines such as "text ..."
 * and "button [...]". The keys cover the F1 help pause, the hint, sound, palette and cursor-speed
 * toggles, the game list, scene changes, and the left-handed and low-deck layouts. Where a key
 * changes a setting, the test boots the player a second time and reads the setting back.
 */
using UnityEngine;
using Xunit;

public class KeyCommandTests : TableTest
{
    static bool HelpShown => Object.FindObjectOfType<HelpBox>() != null;

    [Fact]
    public void F1PausesWithTheKeysAndResumes()
    {
        Player.Boot();
        string paused = Run("wait 10", "key F1", "show");
        // A time scale of 0 is the pause, and the second F1 brings it back to 1.
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("[D] draw three", paused);
        Assert.Contains("text press f1 to resume", paused);
        Run("key F1");
        Assert.Equal(1, Time.timeScale);
        Assert.False(HelpShown);
    }

    [Fact]
    public void TogglesSoundPaletteAndCursorSpeedSayWhatTheySet()
    {
        Player.Boot();
        Assert.Contains("text HINTS OFF", Run("wait 10", "key H", "show"));
        // The first S press turns sounds and music off, and the next turns sounds back on with
        // music still off. The reboot below reads this as Sound true and Music false.
        Assert.Contains("text SOUNDS OFF / MUSIC OFF", Run("key S", "show"));
        Assert.Contains("text SOUNDS ON / MUSIC OFF", Run("key S", "show"));
        // C switches the palette to EGA, which reads back after the reboot as palette 1.
        Assert.Contains("text EGA", Run("key C", "show"));
        // Holding the up arrow for one second raises the cursor speed to 23.0.
        Assert.Contains("text CURSOR SPEED: 23.0", Run("hold UpArrow 1", "show"));
        Player.Boot();
        Assert.False(Settings.CheckSettingBool(Settings.Setting.Hints));
        Assert.True(Settings.CheckSettingBool(Settings.Setting.Sound));
        Assert.False(Settings.CheckSettingBool(Settings.Setting.Music));
        Assert.Equal(1, Settings.CheckSetting(Settings.Setting.Pallette));
    }

    [Fact]
    public void TheGameListTurnsGamesOffAndOnAndKeepsTheMask()
    {
        Player.Boot();
        string list = Run("wait 10", "key M", "show");
        // F2 is the first game's key in the list, and each press switches that game between ON and
        // OFF.
        string first = GameAssets.Games.games[0].gameScene;
        Assert.Contains("[F2] " + first + " (  ON )", list);
        Assert.Contains("[F2] " + first + " ( OFF )", Run("key F2", "show"));
        Assert.Contains("[F1] Show/hide this screen", Run("key F1", "show"));
        Run("key F1");
        Assert.Equal(1, Time.timeScale);
        Player.Boot();
        Assert.Equal(first, GameAssets.Games.games[0].gameScene);
        // With the first game off, the mask is 1. OptionsTests turns off the second game and gets
        // 2, which fits one bit for each game that is off.
        Assert.Equal(1, Settings.CheckSetting(Settings.Setting.MinigameMask));
    }

    [Fact]
    public void SceneKeysGoToTheTitleAndToANewTable()
    {
        OpenTable();
        Card oldCard = Top(Columns[0]);
        Assert.Contains("button [START]", Run("key T", "wait 3", "show"));
        Run("key N", "wait 8");
        Assert.NotNull(Table);
        // Unity's == reports a destroyed object as null, so the card from the old table is gone.
        Assert.True(oldCard == null);
        // The table is dealt again, leaving 24 of the 52 cards in the draw pile.
        Assert.Equal(24, DrawPile.CardCount);
    }

    [Fact]
    public void LeftyAndLowDeckMoveTheSpotsAndSwitchTheGroups()
    {
        OpenTable();
        Transform rad = (Transform)Inspector.Get(Table, "radSpot"), deck = (Transform)Inspector.Get(Table, "deckSpot");
        Vector3 drawPile = DrawPile.transform.localPosition;
        Run("key L", "wait 0.5");
        // L moves the rad and deck spots to the left, puts the face-up pile where the draw pile
        // was, and shows the LayoutLeft group.
        Assert.Equal(-13, rad.localPosition.x, 3);
        Assert.Equal(-7.5f, deck.localPosition.x, 3);
        Assert.Equal(FaceUpPile.transform.localPosition, drawPile);
        Assert.True(GameObject.FindObjectOfType<LayoutHandler>().transform.Find("LayoutLeft").gameObject.activeSelf);
        Run("key B", "wait 0.5");
        // B then lowers the spots, and LayoutLeftLow replaces LayoutLeft.
        Assert.Equal(7.5f, rad.localPosition.y, 3);
        Assert.Equal(-7.5f, deck.localPosition.y, 3);
        Assert.True(GameObject.FindObjectOfType<LayoutHandler>().transform.Find("LayoutLeftLow").gameObject.activeSelf);
        Assert.False(GameObject.FindObjectOfType<LayoutHandler>().transform.Find("LayoutLeft").gameObject.activeSelf);
        // A new table puts the spots where the live toggles do: Lefty with LowDeck, then Lefty alone.
        (Vector3, Vector3) Spots() => (((Transform)Inspector.Get(Table, "radSpot")).localPosition, ((Transform)Inspector.Get(Table, "deckSpot")).localPosition);
        foreach (string toggle in new[] { "wait 0.5", "key B" })
        {
            Run(toggle, "wait 0.5");
            var live = Spots();
            Run("key N", "wait 8");
            // Assert.Equal on the tuples compares with Vector3.Equals, which is exact, so the new
            // table must put the spots in exactly the same place.
            Assert.Equal(live, Spots());
        }
    }
}
