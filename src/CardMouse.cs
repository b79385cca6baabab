using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class handles handling what the user can do to the cards through mouse actions
/// </summary>
public class CardMouse : MonoBehaviour
{
	public delegate void DealHandler();
	public delegate void PickUpHandler(Card c);
	public delegate void PlaceHandler(Card c);
	public delegate bool PutUpHandler(Card c);
	public delegate void AutomateHandler();

	/// <summary>
	/// User confirmed the request to deal from the card stack
	/// </summary>
	public static event DealHandler OnDeal;

	/// <summary>
	/// User confirmed target card to pick up, could be a live card instance
	/// </summary>
	public static event PickUpHandler OnPickUp;

	/// <summary>
	/// User dropped the card somewhere else
	/// </summary>
	public static event PlaceHandler OnPlace;

	/// <summary>
	/// User tried to drop a card in the middle of nowhere
	/// </summary>
	public static event PlaceHandler OnPlaceFail;

	/// <summary>
	/// User double clicked a card, Alert's other cards in game, sending them to other spots depending on legality
	/// </summary>
	public static event PutUpHandler OnPutUp;

	/// <summary>
	/// If the user hits the automate key, this is called so we can run through various triggers
	/// </summary>
	public static event AutomateHandler OnAutomate;

	/// <summary>
	/// Tells the cardmouse to double check if automation can even happen
	/// </summary>
	public static event AutomateHandler OnAutomateCheck;

	[SerializeField]
	private Sprite Waiting;
	[SerializeField]
	private Sprite Pointer;

	private Card currentCard;

	private SpriteRenderer spriteRenderer;

	/// <summary>
	/// Counts deals and card travel in progress; mouse input is read only while it is zero.
	/// </summary>
	private int locks;

	private float clickTime;

	private PaddleControl paddle;

	private bool buttonUp;
	private bool buttonDown;

	private void OnEnable()
	{
		CardStack.OnTravel += Card_OnTravel;
		Table.OnDeal += Table_OnDeal;
		KeyCommands.OnAutomate += KeyCommands_OnAutomate;
		paddle.OnDownStateChange += Paddle_OnDownStateChange;

		// The counter restarts at zero each time the component is enabled.
		locks = 0;
	}

	private void KeyCommands_OnAutomate()
	{
		// A held card goes back to its own stack before automation runs.
		if (currentCard)
		{
			//can't do much but drop our card
			if (OnPlaceFail != null)
				OnPlaceFail.Invoke(currentCard);
			currentCard.Dropped(null);
			currentCard = null;
		}
		if (OnAutomate != null)
			OnAutomate.Invoke();
	}

	private void Paddle_OnDownStateChange(bool down)
	{
		buttonUp = !down;
		buttonDown = down;
	}

	private void OnDisable()
	{
		CardStack.OnTravel -= Card_OnTravel;
		Table.OnDeal -= Table_OnDeal;
		paddle.OnDownStateChange -= Paddle_OnDownStateChange;
		KeyCommands.OnAutomate -= KeyCommands_OnAutomate;
	}

	private void Awake()
	{
		paddle = GetComponent<PaddleControl>();
		spriteRenderer = GetComponentInChildren<SpriteRenderer>();
		clickTime = Time.timeSinceLevelLoad;
	}

	void Update()
	{
		if(locks == 0)
		{
			buttonUp = Input.GetButtonUp("Fire1");
			buttonDown = Input.GetButtonDown("Fire1");

			// a second click within a quarter second counts as a double click
			RaycastHit hit;
			// clickTime still holds the previous press here, because timeUpdate runs later in this
			// frame; two presses under 0.25 s apart count as a double click.
			if (buttonDown && Time.timeSinceLevelLoad - clickTime < .25f && Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), out hit, Mathf.Infinity, ~0, QueryTriggerInteraction.Ignore))
			{
				Card c = hit.collider.GetComponent<Card>();
				if (c && c.Revealed)
				{
					if (!c.Stack.PlayFrom || c.transform.childCount < 2)
					{
						print("dbl clk " + c);
						if (OnPutUp != null)
							OnPutUp.Invoke(c);
					}
				}
			}

			// OnPutUp handlers run synchronously and may have changed locks, so it is checked
			// again.
			if (locks == 0)
			{
				if (buttonDown)
				{
					// Every press adds the elapsed time to the play-time stat.
					timeUpdate();
					if (currentCard != null)
					{
						// A card still held is returned to its own stack before anything new is
						// picked up.
						currentCard.Dropped(currentCard.Stack);
						currentCard = null;
					}
					if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), out hit, Mathf.Infinity, ~0, QueryTriggerInteraction.Ignore))
					{
						CardStack cs = hit.collider.GetComponent<CardStack>();
						// Clicking the deal stack deals instead of picking up.
						if (cs && cs.DealFrom)
						{
							if(OnDeal != null)
								OnDeal.Invoke();
						}
						else
						{
							Card c = hit.collider.GetComponent<Card>();
							if (c && c.Revealed)
							{
								if (!c.Stack.PlayFrom || c.transform.childCount < 2)
								{
									currentCard = c;
									if (OnPickUp != null)
										OnPickUp.Invoke(c);
								}
							}
						}
					}
				}
				if (buttonUp && currentCard)
				{
					//get a whole buncha cards to determine which is closest
					RaycastHit[] hits = new RaycastHit[5];
					CardStack cs = null;
					int hitCount = Physics.RaycastNonAlloc(transform.position, transform.TransformDirection(Vector3.forward), hits, Mathf.Infinity, ~0, QueryTriggerInteraction.Ignore);
					if (hitCount > 0)
					{
						cs = CardStackFromHit(hits[0]);
						for (int i = 1; i < hitCount; i++)
						{
							CardStack q = CardStackFromHit(hits[i]);
							// A hit on no stack is passed over. The current choice is replaced when
							// there is none or it rejects the card, or when the candidate accepts
							// it and is nearer, since raycast hits are not sorted by distance.
							if (q && (!cs || !cs.Accepts(currentCard) || (q.Accepts(currentCard) && Vector3.Distance(transform.position, q.transform.position) < Vector3.Distance(transform.position, cs.transform.position))))
							{
								cs = q;
							}
						}
						// Raised whenever anything was hit, even if the chosen stack then rejects
						// the card.
						if (OnPlace != null)
							OnPlace.Invoke(currentCard);
					}
					else if (OnPlaceFail != null)
					{
						OnPlaceFail.Invoke(currentCard);
					}
					// With a null stack the card returns to its own stack.
					currentCard.Dropped(cs);
					currentCard = null;
				}
			}

			// Releasing the right or middle button runs automation.
			if (Input.GetButtonUp("Fire2") || Input.GetButtonUp("Fire3"))
			{
				KeyCommands_OnAutomate();
			}
		}

		//the held card follows the pointer
		if (currentCard)
			currentCard.transform.position = transform.position;
		// Cleared every frame so a press is handled only once.
		buttonUp = false;
		buttonDown = false;
	}

	/// <summary>
	/// exchange the raycasthit to a cardstack
	/// </summary>
	/// <param name="hit"></param>
	/// <returns></returns>
	private CardStack CardStackFromHit(RaycastHit hit)
	{
		CardStack cs;
		DropZone dz = hit.collider.GetComponent<DropZone>();
		if (dz)
		{
			cs = dz.Stack;
		}
		else
		{
			Card c = hit.collider.GetComponent<Card>();
			if (c)
			{
				cs = c.Stack;
			}
			else
			{
				cs = hit.collider.GetComponent<CardStack>();
			}
		}
		return cs;
	}

	/// <summary>
	/// update your time clikced stat
	/// </summary>
	private void timeUpdate()
	{
		// Hours since the last press, capped at 400; 90 seconds adds 0.025.
		float delta = (Time.timeSinceLevelLoad - clickTime) / 3600;
		Settings.IncrementStat(Settings.Setting.Time, Mathf.Min(delta, 400));
		clickTime = Time.timeSinceLevelLoad;
	}

	/// <summary>
    /// when a deal starts or ends
    /// </summary>
    /// <param name="activeDeal"></param>
	private void Table_OnDeal(bool activeDeal)
	{
		// Each start adds a lock and each end removes one, clamped at zero if ends outnumber
		// starts.
		locks += activeDeal ? 1 : -1;
		if (locks > 0)
		{
			spriteRenderer.sprite = Waiting;
		}
		else
		{
			spriteRenderer.sprite = Pointer;
			locks = 0;
			// Once every lock clears, listeners check whether automation can continue.
			if (OnAutomateCheck != null)
				OnAutomateCheck.Invoke();
		}

	}

	private void Card_OnTravel(bool active)
	{
		// This shares one counter with deals, so the pointer stays on Waiting until both deals and
		// travel finish.
		locks += active ? 1 : -1;
		if (locks > 0)
		{
			spriteRenderer.sprite = Waiting;
		}
		else
		{
			spriteRenderer.sprite = Pointer;
			locks = 0;
			if (OnAutomateCheck != null)
				OnAutomateCheck.Invoke();
		}

	}
}
