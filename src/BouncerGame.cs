/*
 * Runs a bouncer minigame: the minigame's card goes to the bouncer at start, each bounce swaps in
 * the next card, and a fall below y -15 ends the game.
 */
using UnityEngine;

/// <summary>
/// THis is for bouncer minigames
/// </summary>
public class BouncerGame : MonoBehaviour
{
	[SerializeField]
	private Bouncer bouncer;

	private Minigame minigame;

	private void Awake()
	{
		minigame = GetComponent<Minigame>();
	}

	private void Start()
	{
		bouncer.SetCard(minigame.Card);
	}

	private void OnEnable()
	{
		Bouncer.OnHit += OnCardHit;
	}

	private void OnCardHit()
    {
		minigame.CardSwapNext();
	}

	private void OnDisable()
	{
		Bouncer.OnHit -= OnCardHit;
	}

	void Update()
	{
		if (bouncer.transform.position.y < -15)
		{
			bouncer.gameObject.SetActive(false);
			bouncer.transform.position = Vector3.zero;

			minigame.EndGame();
		}
	}
}
