/*
 * Drives scene changes for the game: other scripts raise static events on Navigator, Card, Quote,
 * SteamHandler and KeyCommands, and the handlers here start coroutines that fade the CGA camera
 * out, unload and load scenes additively, set the new active scene and fade back in. One coroutine
 * slot, cr_nav, lets only one navigation or minigame transition run at a time, and requests that
 * arrive meanwhile are dropped rather than queued. Minigames load on top of the current table
 * scene, and its name is kept so CloseGame can make it active again. Pause, modal scenes and the
 * timed info message share the Paused and modal flags and Time.timeScale, and progress is
 * announced through the static events at the bottom.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using TMPro;

//This class handles the navigation between scenes
//It is isolated so that scenes are unaware of each other and this is the only script that handles loading and unloading of scenes

public class Navigation : MonoBehaviour
{
    [SerializeField] private CGACamera CGACam;

    /// <summary>
    /// False until the first Navigate finishes; while it is false, Navigate skips the fade-out and
    /// the unload of the active scene, so the first load has nothing to tear down.
    /// </summary>
    bool initialNavigationComplete = false;

    /// <summary>
    /// Holds the one running transition coroutine (Navigate, PlayGame or a fading CloseGame); each
    /// clears it as its last step, and callers start a new one only when it is null.
    /// </summary>
    Coroutine cr_nav = null;

    [SerializeField] private string titleScene;

    [SerializeField] private MiniGames games;

    [SerializeField] private HelpBox HelpDialog;

    [SerializeField] private TMP_Text InfoBox;

    KeyCommands keyCommands;

    /// <summary>
    /// The running setMessage coroutine, stopped before a new message starts so the newest text
    /// gets its full two seconds.
    /// </summary>
    Coroutine msgCr = null;

    /// <summary>
    /// Paused mirrors the last handlePause call; modal is true from a modal request until a close,
    /// navigation or game start clears it, and DoModal keeps its scene loaded while it stays true.
    /// </summary>
    bool Paused = false;
    bool modal = false;

    /// <summary>
    /// Name of the scene that was active when PlayGame began; CloseGame makes it active again after
    /// the minigame unloads.
    /// </summary>
    string tableScene;
    /// <summary>
    /// Set before the Quote scene loads and cleared by Quote.OnComplete; Start and PlayGame poll it
    /// each frame to know when to leave the quote.
    /// </summary>
    bool quoteScreen = false;
    /// <summary>
    /// Non-empty only while a minigame scene is loaded, so Navigate knows it must close the game
    /// before leaving.
    /// </summary>
    string gameScene = string.Empty;
    private void Awake()
    {
        keyCommands = GetComponent<KeyCommands>();
    }

    private void OnEnable()
    {
        // Each subscription here is mirrored in OnDisable; Card.OnReject reuses the message
        // handler, so a rejected card's text shows in the info box.
        Navigator.OnNavigate += OnNavigate;
        Navigator.OnMessage += Navigator_OnMessage;
        Card.OnReject += Navigator_OnMessage;
        Navigator.OnGame += Navigator_OnGame;
        Navigator.OnGameEnd += Navigator_OnGameEnd;

        Navigator.OnModal += Navigator_OnModal;
        Navigator.OnModalClose += Navigator_OnModalClose;

        Navigator.OnPause += Navigator_OnPause;
        SteamHandler.OnPaused += SteamHandler_OnPaused;

        Quote.OnComplete += Quote_OnComplete;

        KeyCommands.OnModeChange += KeyCommands_OnModeChange;
    }

    private void Quote_OnComplete()
    {
        quoteScreen = false;
    }

    /// <summary>
    /// Pause toggling is ignored while a modal is open, because DoModal holds its own pause and
    /// releases it when the modal closes.
    /// </summary>
    private void Navigator_OnPause() {
        if (!modal) handlePause(!Paused);
    }

    private void Navigator_OnModal(string scene)
    {
        // A second modal request while one is open is ignored rather than stacked.
        if (!modal)
        {
            modal = true;
            StartCoroutine(DoModal(scene));
        }
    }

    private void Navigator_OnModalClose()
    {
        modal = false;
    }

    /// <summary>
    /// Builds the list of eligible minigames from the MinigameMask setting and plays a random one
    /// unless another transition holds cr_nav; with none eligible it raises this class's OnGameEnd
    /// straight away.
    /// </summary>
    private void Navigator_OnGame()
    {
        modal = false;
        // Pick one of many minigames and go play it
        List<MiniGames.MiniGame> unlockedGames = new List<MiniGames.MiniGame>();
        for (int i = 0; i < games.GetMaxGamesAvailable(); i++)
        {
            // A set bit i excludes game i: with a mask of 5 (binary 101) and four games available,
            // only games 1 and 3 are added.
            if (((Mathf.RoundToInt(Settings.CheckSetting(Settings.Setting.MinigameMask)) >> i) & 1) == 0)
            {
                unlockedGames.Add(games.games[i]);
            }
        }
        
        if (unlockedGames.Count > 0)
        {
            if (cr_nav == null) cr_nav = StartCoroutine(PlayGame(unlockedGames[UnityEngine.Random.Range(0, unlockedGames.Count)]));
        }
        else
        {
            // Minigames are disabled, lets just submit our score and reload the table
            OnGameEnd?.Invoke();
        }
    }

    private void Navigator_OnGameEnd()
    {
        // The close request is dropped if another transition is already running.
        if (cr_nav == null) cr_nav = StartCoroutine(CloseGame());
    }

    private void Navigator_OnMessage(string s)
    {
        showMessage(s);
    }

    private void OnDisable()
    {
        Navigator.OnNavigate -= OnNavigate;
        Navigator.OnMessage -= Navigator_OnMessage;
        Card.OnReject -= Navigator_OnMessage;
        Navigator.OnGame -= Navigator_OnGame;
        Navigator.OnGameEnd -= Navigator_OnGameEnd;
        Navigator.OnModal -= Navigator_OnModal;
        Navigator.OnModalClose -= Navigator_OnModalClose;

        Navigator.OnPause -= Navigator_OnPause;
        SteamHandler.OnPaused -= SteamHandler_OnPaused;

        Quote.OnComplete -= Quote_OnComplete;

        KeyCommands.OnModeChange -= KeyCommands_OnModeChange;
    }

    private void KeyCommands_OnModeChange()
    {
        // Keeps the help dialog's option list in step with whatever keyCommands.GetOptions()
        // returns after a mode switch.
        HelpDialog.SetOptions(keyCommands.GetOptions());
    }

    // Navigate to the title scene on start
    IEnumerator Start()
    {
        CGACam.UnityCamera.clearFlags = CameraClearFlags.SolidColor;
        yield return null;

        Settings.SetSetting(Settings.Setting.FirstTime, true);

        if (!Settings.CheckSettingBool(Settings.Setting.FirstTime))
        {
            // Handle first time stuff, put language only screen up first, then handle ads/iap and sounds
            AsyncOperation ao = SceneManager.LoadSceneAsync("Setup");
            while (!ao.isDone)
            {
                yield return null;
            }
        }
        else
        {
            // Shows the Quote scene additively over this one, fades in, waits until Quote reports
            // completion, then fades out and unloads it before the first navigation to the title
            // scene.
            HelpDialog.SetOptions(keyCommands.GetOptions());
            quoteScreen = true;
            AsyncOperation ao = SceneManager.LoadSceneAsync("Quote", LoadSceneMode.Additive);
            while (!ao.isDone)
            {
                yield return null;
            }

            // Passes empty texts and 1 here; PlayGame passes a localized label, the game's name
            // and 2.
            OnQuoteGo?.Invoke(string.Empty, string.Empty, 1);

            yield return StartCoroutine(FadeIn(CameraClearFlags.Nothing));

            while (quoteScreen)
            {
                yield return null;
            }

            yield return StartCoroutine(FadeOut());
            ao = SceneManager.UnloadSceneAsync(SceneManager.GetSceneByName("Quote"), UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
            while (!ao.isDone)
            {
                yield return null;
            }

            // A spoken greeting is requested only once the Games setting exceeds 2.
            if (Settings.CheckSetting(Settings.Setting.Games) > 2)
            {
                OnTTS?.Invoke(string.Format("Welcome back {0}", Settings.CheckString(Settings.StringSetting.PlayerName)));
            }

            // If no navigation has finished yet, this Navigate loads the title scene without
            // fading out or unloading anything first.
            if (cr_nav == null) cr_nav = StartCoroutine(Navigate(titleScene, true));
        }
    }

    /// <summary>
    /// Jitters CGACam.rezAdjust only while Flashing is on, then sets it to 0.001 and, if ColorCycle
    /// is on, picks a random palette. The counter starts at 0.5 and drops by 0.75 per second of
    /// Time.deltaTime, so the fade lasts about two thirds of a second (about 40 frames at 60 fps);
    /// because deltaTime is scaled, the loop never ends while Time.timeScale is 0. The jitter is i
    /// minus up to 0.25 with a random sign, so it shrinks as i falls.
    /// </summary>
    IEnumerator FadeOut()
    {
        if (Settings.CheckSettingBool(Settings.Setting.Flashing)) CGACam.UnityCamera.clearFlags = CameraClearFlags.Nothing;
        for (float i = 0.5f; i > 0f; i = i - Time.deltaTime * 0.75f)
        {
            if (Settings.CheckSettingBool(Settings.Setting.Flashing))
            {
                CGACam.rezAdjust.x = (i - UnityEngine.Random.value * 0.25f) * (UnityEngine.Random.value > 0.5 ? 1 : -1);
                CGACam.rezAdjust.y = (i - UnityEngine.Random.value * 0.25f) * (UnityEngine.Random.value > 0.5 ? 1 : -1);
            }
            yield return null;
        }
        CGACam.rezAdjust.x = 0.001f;
        CGACam.rezAdjust.y = 0.001f;

        if (Settings.CheckSettingBool(Settings.Setting.ColorCycle))
        {
            CGACam.SetPallette(UnityEngine.Random.Range(0, CGACamera.PalletteCount));
        }
    }

    /// <summary>
    /// Mirror of FadeOut: i climbs from 0 to 0.5 over the same two thirds of a second, so the
    /// jitter grows, then rezAdjust settles at 1 and the camera takes the caller's clear flags
    /// (Nothing while a quote shows, SolidColor for a loaded scene).
    /// </summary>
    IEnumerator FadeIn(CameraClearFlags clearFlags)
    {
        for (float i = 0; i < 0.5f; i = i + Time.deltaTime * 0.75f)
        {
            if (Settings.CheckSettingBool(Settings.Setting.Flashing))
            {
                CGACam.rezAdjust.x = (i - UnityEngine.Random.value * 0.25f) * (UnityEngine.Random.value > 0.5 ? 1 : -1);
                CGACam.rezAdjust.y = (i - UnityEngine.Random.value * 0.25f) * (UnityEngine.Random.value > 0.5 ? 1 : -1);
            }
            yield return null;

        }
        CGACam.rezAdjust.x = 1.0f;
        CGACam.rezAdjust.y = 1.0f;
        CGACam.UnityCamera.clearFlags = clearFlags;
    }

    private void OnNavigate(string nextScene)
    {
        // Settings are saved before each requested navigation, and clearing modal lets DoModal
        // unload its scene; the navigation itself is dropped if another transition holds cr_nav.
        Settings.SaveOptions();
        modal = false;
        if (cr_nav == null) cr_nav = StartCoroutine(Navigate(nextScene, true));
    }

    /// <summary>
    /// Pauses without replacing the info text, loads the modal scene additively, waits until modal
    /// is cleared, then unloads that same scene and unpauses. The scene is never made active, so
    /// Navigate and CloseGame, which unload the active scene, leave it alone.
    /// </summary>
    IEnumerator DoModal(string scene)
    {
        handlePause(true, true);
        AsyncOperation ao = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
        while (!ao.isDone)
        {
            yield return null;
        }

        while (modal)
        {
            yield return null;
        }

        ao = SceneManager.UnloadSceneAsync(scene, UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
        while (!ao.isDone)
        {
            yield return null;
        }

        handlePause(false, true);
    }

    // Main Navigation
    IEnumerator Navigate(string NextScene, bool Additive)
    {
        // Listeners hear the target scene before any fading or unloading starts.
        OnNavigationStart?.Invoke(NextScene);
        
        // Unpausing first matters: the fade loops advance on scaled Time.deltaTime and would stall
        // with Time.timeScale at 0.
        handlePause(false);

        // If we are in a minigame, make sure it knows we are leaving
        if (gameScene.Length > 0)
        {
            // Yielding the enumerator runs CloseGame as a nested coroutine, so the minigame is
            // unloaded and the table made active before the table itself is unloaded below.
            yield return CloseGame(false);
        }

        // If startup complete, then fade out
        if (initialNavigationComplete)
        {
            yield return StartCoroutine(FadeOut());
            
            // Unload current scene
            AsyncOperation ao = SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene(), UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
            while (!ao.isDone)
            {
                yield return null;
            }
        }
        
        // Load next scene
        AsyncOperation ao2 = SceneManager.LoadSceneAsync(NextScene, Additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
        while (!ao2.isDone)
        {
            yield return null;
        }

        // Making it active means the next Navigate unloads it and PlayGame records it as the
        // table.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(NextScene));

        if (NextScene == "GamePlay")
        {
            CGACam.ShiftSpeed = 0;
        }
        else
        {
            CGACam.ShiftSpeed = UnityEngine.Random.Range(1f, 3f);
        }

        yield return StartCoroutine(FadeIn(CameraClearFlags.SolidColor));
        
        // Set only after the first fade-in, so every later navigation fades out and unloads before
        // it loads.
        initialNavigationComplete = true;

        OnNavigation?.Invoke(NextScene);

        // Released only after the OnNavigation listeners have run, so a handler that asks for
        // another navigation is dropped.
        cr_nav = null;
    }

    /// <summary>
    /// Fades out, shows the Quote scene with the localized LETS_PLAY label and the game's name,
    /// waits for Quote to finish, then loads the minigame additively over the table. OnGameStart
    /// fires after the first fade-out, OnGameStartLate after the final fade-in, and the guard is
    /// cleared only at the very end.
    /// </summary>
    IEnumerator PlayGame(MiniGames.MiniGame minigame)
    {
        // Remember what table we came from
        tableScene = SceneManager.GetActiveScene().name;
        
        // Fade out first
        yield return StartCoroutine(FadeOut());

        OnGameStart?.Invoke();

        quoteScreen = true;
        AsyncOperation ao = SceneManager.LoadSceneAsync("Quote", LoadSceneMode.Additive);
        while (!ao.isDone)
        {
            yield return null;
        }
        OnQuoteGo?.Invoke(Settings.CurrentLanguage().LookUp(Language.Label.LETS_PLAY), Settings.CurrentLanguage().LookUp(minigame.gameName), 2f);
        yield return StartCoroutine(FadeIn(CameraClearFlags.Nothing));
        
        while (quoteScreen)
        {
            yield return null;
        }

        yield return StartCoroutine(FadeOut());

        ao = SceneManager.UnloadSceneAsync(SceneManager.GetSceneByName("Quote"), UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
        while (!ao.isDone)
        {
            yield return null;
        }

        // Load next scene
        ao = SceneManager.LoadSceneAsync(minigame.gameScene, LoadSceneMode.Additive);
        while (!ao.isDone)
        {
            yield return null;
        }

        // Making the minigame active is what lets CloseGame remove it by unloading the active
        // scene.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(minigame.gameScene));
        gameScene = minigame.gameScene;

        yield return StartCoroutine(FadeIn(CameraClearFlags.SolidColor));
        
        OnGameStartLate?.Invoke();

        cr_nav = null;
    }

    IEnumerator CloseGame(bool fades = true)
    {
        // Clears gameScene at once, fires OnGameEnd, unloads the active scene (the minigame
        // PlayGame made active) and reactivates the stored table scene, which stayed loaded
        // beneath it.
        gameScene = string.Empty;

        if (fades) yield return StartCoroutine(FadeOut());

        OnGameEnd?.Invoke();

        // Unload current game
        AsyncOperation ao = SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene(), UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
        while (!ao.isDone)
        {
            yield return null;
        }

        // Load table
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(tableScene));

        // Called from `Navigate` with fades off, because `Navigate` does its own fade; that
        // navigation is still running, so only a close of its own clears the guard.
        if (fades) yield return StartCoroutine(FadeIn(CameraClearFlags.SolidColor));

        if (fades) cr_nav = null;
    }

    #region Messaging and Pause

    void showMessage(string msg)
    {
        if (msgCr != null) StopCoroutine(msgCr);
        msgCr = StartCoroutine(setMessage(msg));
    }

    /// <summary>
    /// Waits in real-time seconds, so the two-second display still expires while Time.timeScale is
    /// 0; after that a paused game gets the resume hint back and an unpaused one hides the box.
    /// </summary>
    IEnumerator setMessage(string msg)
    {
        InfoBox.gameObject.SetActive(true);
        InfoBox.SetText(msg);

        yield return new WaitForSecondsRealtime(2f);

        if (Paused)
        {
            InfoBox.SetText("press f1 to resume");
        }
        else
        {
            InfoBox.gameObject.SetActive(false);
        }

        msgCr = null;
    }

    /// <summary>
    /// Pausing stops time, shows the help dialog and info box, and stops any timed message so it
    /// cannot hide the box; with supressMessage the box keeps whatever text it had. Unpausing sets
    /// the time scale back to 1 and hides both.
    /// </summary>
    void handlePause(bool paused, bool supressMessage = false)
    {
        Paused = paused;
        HelpDialog.gameObject.SetActive(Paused);
        if (Paused)
        {
            Time.timeScale = 0;
            if (msgCr != null) StopCoroutine(msgCr);

            InfoBox.gameObject.SetActive(true);
            if (!supressMessage)
            {
                InfoBox.SetText("press f1 to resume");
            }
        }
        else
        {
            Time.timeScale = 1f;
            if (msgCr != null) StopCoroutine(msgCr);
            InfoBox.gameObject.SetActive(false);
        }
    }

    private void SteamHandler_OnPaused(bool paused)
    {
        // Follows SteamHandler's pause state without writing the resume hint.
        handlePause(paused, true);
    }
    #endregion

    #region Event Passthrough
    // only difference is that this is navigation not triggered by purchase or watching an ad

    public static event Navigator.NavigateHandler OnNavigationStart;
    /// <summary>
    /// OnNavigationStart fires as Navigate begins, and OnNavigation fires after the new scene has
    /// faded in.
    /// </summary>
    public static event Navigator.NavigateHandler OnNavigation;

    /// <summary>
    /// OnGameStart fires after PlayGame's first fade-out, OnGameStartLate after the minigame has
    /// faded in, and OnGameEnd from CloseGame or from Navigator_OnGame when no minigame is
    /// eligible.
    /// </summary>
    public static event Navigator.NotifyHandler OnGameStart;
    public static event Navigator.NotifyHandler OnGameStartLate;
    public static event Navigator.NotifyHandler OnGameEnd;
    
    /// <summary>
    /// OnQuoteGo hands the loaded Quote scene its texts; OnTTS carries the welcome-back greeting.
    /// </summary>
    public static event Quote.QuoteScreenGo OnQuoteGo;

    public static event Audio.TTSRequestHandler OnTTS;
    #endregion
}
