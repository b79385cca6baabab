/*
 * Slides an obstacle left at FlappyGame.Speed, destroys it once it passes x = -8, and stops it
 * after a failed collision.
 */
using UnityEngine;

public class FlappyObstacle : MonoBehaviour
{
    /// <summary>
    /// Set by any non-passing collision and never cleared, so a stopped obstacle stays where it is.
    /// </summary>
    bool gameOver;

    void Update()
    {
        if (!gameOver)
        {
            if (transform.position.x > -8)
            {
                transform.Translate(Vector2.left * FlappyGame.Speed * Time.deltaTime);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    private void OnEnable()
    {
        Flapper.OnCollide += Flapper_OnCollide;
    }

    private void OnDisable()
    {
        Flapper.OnCollide -= Flapper_OnCollide;
    }

    private void Flapper_OnCollide(bool pass)
    {
        if(!pass)
        {
            gameOver = true;
        }
    }
}
