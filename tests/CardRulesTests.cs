/*
 * Checks card rules on copies of the scene's card prefab: how a card id maps to value, suit, label
 * and colour, whether the shuffle comparer puts any card first about equally often, and what
 * column, ace and rad stacks accept. NewCard sets the id and turns the card face up unless told
 * not to. Stacks made through GameScenes get one frame before they are queried, and Settle runs
 * half a second after cards are added, before the next check.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CardRulesTests : GameTest
{
    readonly Card prefab;

    public CardRulesTests()
    {
        Player.Boot();
        prefab = GameScenes.CardPrefab();
    }

    Card NewCard(int id, bool faceUp = true)
    {
        Card c = Object.Instantiate(prefab);
        c.Initialze(id);
        if (faceUp) c.Reveal(true);
        return c;
    }

    static void Settle() => Engine.RunSeconds(0.5f);

    [Fact]
    public void InitialzeGivesValueSuitAndColour()
    {
        // The asserts fit value = id % 13 and suit = id / 13. So 14 gives value 1 and suit 1,
        // shown as 2 ♥. Then 12 gives K ♠, and 50 gives 50 % 13 = 11 and 50 / 13 = 3, which is Q
        // ♦.
        Card c = NewCard(14);
        Assert.Equal(1, c.Value);
        Assert.Equal(1, c.SuitId);
        Assert.Equal("2 ♥", c.ToString());
        Card k = NewCard(12);
        Assert.Equal("K ♠", k.ToString());
        Card q = NewCard(50);
        Assert.Equal("Q ♦", q.ToString());
        Assert.False(NewCard(0, false).Revealed);
        var suit = (TMPro.TMP_Text)Inspector.Get(c, "Suit");
        // Hearts (suit 1) take this dark red, and the king of spades shows black.
        Assert.Equal(new Color(0.667f, 0, 0), suit.color);
        Assert.Equal(Color.black, ((TMPro.TMP_Text)Inspector.Get(k, "Suit")).color);
    }

    [Fact]
    public void TheShuffleSortPutsACardFirstAsOftenAsAnyOther()
    {
        var cards = new List<Card>();
        for (int i = 0; i < 52; i++) cards.Add(NewCard(i, false));
        int first = 0;
        // Each trial sorts a fresh copy of the same unshuffled list, so only the comparer decides
        // which card lands first.
        for (int t = 0; t < 2000; t++)
        {
            var deck = new List<Card>(cards);
            deck.Sort(new Card.RandomComparer());
            if (deck[0] == cards[0]) first++;
        }
        // 2000 / 52 is about 38.
        Assert.InRange(first, 20, 60);
    }

    [Fact]
    public void AColumnTakesAKingWhenEmptyThenDescendingAlternatingColours()
    {
        CardStack column = GameScenes.Stack("Column", null, 0, 0, "column");
        Engine.RunFrames(1);
        // Id 11 is a queen, so the empty column refuses it, while id 12, a king, is taken.
        Assert.False(column.Accepts(NewCard(11)));
        Card king = NewCard(12);
        Assert.True(column.Accepts(king));
        column.AddCard(king);
        Settle();
        Assert.True(column.Accepts(NewCard(13 + 11)));   // red queen
        Assert.False(column.Accepts(NewCard(26 + 11)));  // black queen
        Assert.False(column.Accepts(NewCard(13 + 10)));  // red jack
    }

    [Fact]
    public void AnAcePileTakesAnAceThenTheSameSuitUpOneCardAtATime()
    {
        CardStack ace = GameScenes.Stack("Ace", null, 0, 0, "ace");
        CardStack column = GameScenes.Stack("Column", null, 5, 0, "column");
        Engine.RunFrames(1);
        // Id 1 is a two of spades, which the empty ace pile refuses. After the ace of spades (id
        // 0) it fits, but 14, the two of hearts, does not.
        Assert.False(ace.Accepts(NewCard(1)));
        Card a = NewCard(0);
        Assert.True(ace.Accepts(a));
        ace.AddCard(a);
        Settle();
        Assert.True(ace.Accepts(NewCard(1)));
        Assert.False(ace.Accepts(NewCard(14)));
        // A two of spades carrying a red ace is a run, and runs never go up.
        Card two = NewCard(1);
        column.AddCard(two);
        column.AddCard(NewCard(13));
        Settle();
        Assert.False(ace.Accepts(two));
    }

    [Fact]
    public void TheRadPileTakesAnyCardFromTheFaceUpPileOnly()
    {
        CardStack rad = GameScenes.Stack("Rad", null, 0, 0, "rad");
        CardStack play = GameScenes.Stack("Play", null, 5, 0, "play");
        CardStack column = GameScenes.Stack("Column", null, 10, 0, "column");
        Engine.RunFrames(1);
        // Id 30 is a 5 of suit 2 (30 % 13 = 4, 30 / 13 = 2), and 12 is the king of spades. Both
        // are face up, so only the pile they sit on decides.
        Card fromPlay = NewCard(30), fromColumn = NewCard(12);
        play.AddCard(fromPlay);
        column.AddCard(fromColumn);
        Settle();
        Assert.True(rad.Accepts(fromPlay));
        Assert.False(rad.Accepts(fromColumn));
    }
}
