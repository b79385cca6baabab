/*
 * Each test writes save files straight into DataDir, boots the Player and then reads Settings, so
 * each test checks how loading deals with what is on disk. The tests cover a partial save, a fresh
 * install, an object of the wrong type, files cut short and a games list that is too short.
 * Defaults are FreeGames 3 and the name FRIEND in every case where nothing usable was loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

public class SettingsTests : GameTest
{
    /// <summary>
    /// Serializes any object graph with BinaryFormatter under the given name, replacing a file of
    /// that name if one exists, so a test can put any content where the game looks for its saves.
    /// </summary>
    void WriteSave(string file, object data)
    {
        using FileStream f = File.Create(Path.Combine(DataDir, file));
        new BinaryFormatter().Serialize(f, data);
    }

    [Fact]
    public void SavedValuesComeBackAndMissingKeysGetDefaults()
    {
        // A save from an older build that knew only Wins.
        WriteSave("sradsol.rad", new Dictionary<Settings.Setting, float> { { Settings.Setting.Wins, 4 } });
        Player.Boot();
        Assert.Equal(4, Settings.CheckSetting(Settings.Setting.Wins));
        Assert.Equal(3, Settings.CheckSetting(Settings.Setting.FreeGames));
        // With a save present, ColorCycle stays at 0; the fresh install test below shows that it
        // is preset to on only when no save exists.
        Assert.Equal(0, Settings.CheckSetting(Settings.Setting.ColorCycle));
        Assert.Equal("FRIEND", Settings.CheckString(Settings.StringSetting.PlayerName));

        // Changes made after loading must survive SaveOptions and a second boot, while Wins keeps
        // the value of 4 from the first file.
        Settings.SetSetting(Settings.Setting.Hints, false);
        Settings.SetString(Settings.StringSetting.PlayerName, "ANN");
        Settings.SaveOptions();
        Player.Boot();

        Assert.False(Settings.CheckSettingBool(Settings.Setting.Hints));
        Assert.Equal("ANN", Settings.CheckString(Settings.StringSetting.PlayerName));
        Assert.Equal(4, Settings.CheckSetting(Settings.Setting.Wins));
    }

    [Fact]
    public void AFreshInstallPresetsColorCycleAndSavesAShuffledGameOrder()
    {
        Player.Boot();
        Assert.True(Settings.CheckSettingBool(Settings.Setting.ColorCycle));
        Assert.True(File.Exists(Path.Combine(DataDir, "sradsol01.games")));
        Assert.Equal(11, GameAssets.Games.games.Length);
    }

    [Serializable]
    public class Tripwire
    {
        public static bool Made;
        [OnDeserialized] void Done(StreamingContext c) => Made = true;
    }

    [Fact]
    public void ATypeTheBinderRefusesOrACutShortFileLeavesTheDefaults()
    {
        WriteSave("sradsol.rad", new Tripwire());
        Player.Boot();
        // Made staying false means the load refused the type before building it, and the settings
        // kept their defaults.
        Assert.False(Tripwire.Made);
        Assert.Equal(3, Settings.CheckSetting(Settings.Setting.FreeGames));

        Settings.IncrementStat(Settings.Setting.Wins, 4);
        Settings.SetString(Settings.StringSetting.PlayerName, "ANN");
        Settings.SaveOptions();
        foreach (string file in new[] { "sradsol.rad", "sradsol.srad" })
        {
            byte[] saved = File.ReadAllBytes(Path.Combine(DataDir, file));
            // Keeps the first half of each file, rounded down: a 201-byte file keeps its first 100
            // bytes.
            File.WriteAllBytes(Path.Combine(DataDir, file), saved[..(saved.Length / 2)]);
        }
        Player.Boot();
        Assert.Equal(0, Settings.CheckSetting(Settings.Setting.Wins));
        Assert.Equal("FRIEND", Settings.CheckString(Settings.StringSetting.PlayerName));
    }

    [Fact]
    public void AGamesFileThatFailsTheSanityCheckIsShuffledAnew()
    {
        // A list holding one game instead of eleven must be thrown away at boot and replaced by a
        // new shuffled list of all eleven.
        WriteSave("sradsol01.games", new[] { new MiniGames.MiniGame { gameName = Language.Label.GAME_MEMORY, gameScene = "Memory" } });
        Player.Boot();
        Assert.Equal(11, GameAssets.Games.games.Length);
    }
}
