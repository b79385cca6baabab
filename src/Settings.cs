/*
 * Keeps the game's numeric and string settings and play stats for the whole session in one
 * surviving instance, reached through static methods. The first Settings to wake loads two
 * dictionaries and the minigame order from binary files in the persistent data folder. It then
 * fills in a default for each missing numeric key and for the player name. Reads and writes go to
 * the in-memory dictionaries, and SaveOptions writes them back. The minigame order is written only
 * when it is shuffled. Stat increments also forward totals to SteamHandler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using TMPro;
using UnityEngine;

public class Settings : MonoBehaviour
{
    /// <summary>
    /// Every numeric setting is a float, and on/off settings use 1 and 0. The saved dictionary is
    /// keyed by these members, so reordering or inserting members changes which stored value each
    /// name reads.
    /// </summary>
    public enum Setting
    {
        Null,
        Flashing,
        Sound,
        Wins,
        Time,
        Games,
        Balls,
        Pallette,
        MouseSense,
        DrawThree,
        StickyMouse,
        Hints,
        DEPRECATED_webcam,
        MinigameMask,
        FirstTime,
        Music,
        Lefty,
        LowDeck,
        Robot,
        Peek,
        UnlockedCode,
        SK_Score,
        SK_MaxScore,
        BackButton,
        Ads,
        FreeGames,
        BuildId,
        LaunguageId,
        LaunguageSelected,
        ColorCycle,
    }

    /// <summary>
    /// Read from the instance with no null check, unlike the Check methods, so they need Settings
    /// to have woken.
    /// </summary>
    public static string UpdateMessage => __instance.updateMessage;
    public static int BuildId => __instance.buildId;

    public enum StringSetting
    {
        Null,
        PlayerName,
    }
    private const string SETTINGS_FILE = "sradsol.rad";
    private const string STRING_SETTINGS_FILE = "sradsol.srad";
    private const string GAMES_SETTINGS_FILE = "sradsol01.games";
    /// <summary>
    /// The first Settings to run Awake; later copies destroy themselves.
    /// </summary>
    private static Settings __instance;

    private Dictionary<Setting, float> settingLookup;

    private Dictionary<StringSetting, string> stringLookup;

    [SerializeField] private Language[] languages = null;
    [SerializeField] private MiniGames games = null;

    [SerializeField] private int buildId = 0;
    [SerializeField, Multiline] private string updateMessage = "";

    public delegate void GameSettingChangeHandler(Setting s);
    public static event GameSettingChangeHandler OnGameSettingChange;

    /// <summary>
    /// Lets deserialisation create only primitives, strings, enums, the saved game order's entries,
    /// and generic collection types from the core library, or arrays of these. Any other type
    /// throws SerializationException.
    /// </summary>
    private sealed class SaveDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Rebuilds the assembly-qualified name from the two parts in the stream. A name that
            // resolves to no type gives null and is rejected like a disallowed type.
            Type t = Type.GetType(typeName + ", " + assemblyName);
            if (t == null || !IsAllowed(t))
            {
                throw new SerializationException("Unexpected type in save data: " + typeName);
            }
            return t;
        }

        private static bool IsAllowed(Type t)
        {
            // Arrays are judged by their element type, so MiniGames.MiniGame[] passes.
            if (t.IsArray)
            {
                return IsAllowed(t.GetElementType());
            }
            // A generic type passes only if every type argument passes and its open definition is
            // a core-library collection: Dictionary<Setting, float> passes through Setting (enum),
            // float (primitive) and Dictionary<,>.
            if (t.IsGenericType)
            {
                foreach (Type arg in t.GetGenericArguments())
                {
                    if (!IsAllowed(arg))
                    {
                        return false;
                    }
                }
                t = t.GetGenericTypeDefinition();
            }
            return t.IsPrimitive || t == typeof(string) || t.IsEnum || t == typeof(MiniGames.MiniGame)
                || (t.Namespace == "System.Collections.Generic" && t.Assembly == typeof(object).Assembly);
        }
    }

    private void Awake()
    {
        // Only the first instance loads and survives scene loads; a duplicate is destroyed before
        // it touches any state.
        if (__instance == null)
        {
            DontDestroyOnLoad(gameObject);
            __instance = this;
            // Loading comes before the defaults so saved values win, and a save that lacks a newer
            // key still gets that key's default.
            loadOptions();
            // With no settings file, or one that failed to load, a fresh dictionary gets
            // ColorCycle 1 here. The later ColorCycle check then leaves it alone, so new players
            // start with 1 while an older save missing the key gets 0.
            if (settingLookup == null)
            {
                settingLookup = new Dictionary<Setting, float>();
                settingLookup[Setting.ColorCycle] = 1;
            }
            // Each missing key gets its default; a key read through CheckSetting or
            // CheckSettingBool needs one here, since a missing key throws on lookup.
            if (!settingLookup.ContainsKey(Setting.Flashing))
            {
                settingLookup[Setting.Flashing] = 1;
            }
            if (!settingLookup.ContainsKey(Setting.Sound))
            {
                settingLookup[Setting.Sound] = 1;
            }
            if (!settingLookup.ContainsKey(Setting.Music))
            {
                settingLookup[Setting.Music] = 1;
            }
            if (!settingLookup.ContainsKey(Setting.Wins))
            {
                settingLookup[Setting.Wins] = 0;
            }
            if (!settingLookup.ContainsKey(Setting.Time))
            {
                settingLookup[Setting.Time] = 0;
            }
            if (!settingLookup.ContainsKey(Setting.Games))
            {
                settingLookup[Setting.Games] = 0;
            }
            if (!settingLookup.ContainsKey(Setting.Balls))
            {
                settingLookup[Setting.Balls] = 0;
            }
            if (!settingLookup.ContainsKey(Setting.Pallette))
            {
                settingLookup[Setting.Pallette] = 0;
            }
            if (!settingLookup.ContainsKey(Setting.MouseSense))
            {
                settingLookup[Setting.MouseSense] = 20;
            }
            if (!settingLookup.ContainsKey(Setting.DrawThree))
            {
                settingLookup[Setting.DrawThree] = 1;
            }
            if (!settingLookup.ContainsKey(Setting.StickyMouse))
            {
                settingLookup[Setting.StickyMouse] = 0;
            }
            if (!settingLookup.ContainsKey(Setting.Hints))
            {
                settingLookup[Setting.Hints] = 1;
            }
            if (!settingLookup.ContainsKey(Setting.DEPRECATED_webcam))
            {
                settingLookup[Setting.DEPRECATED_webcam] = 0;
            }
            if (!settingLookup.ContainsKey(Setting.MinigameMask))
            {
                settingLookup[Setting.MinigameMask] = 0;
            }
            if (!settingLookup.ContainsKey(Setting.FirstTime))
            {
                settingLookup[Setting.FirstTime] = 0;
            }
            if (!settingLookup.ContainsKey(Setting.Lefty))
            {
                settingLookup[Setting.Lefty] = 0;
            }
            if (!settingLookup.ContainsKey(Setting.LowDeck))
            {
                settingLookup[Setting.LowDeck] = 0;
            }
            if (!settingLookup.ContainsKey(Setting.Robot))
            {
                settingLookup[Setting.Robot] = 1;
            }
            if (!settingLookup.ContainsKey(Setting.Peek))
            {
                settingLookup[Setting.Peek] = 1;
            }
            if (!settingLookup.ContainsKey(Setting.UnlockedCode))
            {
                settingLookup[Setting.UnlockedCode] = 0;
            }
            if (!settingLookup.ContainsKey(Setting.SK_Score))
            {
                settingLookup[Setting.SK_Score] = 0;
            }
            if (!settingLookup.ContainsKey(Setting.SK_MaxScore))
            {
                settingLookup[Setting.SK_MaxScore] = 0;
            }
            if (!settingLookup.ContainsKey(Setting.BackButton))
            {
                settingLookup[Setting.BackButton] = 1;
            }
            if (!settingLookup.ContainsKey(Setting.Ads))
            {
                settingLookup[Setting.Ads] = 1;
            }
            if (!settingLookup.ContainsKey(Setting.FreeGames))
            {
                // Three free games to start; each IncrementStat on Wins takes one away, stopping
                // at 0.
                settingLookup[Setting.FreeGames] = 3;
            }
            if (!settingLookup.ContainsKey(Setting.BuildId))
            {
                settingLookup[Setting.BuildId] = 0;
            }
            if (!settingLookup.ContainsKey(Setting.LaunguageId))
            {
                // Index into languages, wrapped by the array length in CurrentLanguage.
                settingLookup[Setting.LaunguageId] = 1;
            }
            if (!settingLookup.ContainsKey(Setting.LaunguageSelected))
            {
                settingLookup[Setting.LaunguageSelected] = 0;
            }
            if (!settingLookup.ContainsKey(Setting.ColorCycle))
            {
                settingLookup[Setting.ColorCycle] = 0;
            }

            if (stringLookup == null)
            {
                stringLookup = new Dictionary<StringSetting, string>();
            }

            // PlayerName is the only string key given a default, so CheckString on any other key
            // throws until it is set.
            if (!stringLookup.ContainsKey(StringSetting.PlayerName))
            {
                stringLookup[StringSetting.PlayerName] = "FRIEND";
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Sends the stats that IncrementStat sends and stores them.
    /// </summary>
    internal static void SynchStats()
    {
        // SuperQuit is games minus wins: 10 games and 4 wins send 6.
        SteamHandler.setStat("SuperTime", __instance.settingLookup[Setting.Time]);
        SteamHandler.setStat("SuperWins", Mathf.RoundToInt(__instance.settingLookup[Setting.Wins]));
        SteamHandler.setStat("SuperQuit", Mathf.RoundToInt(__instance.settingLookup[Setting.Games] - __instance.settingLookup[Setting.Wins]));
        SteamHandler.storeStats();
    }

    public static void SaveOptions()
    {
        if (__instance != null)
        {
            // Writes only the numeric and string dictionaries, replacing each file; nothing is
            // written without an instance.
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Create(Application.persistentDataPath + Path.DirectorySeparatorChar + SETTINGS_FILE);
            bf.Serialize(file, __instance.settingLookup);
            file.Close();
            bf = new BinaryFormatter();
            file = File.Create(Application.persistentDataPath + Path.DirectorySeparatorChar + STRING_SETTINGS_FILE);
            bf.Serialize(file, __instance.stringLookup);
            file.Close();
        }
    }

    /// <summary>
    /// A file that fails to deserialise is skipped, so Awake fills in the defaults.
    /// </summary>
    private static void loadOptions()
    {
        if (__instance != null)
        {
            // Each file is read in its own try, so a bad settings file leaves settingLookup as it
            // was (null on first load) while the string file still loads.
            string path = Application.persistentDataPath + Path.DirectorySeparatorChar + SETTINGS_FILE;
            if (File.Exists(path))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new SaveDataBinder();
                FileStream file = File.Open(path, FileMode.Open);
                try
                {
                    __instance.settingLookup = (Dictionary<Setting, float>)bf.Deserialize(file);
                }
                catch
                {
                    Debug.LogWarning("Failed to deserialize settings");
                }
                file.Close();
            }

            path = Application.persistentDataPath + Path.DirectorySeparatorChar + STRING_SETTINGS_FILE;
            if (File.Exists(path))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new SaveDataBinder();
                FileStream file = File.Open(path, FileMode.Open);
                try
                {
                    __instance.stringLookup = (Dictionary<StringSetting, string>)bf.Deserialize(file);
                }
                catch
                {
                    Debug.LogWarning("Failed to deserialize string settings");
                }
                file.Close();
            }

            // The saved minigame order replaces the asset's array only when it passes SanityCheck;
            // a missing, unreadable or mismatched file is replaced by a new shuffle.
            path = Application.persistentDataPath + Path.DirectorySeparatorChar + GAMES_SETTINGS_FILE;
            if (File.Exists(path))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new SaveDataBinder();
                FileStream file = File.Open(path, FileMode.Open);
                MiniGames.MiniGame[] games = null;
                try
                {
                    games = (MiniGames.MiniGame[])bf.Deserialize(file);
                }
                catch
                {
                    Debug.LogWarning("Failed to deserialize shuffled games list");
                }
                file.Close();
                if (games != null && SanityCheck(games))
                {
                    __instance.games.games = games;
                }
                else
                {
                    shuffleGameList(path);
                }
            }
            else
            {
                shuffleGameList(path);
            }
        }
    }

    private static bool SanityCheck(MiniGames.MiniGame[] games)
    {
        // Accepts a saved order only when it has as many entries as the asset array and each entry
        // is found in it. Only membership is tested, so a saved [A, A, B] against assets [A, B, C]
        // passes.
        if (games.Length == __instance.games.games.Length)
        {
            bool checks = true;
            List<MiniGames.MiniGame> assetGames = new List<MiniGames.MiniGame>(__instance.games.games);
            for (int i = 0; i < games.Length; i++)
            {
                checks = checks && assetGames.Contains(games[i]);
            }
            return checks;
        }
        else
        {
            return false;
        }
    }

    private static void shuffleGameList(string path)
    {
        List<MiniGames.MiniGame> miniGames = new List<MiniGames.MiniGame>();
        List<MiniGames.MiniGame> orderGames = new List<MiniGames.MiniGame>();
        miniGames.AddRange(__instance.games.games);
        // Draws a random remaining entry and removes it until none are left, so any order of the
        // asset array can come out. Random.Range with ints excludes the upper bound, keeping rand
        // within 0 to Count-1.
        while (miniGames.Count > 0)
        {
            int rand = UnityEngine.Random.Range(0, miniGames.Count);
            orderGames.Add(miniGames[rand]);
            miniGames.RemoveAt(rand);
        }
        __instance.games.games = orderGames.ToArray();
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(path);
        bf.Serialize(file, __instance.games.games);
        file.Close();

        // A new order clears MinigameMask. During loadOptions this runs after the numeric settings
        // are read, so a loaded mask is reset. With no settings file the dictionary is still null
        // here, and Awake's default of 0 applies.
        if (__instance.settingLookup != null)
        {
            __instance.settingLookup[Setting.MinigameMask] = 0;
        }
    }

    public static bool CheckSettingBool(Setting s)
    {
        // Any nonzero value reads as true; without an instance the answer is false.
        return __instance && __instance.settingLookup[s] != 0;
    }

    public static float CheckSetting(Setting s)
    {
        return __instance ? __instance.settingLookup[s] : 0;
    }

    public static Language CurrentLanguage()
    {
        // The stored id is truncated to an int and wrapped: with three languages, id 4 picks index
        // 1.
        return __instance ? __instance.languages[(int)__instance.settingLookup[Setting.LaunguageId] % __instance.languages.Length] : null;
    }

    public static Language[] Languages()
    {
        return __instance ? __instance.languages : null;
    }

    public static void SetSetting(Setting s, bool value)
    {
        // true is stored as 1, false as 0.
        SetSetting(s, value ? 1 : 0);
    }

    public static void SetSetting(Setting s, float value)
    {
        if (__instance)
        {
            // Updates the dictionary and raises OnGameSettingChange, but writes no file;
            // SaveOptions is needed to persist it. Without an instance nothing happens and no
            // event fires.
            __instance.settingLookup[s] = value;
            if (OnGameSettingChange != null)
            {
                OnGameSettingChange(s);
            }
        }
    }

    public static void IncrementStat(Setting s, float value = 1)
    {
        // No instance check here, and the key must already exist, which Awake's defaults ensure
        // for each stat key.
        __instance.settingLookup[s] += value;
        if (s == Setting.Time)
        {
            float time = __instance.settingLookup[Setting.Time];
            SteamHandler.setStat("SuperTime", time);
            SteamHandler.storeStats();
            // The running time total is multiplied by 3600 and rounded for the score: 1.5 sends
            // 5400.
            SteamHandler.pushHighScore(Mathf.RoundToInt(time * 3600), "SuperTime");
        }
        if (s == Setting.Wins)
        {
            // Each win spends a free game, floored at 0: 1 becomes 0 and 0 stays 0.
            __instance.settingLookup[Setting.FreeGames] = Mathf.Max(0, __instance.settingLookup[Setting.FreeGames] - 1);
            int wins = Mathf.RoundToInt(__instance.settingLookup[Setting.Wins]);
            int losses = Mathf.RoundToInt(__instance.settingLookup[Setting.Games] - __instance.settingLookup[Setting.Wins]);
            SteamHandler.setStat("SuperWins", wins);
            SteamHandler.setStat("SuperQuit", losses);
            SteamHandler.storeStats();
            SteamHandler.pushHighScore(losses, "SuperQuit");

            // The wins score is pushed only once SteamHandler raises OnLeaderboardUpdated, after
            // the quit score. The handler unsubscribes itself, so it runs once.
            SteamHandler.OnLeaderboardUpdated += SteamHandler_OnLeaderboardUpdated;
        }
    }

    private static void SteamHandler_OnLeaderboardUpdated()
    {
        SteamHandler.pushHighScore(Mathf.RoundToInt(__instance.settingLookup[Setting.Wins]), "SuperWins");
        SteamHandler.OnLeaderboardUpdated -= SteamHandler_OnLeaderboardUpdated;
    }

    public static string CheckString(StringSetting s)
    {
        return __instance ? __instance.stringLookup[s] : string.Empty;
    }

    public static void SetString(StringSetting s, string value)
    {
        // Like SetSetting it writes no file, but it raises no change event.
        if (__instance)
        {
            __instance.stringLookup[s] = value;
        }
    }
}
