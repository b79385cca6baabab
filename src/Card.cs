/*
 * Shows one playing card derived from a numeric id, with a back face that is hidden or shown to
 * mark whether it is revealed. Drag-and-drop results go through Dropped, which moves the card
 * between CardStack objects or sends it back with an optional reject message. Flip, Hide and Peek
 * animate the turn with a coroutine that squashes and restores cardBody, while Reveal sets the
 * face instantly; each of these first stops any running animation. Two comparers order cards
 * randomly or by depth.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Card : MonoBehaviour
{
    [SerializeField]
    private TMP_Text Number;
    [SerializeField]
    private TMP_Text Number2;
    [SerializeField]
    private TMP_Text Suit;
    [SerializeField]
    private GameObject back;
    public GameObject cardBody;
    [SerializeField]
    private Color red;
    [SerializeField]
    private Color black;
    public CardStack Stack;
    public int Id;
    public int Value;
    public int SuitId;
    private bool revealed;
    public bool Revealed
    {
        get { return revealed;}
    }

    public static event FlipHandler OnFlip;
    public static event FlipHandler OnPeek;
    /// <summary>
    /// Starts at negative infinity on every axis until assigned.
    /// </summary>
    private Vector3 targetPosition = Vector3.negativeInfinity;

    public Vector3 TargetPosition
    {
        get { return targetPosition; }
        internal set
        {
            targetPosition = value;
        }
    }

    public bool Playable { get; internal set; }
    public static event RejectHandler OnReject;
    /// <summary>
    /// Id 27 gives Value 1, shown as "2", and SuitId 2, clubs; id 51 gives Value 12, "K", SuitId 3,
    /// diamonds. SuitId 4 or more also falls to diamonds, as id 52 does.
    /// </summary>
    public void Initialze(int id)
    {
        Id = id % 53;
        Value = id % 13;
        SuitId = id / 13;

        if (Value == 0)
            Number2.text = Number.text = "A";
        else if (Value == 10)
            Number2.text = Number.text = "J";
        else if (Value == 11)
            Number2.text = Number.text = "Q";
        else if (Value == 12)
            Number2.text = Number.text = "K";
        else
            Number2.text = Number.text = (Value + 1).ToString();

        switch (SuitId)
        {
            case 0:
                Suit.text = "♠";
                Number2.color = Number.color = black;
                Suit.color = black;
                break;
            case 1:
                Suit.text = "♥";
                Number2.color = Number.color = red;
                Suit.color = red;

                break;
            case 2:
                Suit.text = "♣";
                Number2.color = Number.color = black;
                Suit.color = black;
                break;
            default:
                Suit.text = "♦";
                Number2.color = Number.color = red;
                Suit.color = red;
                break;
        }
        // A freshly initialised card is always face down.
        back.SetActive(true);
        revealed = false;
    }

    public override string ToString()
    {
        return Number.text + " " + Suit.text;
    }

    /// <summary>
    /// An accepting target takes the card; otherwise it goes back to its own stack, and a reject
    /// message is raised only when the target exists, is another stack and has a non-empty message.
    /// A null target returns the card silently.
    /// </summary>
    public void Dropped(CardStack target)
    {
        if (target && target.Accepts(this))
        {
            target.AddCard(Stack.RemoveCard(this));
        }
        else
        {
            if (target && target != Stack && target.RejectMessage.Length > 0)
            {
                if (OnReject != null)
                    OnReject.Invoke(target.RejectMessage);
            }
            Stack.AddCard(Stack.RemoveCard(this, false));
        }
    }

    private void OnEnable()
    {
        //reset any flip animation that was interrupted when the card was disabled
        StopAllCoroutines();
        transform.localScale = Vector3.one;
        cardBody.transform.localScale = Vector3.one;
        back.SetActive(!revealed);
    }

    /// <summary>
    /// Sets the face at once with no animation and no event, cancelling any flip in progress.
    /// </summary>
    public void Reveal(bool show = true)
    {
        if (show)
        {
            StopAllCoroutines();
            transform.localScale = Vector3.one;
            cardBody.transform.localScale = Vector3.one;
            back.SetActive(false);
            revealed = true;
        }
        else
        {
            StopAllCoroutines();
            transform.localScale = Vector3.one;
            cardBody.transform.localScale = Vector3.one;
            back.SetActive(true);
            revealed = false;
        }
    }

    /// <summary>
    /// Acts only on a face-down card; revealed turns true at once, before the roughly 0.3 second
    /// animation finishes, and OnFlip is raised.
    /// </summary>
    public void Flip(bool show = true)
    {
        if (!Revealed)
        {
            StopAllCoroutines();
            cardBody.transform.localScale = Vector3.one;
            StartCoroutine(doReveal(show));
            revealed = true;
            if (OnFlip != null)
                OnFlip.Invoke(this);
        }
    }

    /// <summary>
    /// Turns a revealed card face down with the animation and reports it through OnPeek.
    /// </summary>
    public void Hide()
    {
        if (Revealed)
        {
            StopAllCoroutines();
            cardBody.transform.localScale = Vector3.one;
            StartCoroutine(doReveal(false));
            revealed = false;
            if (OnPeek != null)
                OnPeek.Invoke(this);
        }
    }

    public delegate void FlipHandler(Card c);

    /// <summary>
    /// Leaves revealed unchanged, since the animation shows the face and then hides it again.
    /// </summary>
    public void Peek(float t = 0f)
    {
        if (!Revealed)
        {
            StopAllCoroutines();
            cardBody.transform.localScale = Vector3.one;
            StartCoroutine(doPeek(t));
            if (OnPeek != null)
                OnPeek.Invoke(this);
        }
    }

    private IEnumerator doPeek(float t)
    {
        yield return doReveal(true);
        // Pauses of 0.05 seconds or less are skipped, so the face turns straight back.
        if(t > 0.05f)
            yield return new WaitForSeconds(t);
        yield return doReveal(false);
    }

    private IEnumerator doReveal(bool show)
    {
        // Picks at random whether the card squashes horizontally or vertically, and waits one
        // frame before starting.
        bool left = Random.Range(0, 2) == 1;
        yield return null;
        float t = 0;
        Vector3 scale = Vector3.one;
        while (t < .15f)
        {
            t += Time.deltaTime;
            if (left)
                scale.x = Mathf.Lerp(1, 0, t / .15f);
            else
                scale.y = Mathf.Lerp(1, 0, t / .15f);
            cardBody.transform.localScale = scale;
            yield return null;
        }

        // The face is swapped at the midpoint, when the card has shrunk to zero along one axis.
        back.SetActive(!show);
        t = 0;
        while (t < .15f)
        {
            t += Time.deltaTime;
            if (left)
                scale.x = Mathf.Lerp(0, 1, t / .15f);
            else
                scale.y = Mathf.Lerp(0, 1, t / .15f);
            cardBody.transform.localScale = scale;
            yield return null;
        }
        cardBody.transform.localScale = Vector3.one;
    }

    public delegate void RejectHandler(string s);

    public class RandomComparer : IComparer<Card>
    {
        /// <summary>
        /// Keys live as long as the comparer, so reusing one instance for a second sort repeats the
        /// same order for cards already seen.
        /// </summary>
        private readonly Dictionary<Card, float> keys = new Dictionary<Card, float>();

        public int Compare(Card x, Card y)
        {
            // Each card draws one random key the first time it is compared and keeps it, so
            // sorting with it gives a random order that stays consistent while the sort runs.
            return Key(x).CompareTo(Key(y));
        }

        private float Key(Card c)
        {
            if (!keys.TryGetValue(c, out float key))
            {
                keys[c] = key = Random.value;
            }
            return key;
        }
    }

    public class StackComparer : IComparer<Card>
    {
        /// <summary>
        /// Orders cards by world z ascending; equal z counts as equal.
        /// </summary>
        public int Compare(Card x, Card y)
        {
            if (x.transform.position.z < y.transform.position.z)
                return -1;
            else if (x.transform.position.z > y.transform.position.z)
                return 1;
            else
                return 0;
        }
    }
}
