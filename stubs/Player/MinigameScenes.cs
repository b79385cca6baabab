// Stand-in for the eleven minigame scene files, built in code.
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class GameScenes
{
    static void RegisterMinigames()
    {
        SceneManager.Register("Memory", BuildMemory);
        SceneManager.Register("Mines", BuildMines);
        SceneManager.Register("Claw", BuildClaw);
        SceneManager.Register("Baseball", BuildBaseball);
        SceneManager.Register("KeepAlive", BuildKeepAlive);
        SceneManager.Register("Flappy", BuildFlappy);
        SceneManager.Register("Fishing", BuildFishing);
        SceneManager.Register("Pachinko", BuildPachinko);
        SceneManager.Register("Snake", BuildSnake);
        SceneManager.Register("Pong", BuildPong);
        SceneManager.Register("MixUp", BuildMixUp);
    }

    /// <summary>A minigame's root: Minigame with the shared assets, and a Navigator.</summary>
    static GameObject Game(string name)
    {
        GameObject g = Obj(name);
        Add<Minigame>(g, "Stacks", GameAssets.Stacks, "staticDeck", GameAssets.Deck, "staticCard", GameAssets.Card);
        g.AddComponent<Navigator>();
        return g;
    }

    /// <summary>A pointer that follows the mouse, with its cursor sprite.</summary>
    static GameObject Pointer(Transform parent, bool x = true, bool y = true)
    {
        GameObject g = Obj("Pointer", parent, 0, 0, -5);
        Obj("Cursor", g.transform).AddComponent<SpriteRenderer>();
        Add<PaddleControl>(g, "trackX", x, "trackY", y);
        return g;
    }

    static T Mouse<T>(Transform parent) where T : MonoBehaviour =>
        Add<T>(Pointer(parent), "Waiting", new Sprite { name = "Waiting" }, "Pointer", new Sprite { name = "Pointer" });

    static T Collider2D<T>(GameObject g, float x, float y, bool trigger, float w = 1, float h = 1) where T : Collider2D
    {
        T c = g.AddComponent<T>();
        c.offset = new Vector2(x, y);
        c.isTrigger = trigger;
        if (c is BoxCollider2D b) b.size = new Vector2(w, h);
        if (c is CircleCollider2D r) r.radius = w / 2;
        return c;
    }

    static Rigidbody2D Body(GameObject g, bool kinematic, float gravity = 1, float mass = 1)
    {
        Rigidbody2D rb = g.AddComponent<Rigidbody2D>();
        rb.isKinematic = kinematic;
        rb.gravityScale = gravity;
        rb.mass = mass;
        return rb;
    }

    static Card SceneCard(Transform parent, float x, float y)
    {
        Card c = Object.Instantiate(CardPrefab(), parent);
        c.transform.localPosition = new Vector3(x, y, 0);
        return c;
    }

    static void BuildMemory()
    {
        GameObject g = Game("Memory");
        Add<MatchGame>(g, "pf_card", CardPrefab(), "mouse", Mouse<MatchGameMouse>(g.transform));
    }

    static void BuildMines()
    {
        GameObject g = Game("Mines");
        GameObject tile = Inspector.Prefab("Tile");
        Box(tile, 1.5f, 1.5f);
        Add<MineTile>(tile, "text", Text("Number", tile.transform, 0, 0), "top", Obj("Top", tile.transform, 0, 0, -0.1f));
        Add<MinesGame>(g, "mouse", Mouse<TwoButtonMouse>(g.transform), "pf_Tile", tile.GetComponent<MineTile>(),
            "cardSpot", Obj("CardSpot", g.transform, 10, 0).transform, "Width", 8, "Height", 9);
    }

    static void BuildClaw()
    {
        GameObject g = Game("Claw");
        GameObject toy = Obj("Toy", g.transform);
        // No solver holds the toys up, so they float where they fall from.
        Body(toy, false, 0);
        Collider2D<BoxCollider2D>(toy, 0, 0, false, 1.2f, 1.6f);
        Add<ClawGameCard>(toy, "Number", Text("Number", toy.transform, 0, 0.3f), "Suit", Text("Suit", toy.transform, 0, -0.3f));
        GameObject claw = Obj("Claw", g.transform, 0, 8);
        var chain = new SpringJoint2D[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject link = Obj("Link " + i, claw.transform, 0, -i);
            Body(link, true);
            chain[i] = link.AddComponent<SpringJoint2D>();
            chain[i].distance = 0.3f;
        }
        HingeJoint2D Arm(string name, float x)
        {
            GameObject arm = Obj(name, claw.transform, x, -3);
            Body(arm, true);
            Collider2D<BoxCollider2D>(arm, 0, 0, false, 0.3f, 1.2f);
            return arm.AddComponent<HingeJoint2D>();
        }
        Add<PaddleControl>(claw, "trackX", false, "trackY", false);
        Add<ClawMech>(claw, "chain", chain, "leftArm", Arm("Left Arm", -0.8f), "rightArm", Arm("Right Arm", 0.8f), "dropDistance", 4f,
            "gripMaterial", new PhysicsMaterial2D { name = "Grip", friction = 1 }, "slipMaterial", new PhysicsMaterial2D { name = "Slip", friction = 0 });
        GameObject chute = Obj("Chute", g.transform, -7, -6);
        Collider2D<BoxCollider2D>(chute, 0, 0, false, 3, 1);
        Add<ClawGameWin>(chute, "minig", g.GetComponent<Minigame>());
        Add<ClawGame>(g, "Toy", toy.GetComponent<ClawGameCard>(), "clawMech", claw.GetComponent<PaddleControl>());
    }

    static void BuildBaseball()
    {
        GameObject g = Game("Baseball");
        // The ball is pitched down the right side, past the bat and into the strike zone.
        GameObject ball = Obj("Ball", g.transform, 12, 10);
        Body(ball, false, 1, 2);
        Collider2D<CircleCollider2D>(ball, 0, 0, false, 0.6f);
        GameObject bat = Obj("Bat", g.transform, 11, -6);
        Body(bat, true);
        Collider2D<BoxCollider2D>(bat, 0, 0, false, 3, 0.4f);
        bat.AddComponent<HingeJoint2D>();
        bat.AddComponent<BaseballBat>();
        GameObject strike = Obj("Strike", g.transform, 0, -9);
        Collider2D<BoxCollider2D>(strike, 0, 0, true, 40, 1);
        strike.AddComponent<BaseballStrike>();
        GameObject run = Obj("Run", g.transform, 0, 14);
        Collider2D<BoxCollider2D>(run, 0, 0, true, 40, 1);
        run.AddComponent<BaseballRun>();
        var cards = new Card[3];
        for (int i = 0; i < 3; i++)
        {
            cards[i] = SceneCard(g.transform, -6 + 6 * i, 5);
            Collider2D<BoxCollider2D>(cards[i].gameObject, 0, 0, true, 2, 2.7f);
            cards[i].gameObject.AddComponent<BaseballCard>();
        }
        Add<Baseball>(g, "Ball", ball.GetComponent<Rigidbody2D>(), "strikeText", Text("Strikes", g.transform, 0, 9.5f), "cards", cards);
    }

    static void BuildKeepAlive()
    {
        GameObject g = Game("KeepAlive");
        GameObject bouncer = Obj("Bouncer", g.transform, 0, 6);
        Body(bouncer, false);
        Collider2D<BoxCollider2D>(bouncer, 0, 0, false, 2, 2.7f);
        bouncer.AddComponent<Bouncer>();
        GameObject paddle = Pointer(g.transform, true, false);
        paddle.transform.localPosition = new Vector3(0, -8, 0);
        Collider2D<BoxCollider2D>(paddle, 0, 0, true, 4, 0.5f);
        Add<BouncerGame>(g, "bouncer", bouncer.GetComponent<Bouncer>());
    }

    static void BuildFlappy()
    {
        GameObject g = Game("Flappy");
        GameObject flapper = Obj("Flapper", g.transform);
        Body(flapper, true);
        Collider2D<BoxCollider2D>(flapper, 0, 0, true, 1, 1);
        Transform left = Obj("Wing L", flapper.transform, -0.6f, 0).transform, right = Obj("Wing R", flapper.transform, 0.6f, 0).transform;
        left.localScale = new Vector3(-1, 1, 1);
        Add<Flapper>(flapper, "wings", new[] { left, right });
        // Ground and sky end a fall or a climb; like the pipes, they are told from the gap by offset.
        GameObject bounds = Obj("Bounds", g.transform);
        Collider2D<BoxCollider2D>(bounds, 0, -11.5f, false, 40, 1);
        Collider2D<BoxCollider2D>(bounds, 0, 11.5f, false, 40, 1);
        GameObject obstacle = Obj("Obstacle", g.transform, 8, 0);
        Collider2D<BoxCollider2D>(obstacle, 0, 7, false, 1, 10);
        Collider2D<BoxCollider2D>(obstacle, 0, -7, false, 1, 10);
        Collider2D<BoxCollider2D>(obstacle, 0, 0, true, 0.5f, 4);
        obstacle.AddComponent<FlappyObstacle>();
        Add<FlappyGame>(g, "flapper", flapper.transform);
    }

    static void BuildFishing()
    {
        GameObject g = Game("Fishing");
        g.AddComponent<LineRenderer>();
        GameObject water = Obj("TopWater", g.transform, 0, -2);
        water.AddComponent<LineRenderer>().positionCount = 4;
        water.AddComponent<FishingTopWater>();
        GameObject splash = Obj("Splash", g.transform, 2, -2);
        splash.AddComponent<ParticleSystem>();
        Add<FishingRod>(g, "bobber", Obj("Bobber", g.transform, 2, -2).transform, "splash", splash.GetComponent<ParticleSystem>(),
            "hook", Obj("Hook", g.transform, 2, 3).transform);
    }

    static void BuildPachinko()
    {
        GameObject g = Game("Pachinko");
        GameObject ball = Obj("Ball", g.transform, 0, -8);
        Body(ball, false);
        Collider2D<CircleCollider2D>(ball, 0, 0, false, 0.5f);
        ball.AddComponent<PachinkoBall>();
        GameObject target = Obj("Target", g.transform, 0, 8);
        Collider2D<BoxCollider2D>(target, 0, 0, true, 2, 2.7f);
        target.AddComponent<PachinkoTarget>();
        var spinners = new Spin[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject s = Obj("Spinner " + i, g.transform, 0, -4 + 3 * i);
            Collider2D<BoxCollider2D>(s, 0, 0, false, 2, 0.3f);
            spinners[i] = Add<Spin>(s, "speed", 90f);
        }
        GameObject gate = Obj("Gate", g.transform, 0, 6);
        Add<PachinkoGate>(gate, "spinners", spinners, "doors", new[] { Obj("Door L", gate.transform, -1.5f, 0).transform, Obj("Door R", gate.transform, 1.5f, 0).transform });
        Pointer(g.transform, false, false);
        TMP_Text header = Text("Header", g.transform, 0, 10, "GATE OPEN!");
        Add<Pachinko>(g, "Ball", ball.GetComponent<Rigidbody2D>(), "BallCount", 30, "OriginPos", Obj("Origin", g.transform, 0, -8).transform,
            "AimRange", new Vector2(400, 1200), "target", target.GetComponent<PachinkoTarget>(), "TextBallsLeft", Text("BallsLeft", g.transform, -10, 10),
            "Header", header, "spinners", spinners, "power", Obj("Power", g.transform, -10, -9).transform);
    }

    static void BuildSnake()
    {
        GameObject g = Game("Snake");
        GameObject head = Obj("Head", g.transform);
        Body(head, true);
        Collider2D<BoxCollider2D>(head, 0, 0, true, 0.8f, 0.8f);
        head.AddComponent<WormPart>();
        GameObject food = Obj("Food", g.transform, 3, 3);
        Collider2D<BoxCollider2D>(food, 0, 0, true, 0.8f, 0.8f);
        Add<WormFood>(food, "cc", Add<ClawGameCard>(food, "Number", Text("Number", food.transform, 0, 0.2f), "Suit", Text("Suit", food.transform, 0, -0.2f)));
        GameObject walls = Obj("Walls", g.transform);
        Collider2D<BoxCollider2D>(walls, -8, 0, true, 1, 17);
        Collider2D<BoxCollider2D>(walls, 8, 0, true, 1, 17);
        Collider2D<BoxCollider2D>(walls, 0, -8, true, 17, 1);
        Collider2D<BoxCollider2D>(walls, 0, 8, true, 17, 1);
        Add<Worm>(g, "stepDistance", 1f, "width", 8, "height", 8, "stepTime", 0.25f, "head", head.GetComponent<WormPart>(),
            "food", food.GetComponent<WormFood>(), "cardSpot", Obj("CardSpot", g.transform, 12, 0).transform);
    }

    static void BuildPong()
    {
        GameObject g = Game("Pong");
        GameObject ball = Inspector.Prefab("Ball");
        ball.transform.localPosition = new Vector3(0, -3, 0);
        Body(ball, true);
        Collider2D<CircleCollider2D>(ball, 0, 0, true, 0.6f);
        ball.AddComponent<PongBall>();
        GameObject walls = Obj("Walls", g.transform);
        Collider2D left = Collider2D<BoxCollider2D>(walls, -9.5f, 0, true, 1, 30), right = Collider2D<BoxCollider2D>(walls, 9.5f, 0, true, 1, 30);
        GameObject paddle = Pointer(g.transform, true, false);
        paddle.transform.localPosition = new Vector3(0, -10, 0);
        Collider2D<BoxCollider2D>(paddle, 0, 0, true, 3, 0.5f);
        GameObject enemy = Obj("Enemy", g.transform, 0, 10);
        Collider2D<BoxCollider2D>(enemy, 0, 0, true, 3, 0.5f);
        enemy.AddComponent<EnemyPaddle>();
        Add<BallTracker>(enemy, "Speed", 6f);
        Brick BrickPrefab(string name, int hits, bool multi)
        {
            GameObject b = Inspector.Prefab(name);
            Collider2D<BoxCollider2D>(b, 0, 0, true, 1, 0.5f);
            Obj("Line", b.transform).AddComponent<LineRenderer>();
            return Add<Brick>(b, "hits", hits, "multiBall", multi, "colors", new[] { Color.red, Color.yellow });
        }
        GameObject zone = Obj("Bricks", g.transform, 0, 6);
        Add<BrickZone>(zone, "pf_brick", new[] { BrickPrefab("Brick", 0, false), BrickPrefab("Hard Brick", 1, false), BrickPrefab("Multi Brick", 0, true), null });
        GameObject card = Obj("ArenaCard", g.transform, 0, 1);
        Collider2D<BoxCollider2D>(card, 0, 0, true, 2, 2.7f);
        Add<ArenaCard>(card, "staticCard", GameAssets.Card);
        Add<PongArena>(g, "pf_ball", ball.GetComponent<PongBall>(), "brickZone", zone.transform, "LeftWall", left, "RightWall", right);
    }

    static void BuildMixUp()
    {
        GameObject g = Game("MixUp");
        var cards = new Card[3];
        for (int i = 0; i < 3; i++) cards[i] = SceneCard(g.transform, 0, -4 + 4 * i);
        Add<MixUp>(g, "cards", cards, "mouse", Mouse<MatchGameMouse>(g.transform), "tx", Text("Tip", g.transform, 0, -8, "PICK A CARD").gameObject);
    }
}
