/*
 * Runs a memory-match minigame on a grid of 42 cards, 6 columns by 7 rows. Start deals the cards
 * with the mouse locked. It places the current minigame card's id twice among ids taken from the
 * minigame's available cards. MatchGameMouse reports each flip, and Mouse_OnFlip collects two
 * flips before locking input and starting checkMatch. A matching pair passes its id to
 * Minigame.CardSwap and ends the game. A mismatch turns both cards back down and raises
 * OnRequsetFlash.
 */
using UnityEngine;

public class MatchGame : MonoBehaviour
{
    Minigame minigame;

    [SerializeField] Card pf_card;
    [SerializeField] MatchGameMouse mouse;
    Card[] cards;

    Card cardA, cardB;

    public static event ArenaEffects.FlashRequestHandler OnRequsetFlash;

    private void Awake()
    {
        minigame = GetComponent<Minigame>();
    }

    private void OnEnable()
    {
        mouse.OnFlip += Mouse_OnFlip;
    }

    private void OnDisable()
    {
        mouse.OnFlip -= Mouse_OnFlip;
    }

    /// <summary>
    /// Flips after the second are ignored until checkMatch clears both slots, and the lock set here
    /// blocks further clicks meanwhile.
    /// </summary>
    private void Mouse_OnFlip(Card c)
    {
        if (cardA == null) cardA = c;
        else if (cardB == null)
        {
            cardB = c;
            mouse.Locked = true;
            StartCoroutine(checkMatch());
        }
    }

    System.Collections.IEnumerator checkMatch()
    {
        yield return new WaitForSeconds(0.75f);
        // Any matching pair ends the game, not only the pair carrying the current card's id.
        if (cardA.Id == cardB.Id)
        {
            minigame.CardSwap(cardA.Id);
            yield return new WaitForSeconds(0.5f);
            minigame.EndGame();
        }
        else
        {
            cardA.Reveal(false);
            cardB.Reveal(false);
            if (OnRequsetFlash != null) OnRequsetFlash();
        }

        // Both slots are cleared before input is unlocked, so the next click starts a new pair.
        cardA = cardB = null;
        yield return new WaitForSeconds(0.1f);
        mouse.Locked = false;
    }

    System.Collections.IEnumerator Start()
    {
        mouse.Locked = true;
        cards = new Card[42];

        int[] cardIds = new int[cards.Length];
        cardIds[0] = cardIds[1] = minigame.Card.Id;

        const int pool = 20;
        if (minigame.AvalableCards.Count > 0)
        {
            for (int i = 0; i < 40; i++)
            {
                // Fills slots 2 to 41 by cycling through at most the first 20 available cards.
                // With 3 available cards the ids repeat A, B, C, A, and so on, giving A 14 copies
                // and B and C 13 each.
                cardIds[i + 2] = minigame.AvalableCards[i % Mathf.Min(minigame.AvalableCards.Count, pool)].Id;
            }
            // Sorts by a random key for each slot to shuffle; with no available cards, only the
            // first two slots hold a card id and the rest stay 0.
            System.Array.Sort(System.Array.ConvertAll(cardIds, id => Random.value), cardIds);
        }

        yield return new WaitForSeconds(1);

        for (int i = 0; i < cards.Length; i++)
        {
            yield return new WaitForSeconds(0.1f);
            // The column is i / 7 and the row is i % 7. Card 8 sits at column 1, row 1, which is
            // position (-3.25, -4.25).
            cards[i] = Instantiate(pf_card, new Vector3((i / 7) * 2.125f - 5.375f, (i % 7) * 2.75f - 7, 0), Quaternion.identity, transform);
            cards[i].Initialze(cardIds[i % cardIds.Length]);
            cards[i].Peek(0);
        }

        mouse.Locked = false;
    }
}
