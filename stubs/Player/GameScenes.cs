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
    }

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
        Box(g, 2, 2.7f);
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

    static void BuildMain()
    {
        GameObject settings = Obj("Settings");
        Add<Settings>(settings, "languages", GameAssets.Languages, "games", GameAssets.Games);
    }
}
