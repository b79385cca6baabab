using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Gets rad: draws, drops the face-up card on the rad pile and waits for the minigame, with only
/// the wanted game left on in the game list.
/// </summary>
public abstract class MinigameTest : TableTest
{
    protected Minigame Game => Object.FindObjectOfType<Minigame>();
    protected Card Traded => GameAssets.Card.card;
    protected int StartId;

    protected void GetRad(string scene)
    {
        OpenTable();
        Settings.SetSetting(Settings.Setting.UnlockedCode, true);
        int index = System.Array.FindIndex(GameAssets.Games.games, m => m.gameScene == scene);
        Settings.SetSetting(Settings.Setting.MinigameMask, ((1 << 11) - 1) & ~(1 << index));
        Run("move " + At(DrawPile), "click", "wait 1");
        Card card = Top(FaceUpPile);
        StartId = card.Id;
        // The pointer goes to the middle of the screen, where each game begins.
        Run("move " + At(card), "down", "move " + At(RadPile), "up", "move 640 400");
        for (int i = 0; i < 100 && SceneManager.GetActiveScene().name != scene; i++) Run("wait 0.1");
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
    }

    /// <summary>Waits for the game to end and the table to take the card back.</summary>
    protected Card BackOnTable(float seconds = 5)
    {
        Run("wait " + seconds);
        Assert.Equal("GamePlay", SceneManager.GetActiveScene().name);
        Assert.Null(Object.FindObjectOfType<Minigame>());
        return Top(FaceUpPile);
    }

    static class Assert
    {
        public static void Equal<T>(T a, T b) => Xunit.Assert.Equal(a, b);
        public static void Null(object o) => Xunit.Assert.True(o == null || o.Equals(null));
    }
}
