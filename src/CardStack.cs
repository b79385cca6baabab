/*
 * Holds one pile of cards and decides which moves onto it are legal. The cards list runs from
 * bottom (index 0) to top, and each added card is parented to the card beneath it, so moving a
 * card carries every card above it and layouts are written as local offsets. AddCard records
 * ownership and starts slideCard, which animates the card in and then raises OnAdd and
 * OnAddStatic, with OnTravel around the flight. CardMouse pick-up and place events show or hide
 * this stack's drop zone and hint arrow according to Accepts. Stacks marked isRadical never store
 * cards; an arriving card is handed to staticCard and the navigator loads a game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardStack : MonoBehaviour
{
    [SerializeField]
    private bool waterfallLayout;
    [SerializeField]
    private bool acceptsDecendingOpposites;
    [SerializeField]
    private bool acceptsAcendingLikes;
    [SerializeField]
    private bool isRadical;
    [SerializeField]
    private StaticCard staticCard;
    [SerializeField]
    private GameObject hintArrow;
    [SerializeField]
    private string rejectMessage;

    public int CardCount { get => cards.Count; }
    public string RejectMessage { get => rejectMessage; }

    public delegate void AddHandler(Card c);
    public event AddHandler OnAdd;
    public static event AddHandler OnAddStatic;
    public delegate void TravelHandler(bool active);
    public static event TravelHandler OnTravel; 
    public delegate void FlipHandler();
    public static event FlipHandler OnFlip;
    public bool DealFrom, PlayFrom;
    private List<Card> cards; 
    private Navigator navigator;
    /// <summary>
    /// Offsets between consecutive cards, each stepping 0.1 toward the camera on z so a higher card
    /// draws in front: revealedGap spreads face-up cards downward, waterfallGap overlaps the rest
    /// tightly, stackedGap forms a near-square pile.
    /// </summary>
    private Vector3 revealedGap = new Vector3(0, -0.85f, -0.1f);
    private Vector3 waterfallGap = new Vector3(0.01f, -0.1f, -0.1f);
    private Vector3 stackedGap = new Vector3(0.015f, 0.01f, -0.1f);
    private ParticleSystem party;
    private DropZone dropZone;

    private void OnEnable()
    {
        CardMouse.OnPickUp += CardMouse_OnPickUp;
        CardMouse.OnPlace += CardMouse_OnPlace;
        // Failed placements go to the same handler so the drop zone and hint arrow are hidden
        // however the drag ends.
        CardMouse.OnPlaceFail += CardMouse_OnPlace; //purposefully to place
    }

    public void PlayParty()
    {
        if (party != null)
        {
            party.Play();
        }
    }

    public bool Contains (Card card)
    {
        return cards.Contains(card);
    }

    private void CardMouse_OnPlace(Card card)
    {
        if (dropZone)
        {
            dropZone.gameObject.SetActive(false);
        }

        if (hintArrow)
        {
            hintArrow.SetActive(false);
        }
    }

    private void CardMouse_OnPickUp(Card c)
    {
        // With Peek on, picking up a card from this stack makes the card directly beneath it peek;
        // a card at index 0 has nothing beneath, so nothing happens.
        if (c.Stack == this && Settings.CheckSettingBool(Settings.Setting.Peek))
        {
            int index = cards.IndexOf(c);
            if (index - 1 >= 0)
            {
                cards[index - 1].Peek();
            }
        }
        
        
        // Only a stack that would accept the held card shows its drop zone and, with Hints on, its
        // arrow; both sit on the top card when it is face up, otherwise on the stack's own
        // position.
        if (Accepts (c))
        {
            if (dropZone)
            {
                Card last = GetTopVisibleCard();

                if (last)
                {
                    dropZone.transform.position = last.transform.position;
                }
                else
                {
                    dropZone.transform.position = transform.position;
                }

                dropZone.gameObject.SetActive(true);
            }


            if (Settings.CheckSettingBool(Settings.Setting.Hints) && hintArrow)
            {
                Card last = GetTopVisibleCard();

                if (last)
                {
                    hintArrow.transform.position = last.transform.position;
                }
                else
                {
                    hintArrow.transform.position = transform.position;
                }
                hintArrow.SetActive(true);
            }
        }
    }

    private void OnDisable()
    {
        CardMouse.OnPickUp -= CardMouse_OnPickUp;
        CardMouse.OnPlace -= CardMouse_OnPlace;
        CardMouse.OnPlaceFail -= CardMouse_OnPlace;
    }

    void Awake()
    {
        cards = new List<Card>();
        navigator = GetComponent<Navigator>();

        if (hintArrow)
        {
            hintArrow.SetActive(false);
        }

        party = GetComponent<ParticleSystem>();
        dropZone = GetComponentInChildren<DropZone>();

        if (dropZone)
        {
            // The drop zone gets a back-reference to this stack and stays hidden until an
            // acceptable card is picked up.
            dropZone.Stack = this;
            dropZone.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The first card is parented to the stack and aimed 0.1 in front of it; later ones hang off
    /// the current top card at a gap from where that card is heading. Only the target is set here
    /// and slideCard does the moving.
    /// </summary>
    public void AddCard (Card c, float delay = 0)
    {
        if (cards.Count == 0)
        {
            c.transform.parent = transform;
            c.transform.localScale = Vector3.one;
            c.TargetPosition = transform.position + new Vector3(0, 0, -0.1f);
        }
        else
        {
            Card top = cards[cards.Count - 1];
            c.transform.parent = top.transform;
            c.transform.localScale = Vector3.one;
            Vector3 prev = top.TargetPosition;
            // slideCard sets TargetPosition to negative infinity once a card lands, so an x below
            // -1000 means the top card is at rest and its real position is used; a card still in
            // flight is measured from its destination, so quick successive adds still line up.
            if (prev.x < -1000)
            {
                prev = top.transform.position;
            }
            // In a waterfall, two face-up cards in a row get revealedGap and any pair with a
            // face-down card gets waterfallGap; otherwise every card gets stackedGap.
            c.TargetPosition = prev + (waterfallLayout ? (c.Revealed && top.Revealed) ? revealedGap : waterfallGap : stackedGap);
        }

        if (!isRadical)
        {
            // GetComponentsInChildren returns the card itself first and then any cards parented
            // under it, so a moved run is recorded bottom to top and each card's Stack points
            // here. A radical stack leaves both untouched.
            Card[] cs = c.GetComponentsInChildren<Card>();
            for (int i = 0; i < cs.Length; i++)
            {
                cards.Add(cs[i]);
                cs[i].Stack = this;
            }
        }

        StartCoroutine(slideCard(c, delay));
    }

    private IEnumerator slideCard(Card c, float delay)
    {
        if (OnTravel != null)
        {
            OnTravel(true);
        }

        if (delay > 0.05f)
        {
            yield return new WaitForSeconds(delay);
        }
        Vector3 initPosition = c.transform.position;
        // Flight starts at z = -3 so the moving card draws over the table; delays of 0.05 s or
        // less are not waited.
        initPosition.z = -3f;
        // Duration is 0.065 s per unit of 2D distance, clamped to 0.05–0.333 s: 4 units give 0.26
        // s, while 10 units would give 0.65 s and are cut to 0.333 s.
        float distance = Mathf.Clamp(Vector2.Distance(initPosition, c.TargetPosition) * 0.065f, 0.05f, 0.333f);
        // A card with fewer than two child transforms on a flight longer than 0.2 s spins 360 to
        // 719 degrees; other moves don't spin.
        float spin = c.transform.childCount < 2 && distance > 0.2f ? Random.Range(360, 720) : 0;

        float t = 0;
        while (t < distance)
        {
            t += Time.deltaTime;
            c.transform.position = Vector3.Lerp(initPosition, c.TargetPosition, t / distance);
            c.cardBody.transform.localRotation = Quaternion.Euler(0, 0, (t / distance) * spin);
            yield return null;
        }

        // Set the final pose, mark the card as at rest for AddCard's x < -1000 check, and clear
        // the spin.
        c.transform.position = c.TargetPosition;
        c.TargetPosition = Vector3.negativeInfinity;
        c.cardBody.transform.localRotation = Quaternion.identity; 

        if (OnAdd != null)
        {
            OnAdd(c);
        }

        if (OnAddStatic != null)
        {
            OnAddStatic(c);
        }

        if (party != null)
        {
            party.Play();
        }

        // A radical stack passes the card on and loads a game; only non-radical stacks raise
        // OnTravel(false) at the end.
        if (isRadical)
        {
            if (staticCard)
            {
                staticCard.card = c;
            }

            if (navigator)
            {
                navigator.LoadGame();
            }
        }
        else
        {
            if (OnTravel != null)
            {
                OnTravel(false);
            }
        }
    }

    /// <summary>
    /// Removes c and every card above it, which travel with it as children. c must be in the list,
    /// since IndexOf gives -1 otherwise and RemoveRange throws; Layout then respaces the rest and
    /// may flip the new top.
    /// </summary>
    public Card RemoveCard(Card c, bool layout = true)
    {
        int start = cards.IndexOf(c);
        cards.RemoveRange(start, cards.Count-start);
        if (layout)
            Layout();
        return c;
    }

    /// <summary>
    /// Returns null on an empty stack; otherwise drops the top card and re-lays out, which can flip
    /// the newly exposed card.
    /// </summary>
    public Card RemoveTopCard()
    {
        Card c = null;
        if (cards.Count > 0)
        {
            c = cards[cards.Count - 1];
            cards.Remove(c);
            Layout();
        }
        return c;
    }

    /// <summary>
    /// Looks only at the top card: null when the stack is empty or that card is face down.
    /// </summary>
    public Card GetTopVisibleCard()
    {
        if (cards.Count > 0)
        {
            Card c = cards[cards.Count - 1];
            if (c.Revealed)
            {
                return c;
            }
        }

        return null;
    }

    /// <summary>
    /// Checks only the bottom card, returning it when it is face down.
    /// </summary>
    public Card GetTopHiddenCard()
    {
        if (cards.Count > 0 && !(cards[0].Revealed))
        {
            return cards[0];
        }

        return null;
    }

    /// <summary>
    /// Positions are local, so each offset is relative to the card below; here the waterfall gap
    /// depends only on whether the card below is face up. With flipTop set on a stack that isn't
    /// DealFrom, a face-down top card is turned over and OnFlip is raised.
    /// </summary>
    public void Layout(bool flipTop = true)
    {
        if (cards.Count > 0)
        {
            cards[0].transform.localPosition = new Vector3(0, 0, -0.01f); 
            for (int i = 1; i < cards.Count; i++)
            {
                cards[i].transform.localPosition = waterfallLayout ? ((cards[i - 1].Revealed)? revealedGap : waterfallGap) : stackedGap;
            }

            if (flipTop && !DealFrom && !(cards[cards.Count - 1].Revealed))
            {
                cards[cards.Count - 1].Flip();

                if (OnFlip != null)
                {
                    OnFlip();
                }
            }
        }
    }

    public void Audit()
    {
        for (int i = 0; i < cards.Count; i++)
        {
            print(cards[i]);
        }
    }

    public bool IsComplete()
    {
        return cards.Count == 0 || (cards[0].Revealed);
    }

    public bool Accepts(Card c)
    {
        // A radical stack takes any card whose current stack is marked PlayFrom; c.Stack must not
        // be null here.
        if (isRadical && c.Stack.PlayFrom)
        {
            return true;
        }

        if (acceptsDecendingOpposites)
        {
            // An empty stack takes only value 12; otherwise the card must be one lower than the
            // top with a different SuitId parity, e.g. top 7 of suit 1 takes 6 of suit 2 (7 - 6 =
            // 1, parities 1 and 0).
            if (cards.Count == 0 && c.Value == 12)
            {
                return true;
            }
            else if (cards.Count > 0 && (cards[cards.Count - 1].Value - c.Value == 1 && (cards[cards.Count - 1].SuitId % 2) != (c.SuitId % 2)))
            {
                return true; 
            }
        }

        if (acceptsAcendingLikes)
        {
            // Applies only to a lone card with none on it: an empty stack takes value 0, otherwise
            // the card must be one higher in the same suit, e.g. top 3 of suit 2 takes 4 of suit 2
            // (3 - 4 = -1).
            Card[] cs = c.GetComponentsInChildren<Card>();
            if (cs.Length == 1 && cards.Count == 0 && c.Value == 0)
            {
                return true;
            }
            else if (cs.Length == 1 && cards.Count > 0 && (cards[cards.Count - 1].Value - c.Value == -1 && cards[cards.Count - 1].SuitId == c.SuitId))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Unlike RemoveCard this removes just c: the card directly above is re-parented to c's parent
    /// so the cards above stay in the pile, and the re-layout never flips the top.
    /// </summary>
    internal Card RemoveSingleCard(Card c, bool layout = true)
    {
        int index = cards.IndexOf(c);
        if (index < cards.Count - 1)
        {
            cards[index + 1].transform.parent = cards[index].transform.parent;
        }
        cards.Remove(c);
        if (layout)
            Layout(false);
        return c;
    }
}
