// Stand-in for Unity's asset database: the ScriptableObject assets the scenes point at, filled
// from src/Assets/*.json as the player would load them.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class GameAssets
{
    public static Language[] Languages;
    public static MiniGames Games;
    public static Pallette[] Palettes;
    public static StaticStackList Stacks;
    public static StaticDeck Deck;
    public static StaticCard Card;

    static T Load<T>(string file, string name) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
        asset.name = name;
        return asset;
    }

    /// <summary>Reads every asset anew, so each start begins from the files.</summary>
    public static void Load()
    {
        string dir = Path.Combine(AppContext.BaseDirectory, "Assets");
        // The language asset files are named Language.NAME.json; English is the second, the one
        // that Settings' default LaunguageId of 1 picks.
        Languages = new[] { "Spanish", "English" }.Select(n => Load<Language>(Path.Combine(dir, "Language." + n + ".json"), n)).ToArray();
        Games = Load<MiniGames>(Path.Combine(dir, "MiniGames.json"), "MiniGames");
        Palettes = Directory.GetFiles(dir, "Pallette.*.json").OrderBy(f => f, StringComparer.Ordinal)
            .Select(f => Load<Pallette>(f, Path.GetFileNameWithoutExtension(f))).ToArray();
        Stacks = ScriptableObject.CreateInstance<StaticStackList>();
        Deck = ScriptableObject.CreateInstance<StaticDeck>();
        Card = ScriptableObject.CreateInstance<StaticCard>();
    }
}
