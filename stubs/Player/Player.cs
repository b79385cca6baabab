// Stand-in for the Unity player: it loads the assets and scene Main, then reads commands, one a
// line, from standard input and feeds them to the game as input, running frames between them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>Starts the game as the Unity player does: assets, scenes, then Main.</summary>
    public static void Boot()
    {
        Engine.Reset();
        GameAssets.Load();
        GameScenes.Register();
        SceneManager.LoadNow("Main");
        Engine.RunFrames(1);
    }

    public static int Main(string[] args)
    {
        Boot();
        string line;
        while (!Application.IsQuitting && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            Console.Write(Run(line));
            Console.Out.Flush();
        }
        return 0;
    }

    /// <summary>Carries out one command line and returns what it prints.</summary>
    public static string Run(string line)
    {
        string[] w = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return "";
        string arg = w.Length > 1 ? w[1] : "";
        switch (w[0])
        {
            case "wait": Engine.RunSeconds(float.Parse(arg, Inv)); break;
            case "key":
                {
                    KeyCode k = Enum.Parse<KeyCode>(arg, true);
                    if (k == KeyCode.Return && TouchScreenKeyboard.Current != null) { TouchScreenKeyboard.Current.Submit(); Engine.RunFrames(1); }
                    else Tap(k);
                    break;
                }
            case "hold":
                {
                    string[] a = arg.Split(' ');
                    KeyCode k = Enum.Parse<KeyCode>(a[0], true);
                    Input.Press(k);
                    Engine.RunSeconds(float.Parse(a[1], Inv));
                    Input.Release(k);
                    Engine.RunFrames(1);
                    break;
                }
            case "move":
                {
                    string[] a = arg.Split(' ');
                    Input.mousePosition = new Vector3(float.Parse(a[0], Inv), float.Parse(a[1], Inv), 0);
                    Engine.RunFrames(1);
                    break;
                }
            case "click": Tap(KeyCode.Mouse0); break;
            case "rclick": Tap(KeyCode.Mouse1); break;
            case "down": Input.Press(KeyCode.Mouse0); Engine.RunFrames(1); break;
            case "up": Input.Release(KeyCode.Mouse0); Engine.RunFrames(1); break;
            case "type": Type(arg); break;
            case "press":
                {
                    Button b = FindButton(arg);
                    if (b == null) return "no button " + arg + "\n";
                    b.Press();
                    Engine.RunFrames(1);
                    break;
                }
            case "show": return Show();
            case "overlay": SteamManager.SetOverlay(arg == "open"); Engine.RunFrames(1); break;
            default: return "unknown command " + w[0] + "\n";
        }
        return "";
    }

    static void Tap(KeyCode k)
    {
        Input.Press(k);
        Engine.RunFrames(1);
        Input.Release(k);
        Engine.RunFrames(1);
    }

    static void Type(string text)
    {
        if (TouchScreenKeyboard.Current != null) { TouchScreenKeyboard.Current.Type(text); Engine.RunFrames(1); return; }
        foreach (char c in text.ToUpperInvariant())
        {
            if (c >= 'A' && c <= 'Z') Tap(KeyCode.A + (c - 'A'));
            else if (c >= '0' && c <= '9') Tap(KeyCode.Alpha0 + (c - '0'));
            else if (c == ' ') Tap(KeyCode.Space);
        }
    }

    static IEnumerable<T> Live<T>() where T : Component =>
        SceneManager.LiveObjects().SelectMany(g => g.GetComponents<T>()).Where(c => !(c is Behaviour b) || b.enabled);

    /// <summary>The live button whose label or name is the given text.</summary>
    public static Button FindButton(string label) =>
        Live<Button>().FirstOrDefault(b => string.Equals(Label(b), label, StringComparison.OrdinalIgnoreCase))
        ?? Live<Button>().FirstOrDefault(b => string.Equals(b.name, label, StringComparison.OrdinalIgnoreCase));

    static string Label(Button b) => b.GetComponentInChildren<TMP_Text>()?.text?.Trim().Replace("\n", " / ");

    /// <summary>Each live text, button and card with the screen pixel where it sits, top to bottom.</summary>
    public static string Show()
    {
        var rows = new List<(Vector3 at, string what)>();
        foreach (Card c in Live<Card>()) rows.Add((c.transform.position, "card " + (c.Revealed ? c.ToString() : "face down")));
        foreach (Button b in Live<Button>()) rows.Add((b.transform.position, "button [" + Label(b) + "]"));
        foreach (TMP_Text t in Live<TMP_Text>())
            if (!string.IsNullOrWhiteSpace(t.text) && t.GetComponentInParent<Card>() == null && t.GetComponentInParent<Button>() == null)
                rows.Add((t.transform.position, "text " + t.text.Trim().Replace("\n", " / ")));
        Camera cam = Camera.main;
        var sb = new StringBuilder();
        foreach (var r in rows.Select(r => (at: cam ? cam.WorldToScreenPoint(r.at) : r.at, r.what)).OrderByDescending(r => Mathf.RoundToInt(r.at.y)).ThenBy(r => r.at.x))
            sb.Append(string.Format(Inv, "({0,4}, {1,4}) {2}\n", Mathf.RoundToInt(r.at.x), Mathf.RoundToInt(r.at.y), r.what));
        return sb.ToString();
    }
}
