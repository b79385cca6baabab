/*
 * Runs a three-card shell game on cards drawn from the minigame's prioritized list. The cards
 * start face up. When the player hides one through MatchGameMouse, Mix turns it, hides the others
 * and runs four rounds of random swaps with flashes and peeks, then unlocks the mouse. A later
 * flip swaps that card into the minigame, peeks the other two and ends the game a second later.
 */
using System.Collections;
using UnityEngine;
using static Audio;
public class MixUp : MonoBehaviour
{
    public static event ArenaEffects.FlashRequestHandler OnRequsetFlash;
    public static event AudioRequestTimedHandler OnSwap;

    [SerializeField]
    Card[] cards;
    Minigame minig;
    [SerializeField]
    MatchGameMouse mouse;
    [SerializeField]
    GameObject tx;

    void Start()
    {
        mouse.HideEnabled = true;
        mouse.Locked = false;
        minig = GetComponent<Minigame>();
        // Cards come from the end, the start and the second-to-last place of the list. Max(0, ...)
        // keeps each index in range, so with one card all three share it.
        cards[0].Initialze(minig.AvalablePrioritizedCards[Mathf.Max(0,minig.AvalablePrioritizedCards.Count - 1)].Id);
        cards[1].Initialze(minig.AvalablePrioritizedCards[0].Id);
        cards[2].Initialze(minig.AvalablePrioritizedCards[Mathf.Max(0, minig.AvalablePrioritizedCards.Count - 2)].Id);
        for (int i = 0; i < 3; i++)
        {
            cards[i].Reveal(true);
        }
    }

    private void OnEnable()
    {
        mouse.OnFlip += Mouse_OnFlip;
        mouse.OnHide += Mouse_OnHide;
    }

    private void Mouse_OnHide(Card c)
    {
        mouse.Locked = true;
        mouse.HideEnabled = false;
        tx.SetActive(false);
        StartCoroutine(Mix(c));
    }

    private void OnDisable()
    {
        mouse.OnFlip -= Mouse_OnFlip;
        mouse.OnHide -= Mouse_OnHide;
    }

    private void Mouse_OnFlip(Card c)
    {
        mouse.Locked = true;
        tx.SetActive(false);
        minig.CardSwap(c.Id);
        for(int i=0; i<3; i++)
        {
            if(cards[i]!=c)
            {
                cards[i].Peek(0.5f);
            }
        }
        StartCoroutine(endGame());
    }

    private IEnumerator endGame()
    {
        yield return new WaitForSeconds(1f);
        minig.EndGame();
    }

    private IEnumerator Mix(Card c)
    {
        yield return new WaitForSeconds(0.5f);
        c.Flip(true);
        // others holds the two cards besides the hidden one; the loop assumes exactly three cards.
        Card[] others = new Card[cards.Length-1];
        int j = 0;
        for (int i = 0; i < 3; i++)
        {
            if (cards[i] != c)
            {
                others[j++] = cards[i];
                cards[i].Hide();
            }
        }
        // Round 0 only swaps. Round 1 flashes and calls Hide on the chosen card. Rounds 2 and 3
        // flash and peek others[0], then others[1].
        for (int i = 0; i < 4; i++)
        {
            if (i == 1)
            {
                if (OnRequsetFlash != null)
                { 
                    OnRequsetFlash(); 
                }
                c.Hide();
            }
            else if (i > 1)
            {
                if (OnRequsetFlash != null)
                {
                    OnRequsetFlash();
                }
                others[i % others.Length].Peek(0f);
            }
            yield return new WaitForSeconds(0.75f);
            // Each round does 2i plus 3 or 4 swaps (the int Range excludes 5), so round 0 does 3–4
            // swaps and round 3 does 9–10.
            for (int swaps = i * 2 + UnityEngine.Random.Range(3, 5), n = 0; n < swaps; n++)
            {
                int k = Random.Range(0, cards.Length);
                // Adding 1 or 2 modulo 3 always picks a different card; for example, k = 2 plus 2
                // gives l = 1.
                int l = (k + Random.Range(1, cards.Length)) % cards.Length;
                yield return Swap(cards[k], cards[l], Random.Range(0.1f, 0.33f));
                yield return new WaitForSeconds(Random.Range(0.05f, 0.25f));
            }
        }
        mouse.Locked = false;
        tx.SetActive(true);
    }

    IEnumerator Swap(Card c1, Card c2, float time)
    {
        bool spin1 = Random.value < 0.1f;
        bool spin2 = Random.value < 0.1f;
        Vector3 p1, p2, t1, t2, n1, n2;
        p1 = c1.transform.localPosition;
        p2 = c2.transform.localPosition;

        t1 = c1.transform.localPosition;
        t2 = c2.transform.localPosition;
        n1 = c2.transform.localPosition;
        n2 = c1.transform.localPosition;
        if(OnSwap!=null)
        {
            OnSwap(time);
        }
        // x is set, not offset: one card bows out to x = 1 and the other to x = -1, then both
        // return to 0 while y slides to the partner's height. The end positions are then snapped
        // exactly.
        for (float t = 0; t<time; t+=Time.deltaTime)
        {
            t1.x = Mathf.Sin((t / time) * Mathf.PI);
            t2.x = Mathf.Sin((t / time) * -Mathf.PI);
            t1.y = Mathf.Lerp(p1.y, n1.y, t / time);
            t2.y = Mathf.Lerp(p2.y, n2.y, t / time);
            c1.transform.localPosition = t1;
            c2.transform.localPosition = t2;
            if (spin1)
            {
                // Each card spins with a 10% chance, turning 180 degrees over the swap, and its
                // rotation is reset afterwards.
                c1.transform.Rotate(0, 0, 180 * (Time.deltaTime / time));
            }
            if (spin2)
            {
                c2.transform.Rotate(0, 0, -180 * (Time.deltaTime / time));
            }
            yield return null;
        }
        c1.transform.localPosition = n1;
        c2.transform.localPosition = n2;
        c1.transform.localRotation = Quaternion.identity;
        c2.transform.localRotation = Quaternion.identity;
    }
}
