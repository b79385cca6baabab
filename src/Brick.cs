/*
 * A brick that drifts down and takes PongBall hits: while hits remain it reflects the ball and
 * recolors its line by the remaining count; past zero it raises break, multi-ball and score events
 * and destroys itself.
 */
using UnityEngine;

/// <summary>
/// Brick instance checks for collsion and reports score for the player
/// </summary>
public class Brick : MonoBehaviour
{
	public float speed = 0.1f;

	private LineRenderer lr;

	[SerializeField]
	private Color[] colors;

	[SerializeField]
	private int points = 50;

	/// <summary>
	/// Extra hits the brick absorbs: 0 breaks it on the first ball contact, 2 on the third.
	/// </summary>
	public int hits;

	[SerializeField]
	private bool multiBall;

	public static event ScoreHandler OnScore;

	public static event ArenaEffects.ExplosionRequestHandler OnBreak;
	public static event ArenaEffects.ExplosionRequestHandler OnMultiBalll;
	public delegate void ScoreHandler(int points);

	private void Start()
	{
		lr = GetComponentInChildren<LineRenderer>();
		// colors is indexed by remaining hits; a count past its end keeps the current color.
		if(colors.Length > hits)
		{
			lr.startColor = lr.endColor = colors[hits];
		}
	}

	void Update()
	{
		transform.Translate(Vector2.down * Time.deltaTime * speed);
	}

	private void OnTriggerEnter2D(Collider2D c)
	{
		var ball = c.GetComponent<PongBall>();
		if (ball)
		{
			hits--;
			if (hits < 0)
			{
				if (OnBreak != null)
					OnBreak.Invoke(transform.position);
				if (multiBall)
					if (OnMultiBalll != null)
						OnMultiBalll.Invoke(transform.position);
				if (OnScore != null)
					if(points > 0)
						OnScore.Invoke(points);
				Destroy(gameObject);
			}
			else
			{
				ball.Reflect();
				if (colors.Length > hits)
				{
					lr.startColor = lr.endColor = colors[hits];
				}
			}
		}
	}
}
