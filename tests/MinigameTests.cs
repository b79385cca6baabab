using System.Linq;
using UnityEngine;
using Xunit;

public class GetRadTests : MinigameTest
{
    [Fact]
    public void MemoryAPairWinsThatCardAndAMissTurnsBothDown()
    {
        GetRad("Memory");
        Run("wait 6");
        Card[] cards = Game.GetComponentsInChildren<Card>();
        Assert.Equal(42, cards.Length);
        var pair = cards.Where(c => c.Id != StartId).GroupBy(c => c.Id).First(g => g.Count() >= 2).Take(2).ToArray();
        Card other = cards.First(c => c.Id != pair[0].Id);
        Run("move " + At(pair[0]), "click", "move " + At(other), "click", "wait 1");
        Assert.False(pair[0].Revealed);
        Assert.False(other.Revealed);
        Run("move " + At(pair[0]), "click", "move " + At(pair[1]), "click");
        Assert.Equal(pair[0].Id, BackOnTable(3).Id);
    }
}
