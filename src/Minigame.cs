/*
 * Prepares the cards a minigame plays with and hands the result back to the solitaire table when
 * it ends. Awake sorts the deck's covered cards into Cards, GoodCards (cards some non-dealing
 * stack accepts) and PriorityCards. When no covered card is good, it falls back to the cards in
 * the dealing stack. The minigame scripts then trade ids between the static card and these cards
 * through the CardSwap methods. EndGame clears the lists, parks the static card, reveals the
 * dealing stack's cards and closes the minigame through Navigator.
 */
using System.Collections.Generic;
using UnityEngine;

public class Minigame : MonoBehaviour
{
    [SerializeField] StaticStackList Stacks;
    [SerializeField] StaticDeck staticDeck;
    [SerializeField] StaticCard staticCard;

    List<Card> Cards, GoodCards, PriorityCards;

    public Card Card { get { return staticCard.card; } }

    public List<Card> AvalableCards { get { return Cards; } }

    public List<Card> AvalableGoodCards { get { return GoodCards; } }
    public List<Card> AvalablePrioritizedCards { get { return PriorityCards; } }

    Navigator navigator;

    public delegate void BeginEndHandler();
    public static event BeginEndHandler OnBegin, OnEnd;

    int cardHits;
    CardStack onDeck;
    int initialId;

    /// <summary>
    /// Skips all setup when there is no static card, and the lists then stay null.
    /// </summary>
    private void Awake()
    {
        navigator = GetComponent<Navigator>();

        if (!staticCard || !staticCard.card) return;
        Cards = new List<Card>();
        GoodCards = new List<Card>();
        PriorityCards = new List<Card>();

        initialId = staticCard.card.Id;
        for (int i = 0; i < Stacks.Stacks.Length; i++)
        {
            // If several stacks are flagged DealFrom, the last one found is used.
            if (Stacks.Stacks[i].DealFrom)
            {
                onDeck = Stacks.Stacks[i];
            }
        }

        // Only covered cards are collected for trading.
        for (int i = 0; i < staticDeck.Deck.Count; i++)
        {
            if (!staticDeck.Deck[i].Revealed)
            {
                Cards.Add(staticDeck.Deck[i]);
                bool goodCard = false;
                for (int j = 0; j < Stacks.Stacks.Length; j++)
                {
                    goodCard = goodCard || (!Stacks.Stacks[j].DealFrom && Stacks.Stacks[j].Accepts(staticDeck.Deck[i]));
                }
                if (goodCard)
                {
                    GoodCards.Add(staticDeck.Deck[i]);
                }
                else
                {
                    PriorityCards.Add(staticDeck.Deck[i]);
                }
            }
        }

        // When no covered card fits any stack, the dealing stack's cards are added as well, so the
        // lists can still hold good cards.
        if (GoodCards.Count == 0 && onDeck)
        {
            for (int i = 0; i < staticDeck.Deck.Count; i++)
            {
                if (onDeck.Contains(staticDeck.Deck[i]))
                {
                    Cards.Add(staticDeck.Deck[i]);
                    bool goodCard = false;
                    for (int j = 0; j < Stacks.Stacks.Length; j++)
                    {
                        goodCard = goodCard || (!Stacks.Stacks[j].DealFrom && Stacks.Stacks[j].Accepts(staticDeck.Deck[i]));
                    }
                    if (goodCard)
                    {
                        GoodCards.Add(staticDeck.Deck[i]);
                    }
                    else
                    {
                        PriorityCards.Add(staticDeck.Deck[i]);
                    }
                }
            }
        }

        // Each list is shuffled. PriorityCards then gets the good cards in front, so it holds
        // every good card ahead of the rest.
        GoodCards.Sort(new Card.RandomComparer());
        Cards.Sort(new Card.RandomComparer());
        PriorityCards.Sort(new Card.RandomComparer());
        PriorityCards.InsertRange(0, GoodCards);

        if (OnBegin != null) OnBegin();
    }

    private void OnEnable()
    {
        KeyCommands.OnQuitMini += EndGame;
    }

    private void OnDisable()
    {
        KeyCommands.OnQuitMini -= EndGame;
    }

    /// <summary>
    /// Swaps ids: the card picked from Cards takes the static card's id, and the static card takes
    /// the picked id and is flipped up. The picked card is removed only while the static card still
    /// held its starting id. The pick is Cards[cardHits % Count], so 5 cards and cardHits 7 pick
    /// index 2. cardHits then grows by a random step from 1 to Count - 1.
    /// </summary>
    public void CardSwapNext()
    {
        if (Cards.Count > 0)
        {
            Card swap = Cards[cardHits % Cards.Count];
            int id = swap.Id;
            swap.Initialze(staticCard.card.Id);
            if (staticCard.card.Id == initialId)
            {
                Cards.Remove(swap);
            }
            staticCard.card.Initialze(id);
            staticCard.card.Flip(true);
            cardHits += Random.Range(1, Cards.Count);
        }
        else
        {
            // With nothing to trade, re-initialises the static card to its own id and flips it up
            // again.
            staticCard.card.Initialze(staticCard.card.Id);
            staticCard.card.Flip(true);
        }
    }

    /// <summary>
    /// Performs the same trade as CardSwapNext, but draws only from GoodCards.
    /// </summary>
    public void CardSwapNextGood()
    {
        if (GoodCards.Count > 0)
        {
            Card swap = GoodCards[cardHits % GoodCards.Count];
            int id = swap.Id;
            swap.Initialze(staticCard.card.Id);
            if (staticCard.card.Id == initialId)
            {
                GoodCards.Remove(swap);
            }
            staticCard.card.Initialze(id);
            staticCard.card.Flip(true);
            cardHits += Random.Range(1, GoodCards.Count);
        }
        else
        {
            staticCard.card.Initialze(staticCard.card.Id);
            staticCard.card.Flip(true);
        }
    }

    /// <summary>
    /// Trades with the first card in Cards that has this Id, revealing the static card with it.
    /// Nothing happens if no card has that id, and no card is removed from the list.
    /// </summary>
    public void CardSwap(int Id)
    {
        for (int i = 0; i < Cards.Count; i++)
        {
            if (Cards[i].Id == Id)
            {
                Cards[i].Initialze(staticCard.card.Id);
                staticCard.card.Initialze(Id);
                staticCard.card.Reveal(true);
                return;
            }
        }
    }

    public void EndGame()
    {
        // With the lists cleared, any later swap falls to the branch that has nothing to trade.
        Cards.Clear();
        GoodCards.Clear();
        PriorityCards.Clear();

        // Reparents the static card under this object and parks it, inactive, at (0, 9) with unit
        // scale and no rotation.
        staticCard.card.transform.parent = transform;
        staticCard.card.transform.localScale = Vector3.one;
        staticCard.card.transform.rotation = Quaternion.identity;
        staticCard.card.transform.position = new Vector3(0, 9);
        staticCard.card.gameObject.SetActive(false);

        for (int i = 0; i < staticDeck.Deck.Count; i++)
        {
            // Every card in the dealing stack is turned face up when the game ends.
            if (onDeck && onDeck.Contains(staticDeck.Deck[i]))
            {
                staticDeck.Deck[i].Reveal(true);
            }
        }

        // OnEnd fires before Navigator.CloseGame is called.
        if (OnEnd != null) OnEnd();
        navigator.CloseGame();
    }

    /// <summary>
    /// True when any stack, including the dealing stack, accepts the current static card.
    /// </summary>
    public bool CheckCard()
    {
        for (int i = 0; i < Stacks.Stacks.Length; i++)
        {
            if (Stacks.Stacks[i].Accepts(staticCard.card)) return true;
        }
        return false;
    }

}
