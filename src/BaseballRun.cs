using UnityEngine;

/// <summary>
/// What happens to cards when they are not deemed 'live' anymore
/// </summary>
public class BaseballRun : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The card is stopped and parked at (0, -20), out of play, so it carries no momentum from
        // before.
        collision.attachedRigidbody.velocity = Vector2.zero;
        collision.transform.position = new Vector2(0f,-20f);
    }
}
