/*
 * These tests play the table through typed input. Most of them stack the deal with OpenTable so
 * that each move is known in advance. Card Ids are suit * 13 + value, with value 0 as the ace, so
 * Id(Spades, 7) is the eight of spades. Several tests reboot the Player to check that the counted
 * stats were saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TableTests : TableTest
{
    [Fact]
    public void StartPlaysTheQuoteThenShowsTheTitle()
    {
        Player.Boot();
        string quote = Run("wait 1", "show");
        // Joining with a bar gives a bar only when there are at least two quotes or a quote
        // already contains one.
        Assert.Contains("|", string.Join("|", ((string[])Inspector.Get(Object.FindObjectOfType<Quote>(), "quotes"))));
        Assert.Matches("text (Every card|The deck|Solitaire)", quote);
        // Nine seconds later the title has replaced the quote.
        string title = Run("wait 9", "show");
        Assert.Contains("button [START]", title);
        Assert.DoesNotMatch("text (Every card|The deck|Solitaire)", title);
    }

    [Fact]
    public void StartDealsSevenColumnsAndCountsTheGame()
    {
        OpenTable();
        for (int j = 0; j < 7; j++)
        {
            Card[] cards = Columns[j].GetComponentsInChildren<Card>();
            // Column j holds j + 1 cards with only its top card face up, which leaves 52 - 28 = 24
            // cards in the draw pile.
            Assert.Equal(j + 1, cards.Length);
            Assert.True(cards.Last().Revealed);
            Assert.All(cards.Take(j), c => Assert.False(c.Revealed));
        }
        Assert.Equal(24, DrawPile.CardCount);
        Assert.Equal(1, Settings.CheckSetting(Settings.Setting.Games));
        Player.Boot();
        Assert.Equal(1, Settings.CheckSetting(Settings.Setting.Games));
    }

    [Fact]
    public void DrawTurnsThreeOrOneAndASecondPassWithoutAMoveSaysStuck()
    {
        OpenTable();
        Run("move " + At(DrawPile), "click", "wait 1");
        Assert.Equal(3, FaceUpPile.CardCount);
        Assert.True(Top(FaceUpPile).Revealed);
        // Key D switches drawing to one card at a time, so the next click adds one card: 3 becomes
        // 4.
        Run("key D", "wait 0.5", "click", "wait 1");
        Assert.Equal(4, FaceUpPile.CardCount);
        while (DrawPile.CardCount > 0) Run("click", "wait 0.5");
        // Clicking the empty draw pile turns the whole face-up pile back over: 24 in the draw pile
        // and 0 face up.
        Run("click", "wait 1");
        Assert.Equal(24, DrawPile.CardCount);
        Assert.Equal(0, FaceUpPile.CardCount);
        string shown = "";
        while (DrawPile.CardCount > 0) shown += Run("click", "wait 0.5", "show");
        Assert.Contains("text Stuck? Time to GET RAD!", shown);
    }

    [Fact]
    public void DragMovesLegalCardsAndRunsAndTurnsUpTheCardLeftOnTop()
    {
        OpenTable(
            new[] { Id(Diamonds, 1) },
            new[] { Id(Clubs, 12), Id(Hearts, 8) },
            new[] { Id(Clubs, 1), Id(Hearts, 2), Id(Spades, 7) },
            new[] { Id(Clubs, 2), Id(Hearts, 3), Id(Hearts, 4), Id(Clubs, 9) },
            new[] { Id(Clubs, 3), Id(Hearts, 5), Id(Hearts, 6), Id(Hearts, 7), Id(Clubs, 4) });
        // The eight of spades, on the three of hearts, goes onto the nine of hearts; the three,
        // Value 2, is then the top face-up card.
        Card eight = Top(Columns[2]), nine = Top(Columns[1]);
        Run("move " + At(eight), "down", "move " + At(nine), "up", "wait 1");
        Assert.Same(Columns[1], eight.Stack);
        Assert.True(Columns[2].GetTopVisibleCard().Value == 2);
        // The nine is taken by its top edge, which the eight does not cover.
        Run("move " + At(nine, 40), "down", "move " + At(Top(Columns[3])), "up", "wait 1");
        Assert.Same(Columns[3], nine.Stack);
        Assert.Same(Columns[3], eight.Stack);
        Assert.Equal(6, Columns[3].CardCount);
        Assert.Equal("K ♣", Columns[1].GetTopVisibleCard().ToString());
        // A two of diamonds on a five of clubs goes back, and the column says why.
        Card two = Top(Columns[0]);
        // The two of diamonds is dropped on the five of clubs.
        Run("move " + At(two), "down", "move " + At(Top(Columns[4])), "up");
        Assert.Contains("text KINGS ONLY ON EMPTY COLUMNS", Run("show"));
        Run("wait 1");
        Assert.Same(Columns[0], two.Stack);
    }
}

public class TableMoreTests : TableTest
{
    [Fact]
    public void DoubleClickPutsACardUpAndRightClickOrAutomatePutUpAllTheyCan()
    {
        // Turns up the jack of clubs, the queen of clubs and the ace of diamonds, in that order,
        // on the first draw.
        Draw = new[] { Id(Clubs, 10), Id(Clubs, 11), Id(Diamonds, 0) };
        OpenTable(
            new[] { Id(Spades, 0) },
            new[] { Id(Spades, 2), Id(Spades, 1) },
            new[] { Id(Clubs, 12), Id(Hearts, 0) },
            new[] { Id(Diamonds, 12), Id(Hearts, 1) },
            new[] { Id(Clubs, 8) },
            new[] { Id(Clubs, 7) },
            new[] { Id(Clubs, 6) });
        Card ace = Top(Columns[0]);
        // Two clicks 0.1 seconds apart make a double click, which puts the ace of spades up.
        Run("move " + At(ace), "click", "wait 0.1", "click", "wait 1");
        Assert.Contains(Aces, a => a == ace.Stack);
        Run("press AUTOMATE", "wait 3");
        // Automate adds the two and three of spades and the ace and two of hearts: 1 + 4 = 5 cards
        // up.
        Assert.Equal(5, Aces.Sum(a => a.CardCount));
        // The right click puts up the ace of diamonds from the three drawn cards, leaving the jack
        // and queen face up.
        Run("move " + At(DrawPile), "click", "wait 1", "rclick", "wait 2");
        Assert.Equal(6, Aces.Sum(a => a.CardCount));
        Assert.Equal(2, FaceUpPile.CardCount);
    }

    [Fact]
    public void EmptyColumnsWinCountTheWinAndReturnToTheTitle()
    {
        OpenWinningTable();
        // Every column is stacked to go up in order from the ace, so one right click can clear the
        // table.
        Run("rclick", "wait 12");
        Assert.Equal(2, Settings.CheckSetting(Settings.Setting.FreeGames));
        Assert.Equal(1, Settings.CheckSetting(Settings.Setting.Wins));
        // Just after the win, either the table is still there with a physics body in play or it
        // has already gone.
        Assert.True(Object.FindObjectOfType<Rigidbody2D>() != null || Table == null);
        Run("wait 8");
        Assert.Null(Object.FindObjectOfType<Table>());
        Assert.Contains("button [START]", Run("show"));
        Player.Boot();
        Assert.Equal(1, Settings.CheckSetting(Settings.Setting.Wins));
    }

    [Fact]
    public void WithNothingLeftToPlayTheHiddenCardsGoBackToTheDrawPile()
    {
        // Each column shows one spade, from the six to the queen; no two can go on each other and
        // none can go up.
        OpenTable(new[] { Id(Spades, 5) }, new[] { Id(Spades, 6) }, new[] { Id(Spades, 7) }, new[] { Id(Spades, 8) },
            new[] { Id(Spades, 9) }, new[] { Id(Spades, 10) }, new[] { Id(Spades, 11) });
        while (DrawPile.CardCount > 0) Object.Destroy(DrawPile.RemoveTopCard().gameObject);
        // After the draw pile is emptied, clicking it gathers the hidden cards: 52 - 24 - 7 = 21,
        // leaving each column with its one face-up card.
        Run("move " + At(DrawPile), "click", "wait 4");
        Assert.Equal(21, DrawPile.CardCount);
        Assert.All(Columns, c => Assert.Equal(1, c.CardCount));
    }

    [Fact]
    public void PickingUpShowsWhereTheCardGoesAndPeeksBeneathIt()
    {
        OpenTable(new[] { Id(Hearts, 0) }, new[] { Id(Hearts, 8) }, new[] { Id(Clubs, 9), Id(Spades, 7) }, new[] { Id(Diamonds, 5) });
        // The card just below the top of column 2 is the hidden ten of clubs, under the eight of
        // spades.
        Card hidden = Columns[2].GetComponentsInChildren<Card>()[1];
        Run("move " + At(Top(Columns[2])), "down", "wait 0.3");
        Assert.False(((GameObject)Inspector.Get(hidden, "back")).activeSelf);
        Assert.False(hidden.Revealed);
        // The eight of spades can go only on the red nine in column 1, so only that column shows
        // its hint arrow and not the one holding the six of diamonds.
        Assert.True(Columns[1].GetComponentInChildren<DropZone>().gameObject.activeSelf);
        Assert.True(((GameObject)Inspector.Get(Columns[1], "hintArrow")).activeSelf);
        Assert.False(((GameObject)Inspector.Get(Columns[3], "hintArrow")).activeSelf);
        Run("wait 0.5");
        // The peek lasts less than 0.8 seconds, after which the card's back shows again.
        Assert.True(((GameObject)Inspector.Get(hidden, "back")).activeSelf);
    }

    [Fact]
    public void EachPressAddsTheTimeSinceTheLastToTheTimeStat()
    {
        OpenTable();
        // The first press sets the time from which the next press is measured.
        Run("move 640 780", "click");
        float before = Settings.CheckSetting(Settings.Setting.Time);
        Run("wait 36", "click");
        // 36 seconds add about 0.01 to the stat, which fits time kept in hours: 36 / 3600 = 0.01.
        Assert.InRange(Settings.CheckSetting(Settings.Setting.Time) - before, 0.0099f, 0.0102f);
    }
}
