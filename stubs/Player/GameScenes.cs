// Stand-in for the scene files: each scene's objects and their serialized fields, built in code.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class GameScenes
{
    public static void Register()
    {
        SceneManager.Register("Main", BuildMain);
        SceneManager.Register("Quote", BuildQuote);
        SceneManager.Register("Title", BuildTitle);
        SceneManager.Register("GamePlay", BuildGamePlay);
        SceneManager.Register("Setup", BuildSetup);
        SceneManager.Register("Options", BuildOptions);
        SceneManager.Register("LeaderBoard", BuildLeaderBoard);
        RegisterMinigames();
    }

    /// <summary>Main's object with Navigation, KeyCommands and Navigator: what UI buttons call.</summary>
    static KeyCommands Keys => Object.FindObjectOfType<KeyCommands>();

    // ---- helpers: what the editor does when an object is made and its fields are filled ----

    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    /// <summary>Adds a component and sets its fields, name then value, as the inspector does.</summary>
    static T Add<T>(GameObject g, params object[] fields) where T : Component
    {
        T c = g.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2) Inspector.Set(c, (string)fields[i], fields[i + 1]);
        return c;
    }

    static TMP_Text Text(string name, Transform parent, float x, float y, string text = "")
    {
        var t = Obj(name, parent, x, y).AddComponent<TextMeshPro>();
        t.text = text;
        return t;
    }

    static Button Button(string name, Transform parent, float x, float y, Object target, string method, object argument = null)
    {
        GameObject g = Obj(name, parent, x, y);
        var b = g.AddComponent<Button>();
        Text("Label", g.transform, 0, 0, name);
        // Unity's UnityEvent has no public way to add a persistent call at run time: scripts can
        // only add runtime listeners with AddListener, and persistent calls are saved from the
        // inspector. AddPersistent here records the target and method name as the inspector would,
        // with the argument when one is given.
        if (argument == null) b.onClick.AddPersistent(target, method);
        else b.onClick.AddPersistent(target, method, argument);
        return b;
    }

    static BoxCollider Box(GameObject g, float w, float h)
    {
        var b = g.AddComponent<BoxCollider>();
        b.size = new Vector3(w, h, 0.05f);
        return b;
    }

    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    // ---- shared pieces ----

    /// <summary>The card prefab: a body with its two numbers, suit and back, and a collider.</summary>
    public static Card CardPrefab()
    {
        GameObject g = Inspector.Prefab("Card");
        Box(g, 2, 2.7f);
        GameObject body = Obj("Body", g.transform);
        GameObject back = Obj("Back", body.transform, 0, 0, -0.01f);
        Card c = Add<Card>(g,
            "Number", Text("Number", body.transform, -0.6f, 1),
            "Number2", Text("Number2", body.transform, 0.6f, -1),
            "Suit", Text("Suit", body.transform, 0, 0),
            "back", back,
            "red", new Color(0.667f, 0, 0),
            "black", Color.black);
        c.cardBody = body;
        return c;
    }

    /// <summary>A pile with its collider and, unless it is the rad or draw pile, a drop zone.</summary>
    public static CardStack Stack(string name, Transform parent, float x, float y, string rules, string reject = "", GameObject hintArrow = null)
    {
        GameObject g = Obj(name, parent, x, y);
        // The draw pile's collider lies in front of its cards, so a click there deals.
        Box(g, 2, 2.7f).center = new Vector3(0, 0, rules == "deal" ? -4 : 0);
        if (rules == "column" || rules == "ace")
            Box(Obj("DropZone", g.transform, 0, 0, -0.5f), 2.2f, 3).gameObject.AddComponent<DropZone>();
        CardStack s = Add<CardStack>(g,
            "waterfallLayout", rules == "column",
            "acceptsDecendingOpposites", rules == "column",
            "acceptsAcendingLikes", rules == "ace",
            "isRadical", rules == "rad",
            "staticCard", GameAssets.Card,
            "hintArrow", hintArrow,
            "rejectMessage", reject);
        s.DealFrom = rules == "deal";
        s.PlayFrom = rules == "play";
        return s;
    }

    static KeyCommand Command(KeyCode key, string description, Settings.Setting setting = Settings.Setting.Null, string message = "",
        string scene = "", string modal = "", string top = "") =>
        new KeyCommand { Key = key, Description = description, Setting = setting, Message = message, Scene = scene, SceneModal = modal, SceneTopLevel = top };

    /// <summary>Main's key table: one key each.</summary>
    public static KeyCommand[] KeyTable() => new[]
    {
        Command(KeyCode.D, "draw three", Settings.Setting.DrawThree, "DRAW THREE"),
        Command(KeyCode.H, "hints", Settings.Setting.Hints, "HINTS"),
        Command(KeyCode.P, "peek", Settings.Setting.Peek, "PEEK"),
        Command(KeyCode.X, "flashing", Settings.Setting.Flashing, "FLASHING"),
        Command(KeyCode.L, "lefty", Settings.Setting.Lefty, "LEFTY"),
        Command(KeyCode.B, "low deck", Settings.Setting.LowDeck, "LOW DECK"),
        Command(KeyCode.Y, "cycle colors", Settings.Setting.ColorCycle, "COLOR CYCLE"),
        Command(KeyCode.S, "sound and music", Settings.Setting.Sound),
        Command(KeyCode.C, "colors", Settings.Setting.Pallette),
        Command(KeyCode.M, "minigames", Settings.Setting.MinigameMask),
        Command(KeyCode.T, "title", scene: "Title"),
        Command(KeyCode.N, "new table", scene: "GamePlay"),
        Command(KeyCode.R, "leaderboard", scene: "LeaderBoard"),
        Command(KeyCode.O, "options", modal: "Options"),
        Command(KeyCode.U, "setup", top: "Setup"),
    };

    /// <summary>A camera tagged main, with the CGA effect and the palettes.</summary>
    static CGACamera MainCamera(string name)
    {
        GameObject camera = Obj(name, null, 0, 0, -10);
        camera.tag = "MainCamera";
        Add<Camera>(camera, "orthographicSize", 11f);
        return Add<CGACamera>(camera, "EGA", Shader.Find("EGA"), "resolution", new Vector2Int(320, 200),
            "tresholds", new Vector4(0.25f, 0.5f, 0.75f, 1), "pallettes", GameAssets.Palettes);
    }

    static void BuildMain()
    {
        CGACamera cga = MainCamera("Main Camera");
        Add<ScreenResizeSentinal>(cga.gameObject, "viewPort", Obj("ViewPort").AddComponent<RawImage>(), "cga", cga);

        Add<Settings>(Obj("Settings"), "languages", GameAssets.Languages, "games", GameAssets.Games);

        GameObject help = Obj("HelpBox", null, 0, 2);
        HelpBox helpBox = Add<HelpBox>(help, "textField", Text("Keys", help.transform, 0, 0));
        help.SetActive(false);
        TMP_Text info = Text("InfoText", null, 0, 9.5f);
        info.gameObject.SetActive(false);

        GameObject nav = Obj("Navigation");
        Add<Navigation>(nav, "CGACam", cga, "titleScene", "Title", "games", GameAssets.Games, "HelpDialog", helpBox, "InfoBox", info);
        Add<KeyCommands>(nav, "games", GameAssets.Games).commands = KeyTable();
        Add<Navigator>(nav);

        GameObject audio = Obj("Audio");
        Obj("Music", audio.transform).AddComponent<AudioSource>().clip = Clip("music", 60);
        for (int i = 1; i <= 4; i++) Obj("Channel " + i, audio.transform).AddComponent<AudioSource>();
        Add<Audio>(audio, "brickBreak", Clip("brickBreak", 0.4f), "multiball", Clip("multiball", 0.5f), "ballBounce", Clip("ballBounce", 0.1f),
            "paddleBounce", Clip("paddleBounce", 0.1f), "cardPickUp", new[] { Clip("cardPickUp", 0.2f) }, "cardPlace", Clip("cardPlace", 0.2f),
            "cardPlaceFail", Clip("cardPlaceFail", 0.3f), "cardFlip", new[] { Clip("cardFlip", 0.2f) }, "cardReturn", new[] { Clip("cardReturn", 0.2f) },
            "getRad", Clip("getRad", 1), "getUnrad", Clip("getUnrad", 1), "mechWhirr", Clip("mechWhirr", 0.5f), "woosh", Clip("woosh", 0.5f),
            "tts", audio.AddComponent<RobotTTS>());

        Text("Caption", null, 0, -10).gameObject.AddComponent<CaptionText>();
        GameObject debris = Inspector.Prefab("BrickBreakEffect");
        debris.AddComponent<ParticleSystem>();
        debris.AddComponent<SelfCleaningParticleSystem>();
        Add<ArenaEffects>(Obj("ArenaEffects"), "pf_brickBreakEffect", debris.transform);

        Localized(Button("GiveUp", null, 14, -10, nav.GetComponent<KeyCommands>(), "RequestQuitMini"), Language.Label.GIVE_UP);
        Add<GameSettingsSentinal>(Obj("Sentinal"), "sentinalSettings", new[] { new GameSettingsSentinal.Sentinal { component = audio.GetComponent<Audio>(), setting = Settings.Setting.Sound } });

        // The unlock notice lives here, not with the title, so that it hears the table's wins.
        TMP_Text unlocked = Text("Unlocked", null, 0, 6, "{0} UNLOCKED!");
        unlocked.gameObject.SetActive(false);
        Add<GameUnlockDisplay>(Obj("UnlockDisplay"), "games", GameAssets.Games, "text", unlocked);
    }

    static Button Localized(Button b, Language.Label label)
    {
        Add<LocalizedText>(b.GetComponentInChildren<TMP_Text>().gameObject, "label", label);
        return b;
    }

    /// <summary>The ad service's game id in the title's ad panel; an empty one makes the service fail.</summary>
    public static string AdGameId = "5000001";

    static void BuildSetup()
    {
        MainCamera("Setup Camera");
        GameObject pattern = Obj("TestPattern", null, 0, -6);
        Text("Bars", pattern.transform, 0, 0, "[0][1][2][3][4][5][6]");
        pattern.SetActive(false);
        SetUp.SetUpStep Step(SetUp.SetUpStep.SetUpStepCode code, string prompt, Settings.Setting setting = Settings.Setting.Null) =>
            new SetUp.SetUpStep { Code = code, Prompt = prompt, TTSPrompt = prompt.Replace(" (Y/N)", ""), Setting = setting };
        GameObject g = Obj("Console", null, 0, 2);
        g.AddComponent<TextMeshPro>();
        g.AddComponent<ConsoleEmu>();
        g.AddComponent<Navigator>();
        Add<SetUp>(g, "TestPattern", pattern, "steps", new[]
        {
            Step(SetUp.SetUpStep.SetUpStepCode.NAME, "What is your name?"),
            Step(SetUp.SetUpStep.SetUpStepCode.NAME_CONF, "Your name is {0}? (Y/N)"),
            Step(SetUp.SetUpStep.SetUpStepCode.SETTING, "Do you want flashing effects? (Y/N)", Settings.Setting.Flashing),
            Step(SetUp.SetUpStep.SetUpStepCode.SETTING, "Do you want sound? (Y/N)", Settings.Setting.Sound),
            Step(SetUp.SetUpStep.SetUpStepCode.PALETTE, "Can you see all seven colors? Press return"),
            Step(SetUp.SetUpStep.SetUpStepCode.DONE, "All set, {0}! Press return"),
        });
    }

    /// <summary>The options modal: lists of languages and games, the name, the settings and CLOSE.</summary>
    static void BuildOptions()
    {
        GameObject g = Obj("Options");
        KeyCommands keys = Keys;
        CGACamera cga = Camera.main.GetComponent<CGACamera>();
        // The lists place each new button 100 canvas units below the last: a canvas unit is a
        // fiftieth of a world unit here, so eleven games fill the screen's height from y 10 down.
        GameObject lingoList = Obj("Languages", g.transform, -10, 6);
        lingoList.transform.localScale = new Vector3(0.02f, 0.02f, 1);
        GameObject lingo = Button("Language", lingoList.transform, 0, 0, null, "OnButtonClick").gameObject;
        LingoButtonUI lingoButton = Add<LingoButtonUI>(lingo, "label", lingo.GetComponentInChildren<TMP_Text>());
        // In Unity a UnityEvent keeps its persistent calls in a private list that only the
        // inspector and serialization fill. Here that list is public, so a call made with a null
        // target can be pointed at a component added after the button.
        lingo.GetComponent<Button>().onClick.persistentCalls[0].target = lingoButton;
        LingoListUI lingoUI = Add<LingoListUI>(lingoList, "gtb", lingoButton);
        lingoList.SetActive(false);
        Localized(Button("LanguageList", g.transform, -10, 8, lingoUI, "Toggle"), Language.Label.CHANGE_LANGUAGE);

        GameObject gameList = Obj("Games", g.transform, 14, 10);
        gameList.transform.localScale = new Vector3(0.02f, 0.02f, 1);
        GameObject game = Button("Game", gameList.transform, 0, 0, null, "OnButtonClick").gameObject;
        GameToggleButton gameButton = Add<GameToggleButton>(game, "label", game.GetComponentInChildren<TMP_Text>(), "commands", keys);
        game.GetComponent<Button>().onClick.persistentCalls[0].target = gameButton;
        GameListUI gameUI = Add<GameListUI>(gameList, "games", GameAssets.Games, "gtb", gameButton);
        gameList.SetActive(false);
        Localized(Button("GameList", g.transform, 10, 8, gameUI, "Toggle"), Language.Label.GAME_SELECT);

        Button name = Button("Name", g.transform, 0, 8, null, "GetName");
        name.onClick.persistentCalls[0].target = name.gameObject.AddComponent<NameSetButton>();
        Text("Stats", g.transform, 0, 4).gameObject.AddComponent<StatsDisplay>();
        Button("SOUND", g.transform, 0, 1, keys, "SettingSound");
        Button("LAYOUT", g.transform, 0, 0, keys, "SettingPosition");
        Localized(Button("Colors", g.transform, 0, -1, keys, "SettingPalette"), Language.Label.COLOR_SELECT);
        Button("BACKGROUND", g.transform, 0, -2, cga, "IncrementBackground");
        string[] toggles = { "DRAW THREE", "HINTS", "PEEK", "FLASHING" };
        for (int i = 0; i < toggles.Length; i++) Button(toggles[i], g.transform, 0, -3 - i, keys, "SettingToggleSetting", i);
        Button("CLOSE", g.transform, 0, -9, g.AddComponent<Navigator>(), "CloseModal");
    }

    static void BuildLeaderBoard()
    {
        GameObject g = Obj("LeaderBoard");
        var rows = new TMP_Text[5];
        for (int i = 0; i < rows.Length; i++) rows[i] = Text("Row " + (i + 1), g.transform, 0, 4 - 2 * i);
        Add<LeaderBoard>(g, "Heading", Text("Heading", g.transform, 0, 8), "ScoreDisplay", rows,
            "tableId", new[] { "SuperTime", "SuperWins", "SuperQuit" }, "tableName", new[] { "TIME PLAYED", "GAMES WON", "GAMES GIVEN UP" });
    }

    static void BuildQuote()
    {
        GameObject g = Obj("Quote");
        Add<Quote>(g, "quotes", new[]
        {
            "Every card gets a second chance|Get rad and take it",
            "The deck is never stuck|Only the player is",
            "Solitaire is a game for one|Until a card gets rad",
        }, "display", new[] { Text("Line 1", g.transform, 0, 1.5f), Text("Line 2", g.transform, 0, -1.5f) });
    }

    static void BuildTitle()
    {
        GameObject title = Obj("Title");
        Navigator navigator = title.AddComponent<Navigator>();
        title.AddComponent<TitleScreen>();
        Localized(Button("Start", title.transform, 0, 3, navigator, "NavigateIfPaid", "GamePlay"), Language.Label.START);
        Localized(Button("Options", title.transform, 0, 1, navigator, "DisplayModal", "Options"), Language.Label.OPTIONS);
        Localized(Button("Exit", title.transform, 0, -1, Keys, "SettingQuit"), Language.Label.EXIT);
        Text("Stats", title.transform, -10, -4).gameObject.AddComponent<StatsDisplay>();
        Add<HoursGamesText>(Text("Hours", title.transform, 10, -4).gameObject, "format", Language.Label.PESTER_TIME_WASTED);

        GameObject ads = Obj("AdPanel", title.transform, 0, -7);
        Localized(Button("Buy", ads.transform, 4, 0, null, "BuyGame", "GamePlay"), Language.Label.PESTER_BUY);
        Button watch = Button("Watch", ads.transform, -4, 0, null, "WatchAd");
        Add<LocalizedText>(Text("Header", ads.transform, 0, 1.5f).gameObject, "label", Language.Label.PESTER_QUIT_HEADER);
        Add<Advertisments>(ads, "_androidGameId", AdGameId, "_iOsGameId", "5000002", "UIAdButton", watch, "UIAdButtonLabel", watch.GetComponentInChildren<TMP_Text>());
        ads.AddComponent<IAPs>();
        Navigator adNavigator = ads.AddComponent<Navigator>();
        // START asks the panel's Navigator, which keeps the scene to open after an ad or a purchase.
        foreach (Button b in title.GetComponentsInChildren<Button>(true).Where(b => b.onClick.persistentCalls[0].target == null || b.name == "Start"))
            b.onClick.persistentCalls[0].target = adNavigator;

        GameObject music = Obj("MusicGenerator", title.transform);
        var triggers = new MusicGeneratorTrigger[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject t = Obj("Trigger " + i, music.transform);
            t.AddComponent<AudioSource>().clip = Clip("beat" + i, 0.1f);
            triggers[i] = t.AddComponent<MusicGeneratorTrigger>();
            triggers[i].Play = new[] { i == 0, i == 1, i == 2, i == 1 };
            triggers[i].Pitched = i == 2;
        }
        Add<GameSettingsSentinal>(title, "sentinalSettings", new[]
        {
            new GameSettingsSentinal.Sentinal { component = adNavigator, setting = Settings.Setting.Ads },
            new GameSettingsSentinal.Sentinal { component = Add<MusicGenerator>(music, "playback", triggers, "BPM", 120), setting = Settings.Setting.Music },
        });
    }

    /// <summary>The table: spots holding the piles, the card and dropper prefabs, the pointer and buttons.</summary>
    static void BuildGamePlay()
    {
        GameObject root = Obj("Table");
        GameObject table = Obj("Piles", root.transform);
        Transform aceSpot = Obj("AceSpot", table.transform, -4.5f, 7.5f).transform;
        Transform deckSpot = Obj("DeckSpot", table.transform, 7.5f, -7.5f).transform;
        Transform radSpot = Obj("RadSpot", table.transform, 13, -7.5f).transform;
        GameObject Arrow(Transform parent)
        {
            GameObject a = Obj("HintArrow", parent, 0, 1.6f, -0.5f);
            a.AddComponent<HintArrow>();
            return a;
        }
        var columns = new CardStack[7];
        for (int i = 0; i < 7; i++)
        {
            columns[i] = Stack("Column " + (i + 1), table.transform, -9 + 3 * i, 3.5f, "column", "KINGS ONLY ON EMPTY COLUMNS, THEN DOWN IN ALTERNATING COLORS");
            Inspector.Set(columns[i], "hintArrow", Arrow(columns[i].transform));
        }
        var aces = new CardStack[4];
        for (int i = 0; i < 4; i++)
        {
            aces[i] = Stack("Ace " + (i + 1), aceSpot, -4.5f + 3 * i, 0, "ace", "ACES FIRST, THEN UP IN THE SAME SUIT");
            Inspector.Set(aces[i], "hintArrow", Arrow(aces[i].transform));
        }
        CardStack deckTop = Stack("FaceUp", deckSpot, -1.5f, 0, "play");
        CardStack deckBottom = Stack("Deck", deckSpot, 1.5f, 0, "deal");
        CardStack rad = Stack("Rad", radSpot, 0, 0, "rad");
        rad.gameObject.AddComponent<Navigator>();
        rad.gameObject.AddComponent<ParticleSystem>();
        Text("RadLabel", rad.transform, 0, 2, "GET RAD!");

        GameObject dropper = Inspector.Prefab("Dropper");
        Rigidbody2D pf_Dropper = dropper.AddComponent<Rigidbody2D>();
        TMP_Text complete = Text("CompleteMsg", root.transform, 0, -9.5f, "RIGHT CLICK PUTS EVERY CARD UP");
        Add<Table>(root, "aceSpot", aceSpot, "deckSpot", deckSpot, "radSpot", radSpot, "Stacks", GameAssets.Stacks, "staticDeck", GameAssets.Deck,
            "staticCard", GameAssets.Card, "table", table, "pf_Card", CardPrefab(), "pf_Dropper", pf_Dropper, "columns", columns, "aces", aces,
            "deckBottom", deckBottom, "deckTop", deckTop, "radStack", rad, "completeMsg", complete, "BG", table);
        root.AddComponent<Navigator>();

        var groups = new GameObject[4];
        string[] names = { "LayoutLeft", "LayoutRight", "LayoutLeftLow", "LayoutRightLow" };
        for (int i = 0; i < 4; i++) groups[i] = Obj(names[i], root.transform);
        Add<LayoutHandler>(root, "left", new[] { groups[0] }, "right", new[] { groups[1] }, "leftLow", new[] { groups[2] }, "rightLow", new[] { groups[3] });
        Add<DeckFlip>(root, "transforms", new[] { deckTop.transform, deckBottom.transform });

        // The pointer sits with the piles, so it is off while a minigame runs and its locks start
        // anew when the table comes back.
        GameObject mouse = Obj("CardMouse", table.transform, 0, 0, -5);
        Obj("Pointer", mouse.transform).AddComponent<SpriteRenderer>();
        Add<PaddleControl>(mouse, "trackX", true, "trackY", true);
        Add<CardMouse>(mouse, "Waiting", new Sprite { name = "Waiting" }, "Pointer", new Sprite { name = "Pointer" });

        Localized(Button("Automate", table.transform, 14, 9, Keys, "RequestAutomate"), Language.Label.AUTOMATE);
        Button back = Button("Back", table.transform, -14, 9, null, "Navigate", "Title");
        Navigator backNavigator = back.gameObject.AddComponent<Navigator>();
        back.onClick.persistentCalls[0].target = backNavigator;
        Localized(back, Language.Label.BACK);
        Add<GameSettingsSentinal>(root, "sentinalSettings", new[] { new GameSettingsSentinal.Sentinal { component = backNavigator, setting = Settings.Setting.BackButton } });
    }
}
