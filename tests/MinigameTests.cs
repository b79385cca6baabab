/*
 * Each minigame is played from the table through GetRad or DropOnRad, then driven with typed
 * input, single frame steps and private fields read through Inspector. Most tests check the trade
 * in two places: Traded, the card the game is holding, must differ from StartId, the card dropped
 * on the rad pile. BackOnTable must then find the expected card on the face-up pile once the table
 * is back. Where a shot would need a precise player, the test moves an object onto its target and
 * lets the engine raise the contact.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GetRadTests : MinigameTest
{
    /// <summary>
    /// Does the same draw and drop as GetRad but leaves the game mask alone and does not wait for a
    /// scene, so the caller can check what the drop leads to; it returns the screen text shown 2.5
    /// seconds after the drop.
    /// </summary>
    string DropOnRad()
    {
        Run("move " + At(DrawPile), "click", "wait 1");
        Card card = Top(FaceUpPile);
        StartId = card.Id;
        return Run("move " + At(card), "down", "move " + At(RadPile), "up", "wait 2.5", "show");
    }

    [Fact]
    public void TheRadPilePlaysAnUnlockedGameAndGiveUpBringsTheCardBack()
    {
        OpenTable();
        string quote = DropOnRad();
        Assert.Contains("text LET'S PLAY", quote);
        Run("wait 4");
        string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        // UnlockedCode is not set here, so the test expects the rad pile to pick one of the first
        // three entries of the game list.
        Assert.Contains(scene, GameAssets.Games.games.Take(3).Select(g => g.gameScene));
        Run("press GIVE UP");
        Assert.Equal(StartId, BackOnTable(2).Id);
    }

    [Fact]
    public void ASceneKeyDuringAGameClosesItAndTheTableAndAKeyDuringThatNavigationIsDropped()
    {
        GetRad("Memory");
        // T arrives two seconds into the game and R 0.3 seconds later, while the scene change from
        // T is still running, so R must be ignored for the run to end on Title.
        Run("wait 2", "key T", "wait 0.3", "key R", "wait 4");
        Assert.Equal("Title", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(2, UnityEngine.SceneManagement.SceneManager.sceneCount);
        Assert.Null(Table);
    }

    [Fact]
    public void WithEveryGameOffTheCardComesStraightBack()
    {
        OpenTable();
        // All eleven low bits are set; GetRad clears the wanted game's bit to leave only that game
        // on, so here no game is left on.
        Settings.SetSetting(Settings.Setting.MinigameMask, (1 << 11) - 1);
        Assert.DoesNotContain("LET'S PLAY", DropOnRad());
        Assert.Equal(StartId, Top(FaceUpPile).Id);
        // The rad pile must hold no card afterwards, so the card dropped on it went back to the
        // face-up pile rather than staying there.
        Assert.Empty(RadPile.GetComponentsInChildren<Card>());
    }

    [Fact]
    public void MemoryAPairWinsThatCardAndAMissTurnsBothDown()
    {
        GetRad("Memory");
        Run("wait 7");
        Card[] cards = Game.GetComponentsInChildren<Card>();
        Assert.Equal(42, cards.Length);
        // Cards with the dropped card's Id are skipped, and the first Id that shows up at least
        // twice supplies the pair.
        var pair = cards.Where(c => c.Id != StartId).GroupBy(c => c.Id).First(g => g.Count() >= 2).Take(2).ToArray();
        Card other = cards.First(c => c.Id != pair[0].Id);
        // The first turn is a miss, so one second later both cards must be face down again.
        Run("move " + At(pair[0]), "click", "move " + At(other), "click", "wait 1");
        Assert.False(pair[0].Revealed);
        Assert.False(other.Revealed);
        Run("move " + At(pair[0]), "click", "move " + At(pair[1]), "click");
        Assert.Equal(pair[0].Id, BackOnTable(3).Id);
    }
}

public class MinesTests : MinigameTest
{
    /// <summary>
    /// Reads the private tiles grid on each access, so the test always sees the board the game is
    /// using now.
    /// </summary>
    MineTile[,] Tiles => (MineTile[,])Inspector.Get(Object.FindObjectOfType<MinesGame>(), "tiles");

    [Fact]
    public void MarkingThenClearingTradesAndMarkingEverythingLeftWins()
    {
        GetRad("Mines");
        Run("wait 3");
        MineTile first = Tiles[0, 0];
        // The first click on a tile marks it, and the second click on the same tile clears it.
        Run("move " + At(first), "click");
        Assert.True(first.Marked);
        Assert.Equal(10, Tiles.Cast<MineTile>().Count(t => t.Score == 10));
        // The test relies on the marked tile not being one of the ten score-10 tiles, so clearing
        // it trades a card instead of losing.
        Assert.NotEqual(10, first.Score);
        Run("click");
        Assert.True(first.Revealed);
        Assert.NotEqual(StartId, Traded.Id);
        // Each active tile still hidden and unmarked gets one click, which marks it; once every
        // tile is revealed or marked, the game is won.
        foreach (MineTile t in Tiles.Cast<MineTile>().Where(t => t.gameObject.activeInHierarchy && !t.Revealed && !t.Marked).ToList())
            Run("move " + At(t), "click");
        BackOnTable(4);
    }

    [Fact]
    public void ClearingAMarkedBombLoses()
    {
        GetRad("Mines");
        // A first click is made before any score-10 tile is looked up, in the same way the other
        // test counts the ten only after its first click.
        Run("wait 3", "move " + At(Tiles[4, 4]), "click");
        MineTile bomb = Tiles.Cast<MineTile>().First(t => t.Score == 10);
        // Click, click: the bomb is marked and then cleared, which must end the game with the
        // dropped card coming back.
        Run("move " + At(bomb), "click", "click", "wait 0.1");
        Assert.True(bomb.Revealed);
        Assert.Equal(StartId, BackOnTable(4).Id);
    }
}

public class ClawTests : MinigameTest
{
    [Fact]
    public void Fire1RunsTheClawAndAToyOnTheChuteWinsItsCard()
    {
        GetRad("Claw");
        Run("wait 3.5");
        ClawMech mech = Object.FindObjectOfType<ClawMech>();
        var paddle = mech.GetComponent<PaddleControl>();
        // TrackX is on while the claw follows the pointer; the click must turn it off and lower
        // the chain beyond 0.5.
        Assert.True(paddle.TrackX);
        Run("click", "wait 1");
        Assert.False(paddle.TrackX);
        Assert.True(((SpringJoint2D[])Inspector.Get(mech, "chain"))[0].distance > 0.5f);
        Run("wait 9.5");
        Assert.True(((HingeJoint2D)Inspector.Get(mech, "leftArm")).useMotor);
        // Polls every half second, for at most 20 seconds, until the claw has moved left of x
        // -5.5; tracking must still be off there and come back 1.5 seconds later.
        for (int i = 0; i < 40 && mech.transform.position.x > -5.5f; i++) Run("wait 0.5");
        Assert.False(paddle.TrackX);
        Run("wait 1.5");
        Assert.True(paddle.TrackX);
        // The claw carries no toy here, since no solver grips one: a toy is set on the chute,
        // and the engine sends the contact.
        ClawGameCard toy = Object.FindObjectsOfType<ClawGameCard>().First(t => t.Id != StartId);
        // Puts the toy on the win zone's position so that the engine reports the contact on the
        // next physics step.
        toy.transform.position = Object.FindObjectOfType<ClawGameWin>().transform.position;
        Assert.Equal(toy.Id, BackOnTable(3).Id);
    }
}

public class BallGameTests : MinigameTest
{
    [Fact]
    public void BaseballCardsPeekThenABallIntoACardTradesItAndThreeStrikesEnd()
    {
        GetRad("Baseball");
        Card[] cards = (Card[])Inspector.Get(Object.FindObjectOfType<Baseball>(), "cards");
        bool peeked = false;
        // Steps one frame at a time, for at most 300 frames, until the first card's back is hidden
        // while the card is still not revealed, which is the peek.
        for (int i = 0; i < 300 && !peeked; i++)
        {
            Engine.RunFrames(1);
            peeked = !((GameObject)Inspector.Get(cards[0], "back")).activeSelf && !cards[0].Revealed;
        }
        Assert.True(peeked);
        Rigidbody2D ball = null;
        // The ball is the first body heavier than mass 1, polled every 0.1 seconds for up to 10
        // seconds.
        for (int i = 0; i < 100 && ball == null; i++)
        {
            Run("wait 0.1");
            ball = Object.FindObjectsOfType<Rigidbody2D>().FirstOrDefault(b => b.mass > 1);
        }
        // The bat cannot knock the ball up without a solver: the ball is set on a card, and the
        // engine sends the trigger.
        ball.transform.position = cards[1].transform.position;
        Run("wait 0.1");
        Assert.True(cards[1].Revealed);
        Assert.Equal(cards[1].Id, Traded.Id);
        // An X must appear in the screen text within three seconds, and the game must end within
        // ten more.
        Assert.Contains("X", Run("wait 3", "show"));
        Assert.Equal(cards[1].Id, BackOnTable(10).Id);
    }

    [Fact]
    public void KeepAliveBouncesTheCardOnThePaddleUntilItDrops()
    {
        GetRad("KeepAlive");
        Run("wait 2");
        // Two seconds in, the game has already traded a card.
        Assert.NotEqual(StartId, Traded.Id);
        // Moving the pointer to the far left takes the paddle away, so the card falls and the game
        // ends.
        Run("move 0 400");
        BackOnTable(6);
    }

    [Fact]
    public void FlappyPassingAnObstacleTradesAndHittingOneEnds()
    {
        GetRad("Flappy");
        Transform flapper = Object.FindObjectOfType<Flapper>().transform;
        Run("click");
        // Flaps only while the bird is more than 0.5 below the gap's height and not rising; any
        // other frame is a single step, for at most 1200 frames. With no obstacle found, the
        // height aimed for is 0.
        for (int i = 0; i < 1200 && Traded.Id == StartId; i++)
        {
            FlappyObstacle next = Object.FindObjectsOfType<FlappyObstacle>().FirstOrDefault();
            float gap = next ? next.transform.position.y : 0;
            if (flapper.position.y < gap - 0.5f && flapper.GetComponent<Rigidbody2D>().velocity.y <= 0) Run("click");
            else Engine.RunFrames(1);
        }
        Assert.NotEqual(StartId, Traded.Id);
        BackOnTable(4);
    }

    [Fact]
    public void FishingAPullOutsideTheDipMissesAndOneInItLandsAGoodCard()
    {
        GetRad("Fishing");
        Transform bobber = (Transform)Inspector.Get(Object.FindObjectOfType<FishingRod>(), "bobber");
        float rest = bobber.localPosition.y;
        Run("click");
        // A click lifts the bobber 5 above its rest height, and it must be back at rest 1.1
        // seconds later; that pull came outside the dip and trades nothing.
        Assert.Equal(rest + 5, bobber.localPosition.y, 3);
        Run("wait 1.1");
        Assert.Equal(rest, bobber.localPosition.y, 3);
        // Waits frame by frame until the bobber sinks more than 0.7 below rest, then pulls inside
        // the dip.
        for (int i = 0; i < 1200 && bobber.localPosition.y > rest - 0.7f; i++) Engine.RunFrames(1);
        Run("click");
        Assert.NotEqual(StartId, Traded.Id);
        // A good card is one that some stack on the table, hidden stacks included, would accept.
        Assert.Contains(Table.GetComponentsInChildren<CardStack>(true), s => s.Accepts(Traded));
        BackOnTable(3);
    }

    [Fact]
    public void PachinkoShootsWithThePointersPowerAndEndsWhenTheBallsRunOut()
    {
        GetRad("Pachinko");
        Pachinko game = Object.FindObjectOfType<Pachinko>();
        // Holding the button at the far left for a second must show the header, set the first gate
        // door to 135 degrees and trade a card.
        Run("move 0 400", "down", "wait 1");
        Assert.True(((TMPro.TMP_Text)Inspector.Get(game, "Header")).gameObject.activeSelf);
        Assert.Equal(135, ((Transform[])Inspector.Get(Object.FindObjectOfType<PachinkoGate>(), "doors"))[0].eulerAngles.z, 1);
        Assert.NotEqual(StartId, Traded.Id);
        Run("wait 6", "up");
        // After six seconds of holding, no balls are left, and the game must return to the table
        // within eight seconds.
        Assert.Equal(0, (int)Inspector.Get(game, "BallCount"));
        BackOnTable(8);
    }
}

public class SnakePongMixUpTests : MinigameTest
{
    /// <summary>
    /// Maps each unit direction to the arrow key that turns the worm that way.
    /// </summary>
    static readonly (Vector3 dir, string key)[] Keys =
        { (Vector3.left, "LeftArrow"), (Vector3.right, "RightArrow"), (Vector3.up, "UpArrow"), (Vector3.down, "DownArrow") };

    [Fact]
    public void SnakeEatsFoodForItsCardAndAWallEndsIt()
    {
        GetRad("Snake");
        Worm worm = Object.FindObjectOfType<Worm>();
        Transform head = ((WormPart)Inspector.Get(worm, "head")).transform;
        for (int i = 0; i < 600 && Traded.Id == StartId; i++)
        {
            // Heads for the food, or back to the middle while none is out.
            WormFood food = Object.FindObjectsOfType<WormFood>().FirstOrDefault();
            // With no food out, the target is the middle, and the worm is only steered there once
            // its head is more than 5 away.
            Vector3 to = food ? food.transform.localPosition : Vector3.zero;
            if (food || head.localPosition.magnitude > 5)
            {
                Vector3 d = to - head.localPosition, motion = (Vector3)Inspector.Get(worm, "motion");
                // Moves along x until the head is within 0.1 of the target's x, then along y.
                Vector3 want = Mathf.Abs(d.x) > 0.1f ? new Vector3(Mathf.Sign(d.x), 0, 0) : new Vector3(0, Mathf.Sign(d.y), 0);
                // A reversal would turn the worm back into itself, so the axes are swapped to turn
                // it sideways instead: moving right with food to the left, want (-1, 0) becomes
                // (0, -1), a turn down.
                if (want == -motion) want = new Vector3(want.y, want.x, 0);
                Run("key " + Keys.First(k => k.dir == want).key);
            }
            Run("wait 0.1");
        }
        Assert.NotEqual(StartId, Traded.Id);
        // Once a card is traded, the worm is turned toward the side wall on its own half of the
        // field, and hitting that wall ends the game.
        Run("key " + (head.localPosition.x < 0 ? "LeftArrow" : "RightArrow"));
        BackOnTable(6);
    }

    [Fact]
    public void PongPaddleHitsSpeedBallsUpAndLostBallsCountUntilNoneAreLeft()
    {
        GetRad("Pong");
        Run("wait 1.5");
        // Runs for up to 1200 frames and stops once a card has been traded and some ball is faster
        // than 5.
        for (int i = 0; i < 1200 && (Traded.Id == StartId || !Object.FindObjectsOfType<PongBall>().Any(b => b.Speed > 5)); i++)
        {
            // Of the balls moving down, the lowest is the most urgent, so the pointer, and with it
            // the paddle, is put under that ball each frame.
            PongBall low = Object.FindObjectsOfType<PongBall>().Where(b => b.TrajectoryStep.y < 0).OrderBy(b => b.transform.position.y).FirstOrDefault();
            if (low) Input.mousePosition = Camera.main.WorldToScreenPoint(low.transform.position);
            Engine.RunFrames(1);
        }
        Assert.Contains(Object.FindObjectsOfType<PongBall>(), b => b.Speed > 5);
        Assert.NotEqual(StartId, Traded.Id);

        // A ball held for ten seconds just above the bricks' top row is met by each new row as it
        // appears there, and the bricks that appeared on it break.
        PongBall held = Object.FindObjectOfType<PongBall>();
        Transform zone = Object.FindObjectOfType<BrickZone>().transform;
        var seen = new HashSet<Brick>(Object.FindObjectsOfType<Brick>());
        var onBall = new List<Brick>();
        for (int i = 0; i < 600; i++)
        {
            // The position is set again every frame, so the ball stays one unit left of the zone's
            // origin and half a unit above it.
            held.transform.position = zone.TransformPoint(new Vector3(-1, 0.5f, 0));
            Engine.RunFrames(1);
            // HashSet.Add returns true only for a brick not seen before, so only new bricks within
            // one unit of x -1 are kept.
            onBall.AddRange(Object.FindObjectsOfType<Brick>().Where(b => seen.Add(b) && Mathf.Abs(b.transform.localPosition.x + 1) < 1));
        }
        // A destroyed Unity object compares equal to null, so a null entry means that one of those
        // bricks was broken.
        Assert.Contains(onBall, b => b == null);
        Run("move 0 400");
        // With the pointer at the far left, balls are lost; polls every half second, for up to 60
        // seconds, until the arena is gone.
        for (int i = 0; i < 120 && Object.FindObjectOfType<PongArena>() != null; i++) Run("wait 0.5");
        Assert.True(Settings.CheckSetting(Settings.Setting.Balls) >= 2);
        BackOnTable(2);
    }

    [Fact]
    public void MixUpHidesAShuffledCardAndPickingOneWinsIt()
    {
        GetRad("MixUp");
        Card[] cards = (Card[])Inspector.Get(Object.FindObjectOfType<MixUp>(), "cards");
        // All cards start face up; clicking the first one starts the shuffle.
        Assert.All(cards, c => Assert.True(c.Revealed));
        Run("move " + At(cards[0]), "click", "wait 1");
        MatchGameMouse mouse = Object.FindObjectOfType<MatchGameMouse>();
        // Waits while the mouse is locked, for up to 20 seconds; after that every card must be
        // face down.
        for (int i = 0; i < 40 && mouse.Locked; i++) Run("wait 0.5");
        Assert.All(cards, c => Assert.False(c.Revealed));
        Card pick = cards[2];
        Run("move " + At(pick), "click");
        Assert.Equal(pick.Id, BackOnTable(3).Id);
    }
}
