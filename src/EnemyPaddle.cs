/*
 * Bounces any PongBall that enters this paddle's trigger off the paddle's transform.
 */
using UnityEngine;

public class EnemyPaddle : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D c)
    {
        PongBall ball = c.GetComponent<PongBall>();
        if (ball)
        {
            ball.Reflect(transform);
        }
    }
}
