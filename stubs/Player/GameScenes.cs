// Stand-in for the scene files: each scene's objects and their serialized fields, built in code.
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

    static void BuildMain()
    {
        GameObject camera = Obj("Main Camera", null, 0, 0, -10);
        camera.tag = "MainCamera";
        Add<Camera>(camera, "orthographicSize", 11f);
        CGACamera cga = Add<CGACamera>(camera, "EGA", Shader.Find("EGA"), "resolution", new Vector2Int(320, 200),
            "tresholds", new Vector4(0.25f, 0.5f, 0.75f, 1), "pallettes", GameAssets.Palettes);
        Add<ScreenResizeSentinal>(camera, "viewPort", Obj("ViewPort").AddComponent<RawImage>(), "cga", cga);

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
    }

    static Button Localized(Button b, Language.Label label)
    {
        Add<LocalizedText>(b.GetComponentInChildren<TMP_Text>().gameObject, "label", label);
        return b;
    }

    static void BuildQuote()
    {
        GameObject g = Obj("Quote");
        Add<Quote>(g, "quotes", new[]
        {
            "Every card gets a second chance|Get rad and take it",
            "The deck is never stuck|Only the player is",
            "Solitaire is a game for one|Radical solitaire is a party",
        }, "display", new[] { Text("Line 1", g.transform, 0, 1.5f), Text("Line 2", g.transform, 0, -1.5f) });
    }

    static void BuildTitle()
    {
        GameObject title = Obj("Title");
        Navigator navigator = title.AddComponent<Navigator>();
        title.AddComponent<TitleScreen>();
        Text("Name", title.transform, 0, 8, "RADICAL SOLITAIRE");
        Localized(Button("Start", title.transform, 0, 3, navigator, "NavigateIfPaid", "GamePlay"), Language.Label.START);
        Localized(Button("Options", title.transform, 0, 1, navigator, "DisplayModal", "Options"), Language.Label.OPTIONS);
        Localized(Button("Exit", title.transform, 0, -1, Keys, "SettingQuit"), Language.Label.EXIT);
        Text("Stats", title.transform, -10, -4).gameObject.AddComponent<StatsDisplay>();
        Add<HoursGamesText>(Text("Hours", title.transform, 10, -4).gameObject, "format", Language.Label.PESTER_TIME_WASTED);
        TMP_Text unlocked = Text("Unlocked", title.transform, 0, 6, "{0} UNLOCKED!");
        unlocked.gameObject.SetActive(false);
        Add<GameUnlockDisplay>(title, "games", GameAssets.Games, "text", unlocked);

        GameObject ads = Obj("AdPanel", title.transform, 0, -7);
        Localized(Button("Buy", ads.transform, 4, 0, null, "BuyGame", "GamePlay"), Language.Label.PESTER_BUY);
        Button watch = Button("Watch", ads.transform, -4, 0, null, "WatchAd");
        Add<LocalizedText>(Text("Header", ads.transform, 0, 1.5f).gameObject, "label", Language.Label.PESTER_QUIT_HEADER);
        Add<Advertisments>(ads, "_androidGameId", "5000001", "_iOsGameId", "5000002", "UIAdButton", watch, "UIAdButtonLabel", watch.GetComponentInChildren<TMP_Text>());
        ads.AddComponent<IAPs>();
        Navigator adNavigator = ads.AddComponent<Navigator>();
        foreach (Button b in ads.GetComponentsInChildren<Button>()) b.onClick.persistentCalls[0].target = adNavigator;
        Add<GameSettingsSentinal>(title, "sentinalSettings", new[] { new GameSettingsSentinal.Sentinal { component = adNavigator, setting = Settings.Setting.Ads } });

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
        Add<MusicGenerator>(music, "playback", triggers, "BPM", 120);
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

        Localized(Button("Automate", root.transform, 14, 9, Keys, "RequestAutomate"), Language.Label.AUTOMATE);
        Button back = Button("Back", root.transform, -14, 9, null, "Navigate", "Title");
        Navigator backNavigator = back.gameObject.AddComponent<Navigator>();
        back.onClick.persistentCalls[0].target = backNavigator;
        Localized(back, Language.Label.BACK);
        Add<GameSettingsSentinal>(root, "sentinalSettings", new[] { new GameSettingsSentinal.Sentinal { component = backNavigator, setting = Settings.Setting.BackButton } });
    }
}
