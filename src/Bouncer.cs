/*
 * Bounces a card on a 2D physics body: each trigger contact raises the hit and effects events,
 * then kicks the body back up.
 */
using UnityEngine;

/// <summary>
/// This is for bouncing a playing card arkanoid style
/// </summary>
public class Bouncer : MonoBehaviour
{
	private Rigidbody2D body;

	void Awake()
	{
		body = GetComponent<Rigidbody2D>();
	}

	public void SetCard(Card c)
	{
		c.transform.parent = transform;
		c.transform.localPosition = Vector3.zero;
	}

	public static event HitHandler OnHit;

	public delegate void HitHandler();

	public static event ArenaEffects.FlashRequestHandler OnEffectsRequest;

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (OnHit != null)
			OnHit.Invoke();
		if(OnEffectsRequest != null)
			OnEffectsRequest.Invoke();
		body.velocity = Vector2.zero;

		// Velocity is zeroed first so every kick starts from rest; the sideways push opposes the
		// collider's offset, e.g. a collider 0.5 to the right gives a leftward push of 100.
		body.AddForceAtPosition(Vector2.up * body.gravityScale * 500 + Vector2.left * (collision.gameObject.transform.position.x - transform.position.x) * 200, collision.gameObject.transform.position);
		// Gravity grows 20% per bounce, so falls speed up while the upward kick, scaled by
		// gravity, grows with it.
		body.gravityScale *= 1.2f;
	}
}
