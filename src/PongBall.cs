/*
 * Moves one Pong ball in a straight line scaled by its speed, bouncing off walls, triggers and
 * paddles, and reports loss, bounces, paddle hits and splits through events. The arena subscribes
 * to the instance loss event and to the static add and split events. Each paddle hit raises the
 * speed by 2, up to 15. A paddle hit at 15 splits the ball, and the ball then reports itself lost.
 */
using UnityEngine;

public class PongBall : MonoBehaviour
{
    public bool StartUp = false;

    public Collider2D LeftWall, RightWall;

    /// <param name="pb">Ball that was lost</param>
    public delegate void BallLossHandler(PongBall pb);
    public event BallLossHandler OnBallLoss;
    public static event BallLossHandler OnBallAdded;
    public delegate void BallBounceHandler();
    public static event BallBounceHandler OnBallBounce;
    public delegate void BallPaddleHandler();
    public static event BallPaddleHandler OnPaddle;

    public static event ArenaEffects.ExplosionRequestHandler OnBreak;
    public static event ArenaEffects.ExplosionRequestHandler OnMultiBalll;

    [SerializeField]
    private float spawnRange = 0.5f;

    /// <summary>
    /// Direction per unit of speed; it is set to zero once the ball is lost.
    /// </summary>
    private Vector2 trajectoryStep = new Vector2(-0.5f, 0.5f);

    private float speedUp = 5;

    private Collider2D BallColider;

    public float Speed { get => speedUp; set => speedUp = value; }
    public Vector2 TrajectoryStep { get => trajectoryStep; }

    // Start is called before the first frame update
    void Start()
    {
        BallColider = GetComponent<Collider2D>();
        float xRand = Random.Range(-spawnRange, spawnRange);
        // The sideways part is drawn from ±spawnRange and the rest goes up when StartUp is set,
        // down otherwise: xRand 0.3 gives (0.3, 0.7) or (0.3, -0.7).
        trajectoryStep.y = (1f - Mathf.Abs(xRand)) * (StartUp ? 1 : -1);
        trajectoryStep.x = xRand;
        if (OnBallAdded != null)
        {
            OnBallAdded(this);
        }
    }

    // Update is called once per frame
    void Update()
    {
        transform.Translate(trajectoryStep * speedUp * Time.deltaTime);
        if (OnBallLoss != null)
        {
            // Checked only while something listens. The ball is lost past x 10 while still moving,
            // or past y 14. The step is zeroed first, so the x test cannot fire again.
            if ((trajectoryStep.sqrMagnitude > 0f
                && Mathf.Abs(transform.position.x) > 10)
                || Mathf.Abs(transform.position.y) > 14)
            {
                trajectoryStep = Vector2.zero;
                if (OnBallLoss != null)
                {
                    OnBallLoss(this);
                }
            }
        }

        // Walls only force the sign of x, so several touching frames keep pushing the ball inward
        // instead of flipping it back and forth.
        if (LeftWall && Physics2D.IsTouching(BallColider, LeftWall))
        {
            trajectoryStep.x = Mathf.Abs(trajectoryStep.x);
        }

        if (RightWall && Physics2D.IsTouching(BallColider, RightWall))
        {
            trajectoryStep.x = -Mathf.Abs(trajectoryStep.x);
        }
    }

    internal void Reflect(Transform paddle = null)
    {
        if (paddle)
        {
            PaddleBouce(paddle, true);
        }
        else
        {
            trajectoryStep.y *= -1;
        }
    }

    private void OnTriggerEnter2D(Collider2D c)
    {
        PaddleControl p = c.GetComponent<PaddleControl>();
        if (p)
        {
            PaddleBouce(p.transform, false);
            return;
        }
        else
        {
            // Non-paddle triggers choose the bounce from the sign of their collider offset: a
            // negative x offset sends the ball right, a negative y offset sends it up, and so on.
            // An offset with both parts nonzero changes nothing.
            if (c.offset.x < 0 && c.offset.y == 0)
            {
                trajectoryStep.x = Mathf.Abs(trajectoryStep.x);
            }
            else if (c.offset.x > 0 && c.offset.y == 0)
            {
                trajectoryStep.x = -Mathf.Abs(trajectoryStep.x);
            }
            else if (c.offset.x == 0 && c.offset.y < 0)
            {
                trajectoryStep.y = Mathf.Abs(trajectoryStep.y);
            }
            else if (c.offset.x == 0 && c.offset.y > 0)
            {
                trajectoryStep.y = -Mathf.Abs(trajectoryStep.y);
            }
        }

        if (OnBallBounce != null) { OnBallBounce(); }
    }

    private void PaddleBouce(Transform p, bool top)
    {
        // The offset from the paddle centre sets the angle: 0.4 to the right gives (0.4, 0.6),
        // turned downward when top is true.
        float pos = (transform.position.x - p.position.x);
        trajectoryStep.y = 1 - Mathf.Abs(pos);
        if (top)
        {
            trajectoryStep.y = -trajectoryStep.y;
        }
        trajectoryStep.x = pos;
        // Speed runs 5, 7, 9, 11, 13, 15 over paddle hits; a hit at exactly 15 splits the ball
        // instead.
        if (speedUp == 15)
        {
            if (OnMultiBalll != null)
            {
                OnMultiBalll(transform.position);
            }
            trajectoryStep = Vector2.zero;
            if (OnBallLoss != null)
            {
                OnBallLoss(this);
            }
        }
        else
        {
            speedUp = Mathf.Min(speedUp + 2, 15);
        }

        if (OnPaddle != null) { OnPaddle(); }
    }
}
