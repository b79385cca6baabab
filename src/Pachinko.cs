/*
 * Runs a ball-launching minigame: while the player holds down, balls fire upward from OriginPos
 * with a force set by the paddle's horizontal position, and the Minigame component's card rides on
 * the target. Target hits and spinners turning off add to Payout, and each hit swaps in the next
 * good card. Balls that fall below the origin are destroyed, and the game ends a second after the
 * last ball is gone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class Pachinko : MonoBehaviour
{
    [SerializeField] private Rigidbody2D Ball;
    [SerializeField] private int BallCount = 1000;
    [SerializeField] private Transform OriginPos;

    /// <summary>
    /// Set to one unit below OriginPos, so a ball sent here falls under the origin line and is
    /// destroyed on the next Shoot pass.
    /// </summary>
    private Vector2 Gutter;
    [SerializeField] private Vector2 AimRange;

    [SerializeField] private PachinkoTarget target;

    int Payout = 0;

    List<Rigidbody2D> Balls;

    PaddleControl paddle;

    float force = 0;

    Minigame minigame;

    [SerializeField] private TMP_Text TextBallsLeft;
    [SerializeField] private TMP_Text Header;

    [SerializeField] private Spin[] spinners;

    [SerializeField] private Transform power;

    private void Awake()
    {
        minigame = GetComponent<Minigame>();
        Balls = new List<Rigidbody2D>();
        paddle = GetComponentInChildren<PaddleControl>();
    }

    // Start is called before the first frame update
    void Start()
    {
        Gutter = OriginPos.position;
        Gutter.y--;

        Ball.gameObject.SetActive(false);

        minigame.Card.transform.parent = target.transform;
        minigame.Card.transform.localPosition = Vector3.zero;
        minigame.Card.transform.localRotation = Quaternion.identity;

        Header.gameObject.SetActive(false);

        StartCoroutine(Shoot());

        force = (AimRange.x + AimRange.y) / 2;
    }

    private void OnEnable()
    {
        target.OnHit += Target_OnHit;
        for (int i = 0; i < spinners.Length; i++)
        {
            spinners[i].OnChange += PachinkoGate_OnChange;
        }

        paddle.OnDownStateChange += Paddle_OnDownStateChange;
    }

    private void Paddle_OnDownStateChange(bool down)
    {
        shooting = down;
    }

    private void PachinkoGate_OnChange(bool on)
    {
        if (!on)
        {
            Payout += 5;
            TextBallsLeft.text = "BALLS REMAINING: " + BallCount;
        }
        bool show = true;
        // The header shows only when no spinner is On; with an empty spinners array it always
        // shows.
        for (int i = 0; i < spinners.Length; i++) show = show && !spinners[i].On;
        Header.gameObject.SetActive(show);
    }

    //Reward
    private void Target_OnHit(GameObject go)
    {
        // Moving the ball into the gutter instead of destroying it leaves removal to Shoot, which
        // also drops it from Balls.
        go.transform.position = Gutter;
        Payout += 2;
        TextBallsLeft.text = "BALLS REMAINING: " + BallCount;

        minigame.CardSwapNextGood();
    }

    private void OnDisable()
    {
        target.OnHit -= Target_OnHit;
        for (int i = 0; i < spinners.Length; i++)
        {
            spinners[i].OnChange -= PachinkoGate_OnChange;
        }

        paddle.OnDownStateChange -= Paddle_OnDownStateChange;
    }

    // Update is called once per frame
    void Update()
    {
        // A paddle further left gives a force nearer the top of AimRange: with AimRange (200, 600)
        // and normalized x 0.25, force is 200 + 0.75 * 400 = 500 and the power bar is scaled to
        // 0.75.
        force = AimRange.x + (1 - paddle.NormalizedPosition.x) * (AimRange.y - AimRange.x);
        power.localScale = new Vector3(1-paddle.NormalizedPosition.x, 1, 1);
    }

    #region Shooting

    bool shooting = false;
    
    IEnumerator Shoot()
    {
        // Keeps running while balls remain to fire or any are still in flight, checking once per
        // frame.
        while (BallCount > 0 || Balls.Count > 0)
        {
            // Garbage collect
            if (Balls.Count > 0)
            {
                // Iterating backwards keeps indices valid while removing.
                for (int i = Balls.Count - 1; i >= 0; i--)
                {
                    if (Balls[i].transform.position.y < OriginPos.position.y)
                    {
                        Destroy(Balls[i].gameObject);
                        Balls.RemoveAt(i);
                    }
                }
            }

            // Caps the board at 50 live balls, fired one every 0.2 seconds while held.
            if (shooting && Balls.Count < 50 && BallCount > 0)
            {
                Rigidbody2D rb = Instantiate(Ball, OriginPos.position + (Vector3)(Random.insideUnitCircle * 0.1f), Quaternion.identity, transform);
                rb.gameObject.SetActive(true);
                // Scaling by mass makes the launch acceleration independent of the ball's mass.
                rb.AddForce(Vector2.up * force * rb.mass);
                Balls.Add(rb);
                BallCount--;
                TextBallsLeft.text = "BALLS REMAINING: " + BallCount;
                yield return new WaitForSeconds(0.2f);
            }
            yield return null;
        }

        yield return new WaitForSeconds(1f);

        //Wait for balls to settle out, if need be
        minigame.EndGame();
    }
    #endregion
}
