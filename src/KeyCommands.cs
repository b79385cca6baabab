/*
 * Turns keyboard input into menu actions at two levels. At level 0, F1 pauses, each KeyCommand
 * entry dispatches on its first set field, and the arrow keys tune MouseSense; a MinigameMask
 * command switches to level 1, where F1 goes back and F2 to F12 toggle bits of the MinigameMask
 * setting. Setting changes are saved at once and mostly reported through navigator.Message, and
 * OnModeChange is raised whenever the level or the mask changes. GetOptions builds help lines for
 * the current level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// One shortcut set up in the inspector; which of Setting, Scene, SceneModal or SceneTopLevel acts
/// is decided by the order of checks in TopLevelUpdate, while Description feeds the help line and
/// Message the toggle report.
/// </summary>
[System.Serializable]
public class KeyCommand
{
    public KeyCode Key;
    public string Scene = string.Empty;
    public Settings.Setting Setting;
    public string SceneModal = string.Empty;
    public string SceneTopLevel = string.Empty;
    public string Description = string.Empty;
    public string Message = string.Empty;
}

public class KeyCommands : MonoBehaviour
{
    public delegate void ModeChangeEvent();
    public static event ModeChangeEvent OnModeChange;
    public delegate void AutomateEvent();
    public static event AutomateEvent OnAutomate;
    public static event AutomateEvent OnQuitMini;

    [SerializeField]
    private MiniGames games;
    private Navigator navigator;
    private CGACamera CGACam;
    public KeyCommand[] commands;
    /// <summary>
    /// 0 is the top level and any other value the game list; only the MinigameMask command sets 1
    /// and F1 there sets 0 again.
    /// </summary>
    private int level;
    
    // Use this for initialization
    void Awake()
    {
        navigator = GetComponent<Navigator>();
        CGACam = Camera.main.GetComponent<CGACamera>();
    }

    void Update()
    {
        // Only one level is read per frame, so the F1 that leaves the game list does not also
        // pause in that frame.
        if (level == 0)
            TopLevelUpdate();
        else
            GameLevelUpdate();
    }

    private void GameLevelUpdate()
    {
        if (Input.GetKeyUp(KeyCode.F1))
        {
            level = 0;

            if (OnModeChange != null)
            {
                OnModeChange();
            }
        }

        if(Input.GetKeyUp(KeyCode.F2))
        {
            // Fn toggles game n - 2, matching the labels written by GetGamesOptions.
            ToggleGame(0);
        }

        if (Input.GetKeyUp(KeyCode.F3))
        {
            ToggleGame(1);
        }

        if (Input.GetKeyUp(KeyCode.F4))
        {
            ToggleGame(2);
        }

        if (Input.GetKeyUp(KeyCode.F5))
        {
            ToggleGame(3);
        }

        if (Input.GetKeyUp(KeyCode.F6))
        {
            ToggleGame(4);
        }

        if (Input.GetKeyUp(KeyCode.F7))
        {
            ToggleGame(5);
        }

        if (Input.GetKeyUp(KeyCode.F8))
        {
            ToggleGame(6);
        }

        if (Input.GetKeyUp(KeyCode.F9))
        {
            ToggleGame(7);
        }

        if (Input.GetKeyUp(KeyCode.F10))
        {
            ToggleGame(8);
        }

        if (Input.GetKeyUp(KeyCode.F11))
        {
            ToggleGame(9);
        }

        if (Input.GetKeyUp(KeyCode.F12))
        {
            ToggleGame(10);
        }
    }

    public void ToggleGame (int v)
    {
        // Indexes at or beyond the available game count are ignored. Otherwise the bit for game v
        // is flipped: mask 5 (binary 101) with v = 2 becomes 5 ^ 4 = 1.
        if (v < games.GetMaxGamesAvailable())
        {
            Settings.SetSetting(Settings.Setting.MinigameMask, Mathf.RoundToInt(Settings.CheckSetting(Settings.Setting.MinigameMask)) ^ (1 << v));
            Settings.SaveOptions();

            if (OnModeChange != null)
            {
                OnModeChange();
            }
        }
    }

    private void TopLevelUpdate ()
    {
        // F1 pauses, and a second press resumes.
        if (Input.GetKeyUp(KeyCode.F1))
        {
            navigator.Pause();
        }

        for (int i = 0; i < commands.Length; i++)
        {
            if (Input.GetKeyUp(commands[i].Key))
            {
                // The first matching case wins, in this order: Pallette, MinigameMask, Sound, any
                // other non-Null setting as an on/off toggle, then Scene, SceneModal and
                // SceneTopLevel; an entry with none set does nothing.
                if (commands[i].Setting == Settings.Setting.Pallette) 
                { SettingPalette();  }
                else if (commands[i].Setting == Settings.Setting.MinigameMask) 
                {
                    level = 1;

                    // Pauses only while time is running, so entering the game list leaves an
                    // already paused game paused.
                    if (Time.timeScale > 0)
                    {
                        navigator.Pause();
                    }

                    if (OnModeChange != null)
                    {
                        OnModeChange();
                    }
                } 
                else if (commands[i].Setting == Settings.Setting.Sound) 
                { 
                    SettingSound(); 
                }
                else if (commands[i].Setting != Settings.Setting.Null) 
                { 
                    SettingToggleSetting(i); 
                }
                else if (commands[i].Scene.Length > 0) 
                { 
                    SettingNav(commands[i].Scene); 
                }
                else if (commands[i].SceneModal.Length > 0) 
                { 
                    SettingNavModal(i); 
                } 
                else if (commands[i].SceneTopLevel.Length > 0)
                { 
                    SettingNavTop(i); 
                }
            }
        }

        if (Input.GetKey(KeyCode.UpArrow))
        {
            // Unscaled time lets the speed change while paused; holding for half a second changes
            // it by 1.5, and no bound is applied here.
            Settings.SetSetting(Settings.Setting.MouseSense, ( Settings.CheckSetting(Settings.Setting.MouseSense) + Time.unscaledDeltaTime * 3));
            navigator.Message("CURSOR SPEED: " + Settings.CheckSetting(Settings.Setting.MouseSense).ToString("0.0"));
        }

        if (Input.GetKey(KeyCode.DownArrow))
        {
            Settings.SetSetting(Settings.Setting.MouseSense, (Settings.CheckSetting(Settings.Setting.MouseSense) - Time.unscaledDeltaTime * 3));
            navigator.Message("CURSOR SPEED: " + Settings.CheckSetting(Settings.Setting.MouseSense).ToString("0.0"));
        }
    }
    
    public void SettingNavTop(int i)
    {
        // Time.timeScale survives a scene load, so it is reset first so that the new scene doesn't
        // start frozen.
        Time.timeScale = 1; //just in case; 
        SceneManager.LoadScene(commands [i].SceneTopLevel);
    }
    
    public void SettingNavModal(int i)
    {
        navigator.DisplayModal(commands[i].SceneModal);
    }
    
    public void SettingNav (string Scene)
    {
        print (Scene);
        navigator.Navigate(Scene);
    }

    public void SettingQuit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Each static event is raised only when something is subscribed to it.
    /// </summary>
    public void RequestAutomate()
    {
        if (KeyCommands.OnAutomate != null)
        {
            OnAutomate();
        }
    }

    public void RequestQuitMini()
    {
        if (KeyCommands.OnQuitMini != null)
        {
            KeyCommands.OnQuitMini();
        }
    }

    public void SettingToggleSetting (int i)
    {
        Settings.SetSetting(commands[i].Setting, !Settings.CheckSettingBool(commands[i].Setting));
        Settings.SaveOptions();
        navigator.Message(commands[i].Message + " " + (Settings.CheckSettingBool(commands[i].Setting) ? "ON" : "OFF"));
    }

    /// <summary>
    /// Steps through four states: both on, both off, sound only, music only, then back to both on.
    /// </summary>
    public void SettingSound()
    {
        if (Settings.CheckSettingBool(Settings.Setting.Sound) && Settings.CheckSettingBool(Settings.Setting.Music))
        {
            Settings.SetSetting(Settings.Setting.Sound, false);
            Settings.SetSetting(Settings.Setting.Music, false);
            Settings.SaveOptions();
        }
        else if (!Settings.CheckSettingBool(Settings.Setting.Sound) && !Settings.CheckSettingBool(Settings.Setting.Music))
        {
            Settings.SetSetting(Settings.Setting.Sound, true);
            Settings.SetSetting(Settings.Setting.Music, false);
            Settings.SaveOptions();
        }
        else if (Settings.CheckSettingBool(Settings.Setting.Sound) && !Settings.CheckSettingBool(Settings.Setting.Music))
        {
            Settings.SetSetting(Settings.Setting.Sound, false);
            Settings.SetSetting(Settings.Setting.Music, true);
            Settings.SaveOptions();
        }
        else //None
        {
            Settings.SetSetting(Settings.Setting.Sound, true);
            Settings.SetSetting(Settings.Setting.Music, true);
            Settings.SaveOptions();
        }

        navigator.Message("SOUNDS " + (Settings.CheckSettingBool(Settings.Setting.Sound) ? "ON" : "OFF") + "\n" +
            "MUSIC " + (Settings.CheckSettingBool(Settings.Setting.Music) ? "ON" : "OFF"));
    }

    /// <summary>
    /// Cycles LowDeck and Lefty the same way: both on, neither, LowDeck only, Lefty only, then both
    /// again.
    /// </summary>
    public void SettingPosition()
    {
        if (Settings.CheckSettingBool(Settings.Setting.LowDeck) && Settings.CheckSettingBool(Settings.Setting.Lefty))
        {
            Settings.SetSetting(Settings.Setting.LowDeck, false);
            Settings.SetSetting(Settings.Setting.Lefty, false);
            Settings.SaveOptions();

        } else if (!Settings.CheckSettingBool(Settings.Setting.LowDeck) && !Settings.CheckSettingBool(Settings.Setting.Lefty))
        {
            Settings.SetSetting(Settings.Setting.LowDeck, true);
            Settings.SetSetting(Settings.Setting.Lefty, false);
            Settings.SaveOptions();

        }
        else if (Settings.CheckSettingBool(Settings.Setting.LowDeck) && !Settings.CheckSettingBool(Settings.Setting.Lefty))
        {
            Settings.SetSetting(Settings.Setting.LowDeck, false);
            Settings.SetSetting(Settings.Setting.Lefty,  true);
            Settings.SaveOptions();

        }
        else //None
        {
            Settings.SetSetting(Settings.Setting.LowDeck, true);
            Settings.SetSetting(Settings.Setting.Lefty,  true);
            Settings.SaveOptions();

        }

        navigator.Message("TABLE LAYOUT:" + "\n" +
            (Settings.CheckSettingBool(Settings.Setting.Lefty) ? "LEFT" : "RIGHT") + " " + (Settings.CheckSettingBool(Settings.Setting.LowDeck) ? "BOTTOM" : "TOP"));
    }

    public void SettingPalette()
    {
        // Wraps to 0 after the last palette, so with PalletteCount 4 palette 3 becomes 0; the
        // stored float is floored first.
        int newPalette = Mathf.FloorToInt(Settings.CheckSetting(Settings.Setting.Pallette) + 1) % CGACamera.PalletteCount;
        Settings.SetSetting(Settings.Setting.Pallette, newPalette);
        Settings.SaveOptions();
        navigator.Message(CGACam.SetPallette(newPalette).PalletteName);
    }

    /// <summary>
    /// Level 1 returns the game list; otherwise an F1 line, one line per command labelled with its
    /// KeyCode name, and a line for the arrow keys.
    /// </summary>
    public string[] GetOptions ()
    {
        if (level == 1) { return GetGamesOptions(); }
       
        List<string> options = new List<string>();
        
        options.Add("[F1] Show/hide this screen");
        for (int i = 0; i < commands.Length; i++)
        {
            options.Add("["+commands[i].Key.ToString()+"] " + commands[i].Description);
        }
        options.Add("[up/ down]  set ____ speed");
        return options.ToArray();
    }

    private string[] GetGamesOptions ()
    {
        List<string> options = new List<string>();

        for (int i = 0; i < games.GetMaxGamesAvailable(); i++)
        {
            options.Add("[F" + (i+2).ToString() + "] " + games.games[i].gameScene + CheckGameBit(i));
        }

        options.Add("\n[f1]  GO BACK");
        
        return options.ToArray();
    }

    private string CheckGameBit (int i)
    {
        // A set bit means the game is switched off, so mask 1 shows game 0 as OFF and every other
        // game as ON.
        if (((Mathf.RoundToInt(Settings.CheckSetting(Settings.Setting.MinigameMask)) >> i) & 1) != 0)
        {
            return " ( OFF )";
        }
        else
        {
            return " (  ON )";
        }
    }
}
