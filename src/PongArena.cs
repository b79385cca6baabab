/*
 * Spawns and tracks the Pong balls for this minigame and hands each ball the wall colliders. Start
 * waits one second, then launches one ball up and one down. Brick and paddle multi-ball events add
 * more balls at a given position. Each lost ball is removed, destroyed and counted as a stat, and
 * the game closes through Navigator once none are left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PongArena : MonoBehaviour
{

    [SerializeField] private PongBall pf_ball = null;
    /// <summary>
    /// Created in Start, so the spawn handlers below rely on Start having run before they add to
    /// it.
    /// </summary>
    private List<PongBall> balls;
    private Navigator navigator;
    private Minigame minig;

    [SerializeField] private Transform brickZone = null;

    [SerializeField] private Collider2D LeftWall = null;
    [SerializeField] private Collider2D RightWall = null;

    private void Awake()
    {
        navigator = GetComponent<Navigator>();
        minig = GetComponent<Minigame>();
    }

    private void BallMulti(Vector2 position)
    {
        // Two new balls; they head up when the split happened below y 0, down otherwise.
        for (int i = 0; i < 2; i++)
        {
            PongBall p = Instantiate(pf_ball, transform);
            p.transform.position = position;
            p.StartUp = position.y < 0;
            p.OnBallLoss += OnBallLoss;
            balls.Add(p);
        }
    }

    private void BrickMulti(Vector2 position)
    {
        PongBall p = Instantiate(pf_ball, transform);
        // Starts at 12 instead of the default 5, so two paddle hits raise it to 14 and then 15,
        // and the third hit splits it.
        p.Speed = 12;
        p.transform.position = position;
        p.OnBallLoss += OnBallLoss;
        balls.Add(p);
    }

    private void PongBall_OnBallCreated(PongBall pb)
    {
        pb.LeftWall = LeftWall;
        pb.RightWall = RightWall;
    }

    private void OnEnable()
    {
        Brick.OnMultiBalll += BrickMulti;
        PongBall.OnMultiBalll += BallMulti;
        // Raised from every PongBall's Start, so balls created by any path get the walls.
        PongBall.OnBallAdded += PongBall_OnBallCreated;
        ArenaCard.OnCardHit += OnCardHit;
    }

    private void OnDisable()
    {
        Brick.OnMultiBalll -= BrickMulti;
        PongBall.OnMultiBalll -= BallMulti;
        ArenaCard.OnCardHit -= OnCardHit;
        PongBall.OnBallAdded -= PongBall_OnBallCreated;
    }

    IEnumerator Start()
    {
        balls = new List<PongBall>();
        for (int i = 0; i < 1; i++)
        {
            yield return new WaitForSeconds(1f);
            PongBall p = Instantiate(pf_ball, transform);
            p.OnBallLoss += OnBallLoss;
            balls.Add(p);

            p = Instantiate(pf_ball, transform);
            p.StartUp = true;
            p.OnBallLoss += OnBallLoss;
            balls.Add(p);
        }
    }

    public void Replay()
    {
        PongBall p = Instantiate(pf_ball, transform);
        p.transform.position = new Vector2(0f, 0f);
        p.OnBallLoss += OnBallLoss;
        balls.Add(p);
    }

    private void OnCardHit(Card card)
    {
        minig.CardSwapNextGood();
    }

    private void OnBallLoss(PongBall pb)
    {
        pb.OnBallLoss -= OnBallLoss;
        balls.Remove(pb);
        Destroy(pb.gameObject);
        Settings.IncrementStat(Settings.Setting.Balls);
        Settings.SynchStats();
        // A paddle split raises the multi-ball event before the loss event, so the two
        // replacements are already listed and the count never reaches zero there.
        if (balls.Count < 1)
        {
            navigator.CloseGame();
        }
    }
}
