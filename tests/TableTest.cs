using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Boots the Player, goes from the title to the table and drives it with typed input.
/// </summary>
public abstract class TableTest : GameTest
{
    protected Table Table => Object.FindObjectOfType<Table>();
    protected CardStack[] Columns => (CardStack[])Inspector.Get(Table, "columns");
    protected CardStack[] Aces => (CardStack[])Inspector.Get(Table, "aces");
    protected CardStack DrawPile => (CardStack)Inspector.Get(Table, "deckBottom");
    protected CardStack FaceUpPile => (CardStack)Inspector.Get(Table, "deckTop");
    protected CardStack RadPile => (CardStack)Inspector.Get(Table, "radStack");

    protected static string Run(params string[] lines) => string.Concat(lines.Select(Player.Run));

    protected static string At(Component c, int up = 0)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(c.transform.position);
        return Mathf.RoundToInt(p.x) + " " + (Mathf.RoundToInt(p.y) + up);
    }

    protected static Card Top(CardStack s) => s.GetComponentsInChildren<Card>().LastOrDefault();

    /// <summary>Boots, waits for the title and presses START.</summary>
    protected void OpenTable(params int[][] columns)
    {
        Player.Boot();
        Run("wait 10", "press START");
        // The table makes and shuffles the deck, then waits half a second before it deals: the
        // order can be stacked here, with each column's cards listed bottom to top.
        while (GameAssets.Deck.Deck == null || GameAssets.Deck.Deck.Count < 52) Engine.RunFrames(1);
        if (columns.Length > 0) StackDeck(columns);
        Run("wait 6");
    }

    static readonly int[] RowStart = { 51, 44, 38, 33, 29, 26, 24 };

    /// <summary>The draw pile's top cards, first drawn first, for the next OpenTable.</summary>
    protected int[] Draw = new int[0];

    /// <summary>Column j's list holds its top cards, bottom to top; unlisted cards are as shuffled.</summary>
    void StackDeck(int[][] columns)
    {
        List<Card> deck = GameAssets.Deck.Deck;
        var order = new Card[52];
        for (int j = 0; j < columns.Length; j++)
            for (int k = 0; k < columns[j].Length; k++)
            {
                int i = j + 1 - columns[j].Length + k;
                order[RowStart[i] - (j - i)] = deck.First(c => c.Id == columns[j][k]);
            }
        for (int k = 0; k < Draw.Length; k++) order[k] = deck.First(c => c.Id == Draw[k]);
        var rest = new Queue<Card>(deck.Where(c => !order.Contains(c)));
        for (int k = 0; k < 52; k++) order[k] ??= rest.Dequeue();
        deck.Clear();
        deck.AddRange(order);
    }

    /// <summary>A deal whose columns all go up, lowest card on top, so one automate wins it.</summary>
    protected void OpenWinningTable() => OpenTable(
        new[] { Id(Hearts, 6) },
        new[] { Id(Clubs, 6), Id(Clubs, 5) },
        new[] { Id(Diamonds, 6), Id(Diamonds, 5), Id(Diamonds, 4) },
        new[] { Id(Diamonds, 3), Id(Diamonds, 2), Id(Diamonds, 1), Id(Diamonds, 0) },
        new[] { Id(Clubs, 4), Id(Clubs, 3), Id(Clubs, 2), Id(Clubs, 1), Id(Clubs, 0) },
        new[] { Id(Hearts, 5), Id(Hearts, 4), Id(Hearts, 3), Id(Hearts, 2), Id(Hearts, 1), Id(Hearts, 0) },
        new[] { Id(Spades, 6), Id(Spades, 5), Id(Spades, 4), Id(Spades, 3), Id(Spades, 2), Id(Spades, 1), Id(Spades, 0) });

    protected static int Id(int suit, int value) => suit * 13 + value;
    protected const int Spades = 0, Hearts = 1, Clubs = 2, Diamonds = 3;
}
