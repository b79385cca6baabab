/*
 * Runs the solitaire table. Start places the deck, ace and rad spots from the layout settings,
 * builds and shuffles 52 cards, deals seven columns in a triangle and puts the remaining cards
 * into the stock. Player actions arrive as static events from CardMouse, Navigation, Settings and
 * CardStack. Most handlers run a coroutine bracketed by DealStart and DealEnd, which raise
 * OnDeal(true) and OnDeal(false) around the animation and cancel any pending auto-complete check.
 * Shared state is the `stuck` flag plus coroutine handles that keep the win, automate and check
 * routines from overlapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class Table : MonoBehaviour
{
    [SerializeField] private Transform aceSpot;
    [SerializeField] private Transform deckSpot;
    [SerializeField] private Transform radSpot;
    [SerializeField] private StaticStackList Stacks;
    [SerializeField] private StaticDeck staticDeck;
    [SerializeField] private StaticCard staticCard;
    [SerializeField] private GameObject table;
    [SerializeField] private Card pf_Card;
    [SerializeField] private Rigidbody2D pf_Dropper;
    [SerializeField] private CardStack[] columns;
    [SerializeField] private CardStack[] aces;
    [SerializeField] private CardStack deckBottom;
    [SerializeField] private CardStack deckTop;
    [SerializeField] private CardStack radStack;
    [SerializeField] private TMP_Text completeMsg;
    /// <summary>
    /// Non-null while automateUp runs; it is cleared at the end of that coroutine so a later
    /// automate request can start a new run.
    /// </summary>
    private Coroutine automateUpCr;
    /// <summary>
    /// Guards the win sequence against a second start and is cleared only after navigating to the
    /// title.
    /// </summary>
    private Coroutine crWin;
    private Navigator navigator;
    /// <summary>
    /// Original message text captured in Awake and restored after the check has shown
    /// "Thinking...".
    /// </summary>
    private string autoUpText;
    [SerializeField] private GameObject BG;
    private Coroutine ch_CheckForAutoComplete;
    /// <summary>
    /// Layout positions captured once in Start; Settings_OnGameSettingChange recomputes every spot
    /// from them so toggles can be undone.
    /// </summary>
    private Vector3 radSpotPosition;
    private Vector3 deckSpotPosition;
    private Vector3 aceSpotPosition;
    public delegate void DealHandler(bool activeDeal);
    public static event DealHandler OnDeal;
    public delegate void WinHandler();
    public static event WinHandler OnWin;
    /// <summary>
    /// Set when the stock is refilled from the waste, and cleared by a flip, by a placement from a
    /// dealing stack, or by an automated put-up.
    /// </summary>
    public bool stuck;
    private void Awake()
    {
        navigator = GetComponent<Navigator>();
        autoUpText = completeMsg.text;
        // The shared stack list holds the aces, then the columns, then the waste; the stock and
        // rad stacks are left out.
        List<CardStack> stackList = new List<CardStack>();
        stackList.AddRange(aces);
        stackList.AddRange(columns);
        stackList.Add(deckTop);
        Stacks.Stacks = stackList.ToArray();
    }
    private IEnumerator Start()
    {
        radSpotPosition = radSpot.localPosition;
        deckSpotPosition = deckSpot.localPosition;
        aceSpotPosition = aceSpot.localPosition;
        // Without LowDeck the deck spot moves up to the ace row; with it, the rad spot moves up
        // instead.
        if (!Settings.CheckSettingBool(Settings.Setting.LowDeck))
            deckSpot.localPosition = new Vector3(deckSpotPosition.x, aceSpot.localPosition.y, deckSpotPosition.z);
        else
            radSpot.localPosition = new Vector3(radSpotPosition.x, aceSpot.localPosition.y, radSpotPosition.z);
        // Lefty mirrors each spot across the table by flipping the sign of its x, keeping the y
        // set above.
        if (Settings.CheckSettingBool(Settings.Setting.Lefty))
        {
            deckSpot.localPosition = new Vector3(deckSpotPosition.x * -1, deckSpot.localPosition.y, deckSpotPosition.z);
            aceSpot.localPosition = new Vector3(aceSpotPosition.x * -1, aceSpotPosition.y, aceSpotPosition.z);
            radSpot.localPosition = new Vector3(radSpotPosition.x * -1, radSpot.localPosition.y, radSpotPosition.z);
        }
        // Waits one frame after layout before the cards are created.
        yield return null;

        //Create Deck
        staticDeck.Deck = new List<Card>();
        // Each card is created at the rad spot and given an id from 0 to 51.
        for (int i = 0; i < 52; i++)
        {
            Card c = Instantiate(pf_Card, radSpot.position, Quaternion.identity, this.transform);
            c.Initialze(i);
            staticDeck.Deck.Add(c);
        }
        // Sorting by a random key for each card acts as the shuffle.
        staticDeck.Deck.Sort(new Card.RandomComparer());

        yield return new WaitForSeconds(0.5f);

        DealStart();
        // Game Deal
        Settings.IncrementStat(Settings.Setting.Games, 1);
        Settings.SaveOptions();
        int cardCount = staticDeck.Deck.Count;
        // Row i deals one card to each of columns i through 6, so column j gets j + 1 cards, 28 in
        // all, and the card dealt when i == j, the last one in that column, is face up.
        for (int i = 0; i < 7; i++)
        {
            for (int j = i; j < 7; j++)
            {
                // Cards are taken from the end of the shuffled list, with cardCount tracking how
                // many are left to deal.
                columns[j].AddCard(staticDeck.Deck[cardCount - 1], 0);
                if (i == j)
                    staticDeck.Deck[cardCount - 1].Reveal(true);
                cardCount--;
                yield return new WaitForSeconds(0.1f);
            }
        }
        // The remaining 24 cards go to the stock face down.
        while (cardCount > 0)
        {
            deckBottom.AddCard(staticDeck.Deck[cardCount - 1], 0);
            cardCount--;
            yield return new WaitForSeconds(0.05f);
        }
        radStack.PlayParty();
        DealEnd();
    }
    private void OnEnable()
    {
        // Each subscription here is undone in OnDisable, so both methods must be changed together.
        CardMouse.OnDeal += DrawCards;
        CardMouse.OnPutUp += CardMouse_OnPutUp;
        CardMouse.OnAutomate += CardMouse_OnAutomate;
        CardMouse.OnAutomateCheck += AutomateCheck;
        CardMouse.OnPickUp += CardMouse_OnPickUp;
        for (int i = 0; i < aces.Length; i++)
            aces[i].OnAdd += Table_OnAdd;
        for (int i = 0; i < columns.Length; i++)
            columns[i].OnAdd += Table_OnAdd;
        Navigation.OnGameStart += Navigation_OnGameStart;
        Navigation.OnGameEnd += Navigation_OnGameEnd;
        Settings.OnGameSettingChange += Settings_OnGameSettingChange;
        CardMouse.OnPlace += CardMouse_OnPlace;
        CardStack.OnFlip += CardStack_OnFlip;
    }

    private void CardStack_OnFlip()
    {
        stuck = false;
    }

    private void CardMouse_OnPlace(Card card)
    {
        // Placing a card from a stack marked DealFrom counts as progress and clears the stuck
        // flag.
        if (card.Stack.DealFrom)
            stuck = false;
    }

    private void Settings_OnGameSettingChange(Settings.Setting s)
    {
        switch (s)
        {
            case Settings.Setting.Lefty:
            case Settings.Setting.LowDeck:
                // Lefty negates the saved x. With LowDeck the deck keeps its own y and the rad
                // spot takes the ace row; without it, the reverse.
                deckSpot.localPosition = new Vector3(deckSpotPosition.x * (Settings.CheckSettingBool(Settings.Setting.Lefty) ? -1 : 1), Settings.CheckSettingBool(Settings.Setting.LowDeck) ? deckSpotPosition.y : aceSpotPosition.y, deckSpotPosition.z);
                aceSpot.localPosition = new Vector3(aceSpotPosition.x * (Settings.CheckSettingBool(Settings.Setting.Lefty) ? -1 : 1), aceSpot.localPosition.y, aceSpot.localPosition.z);
                radSpot.localPosition = new Vector3(radSpotPosition.x * (Settings.CheckSettingBool(Settings.Setting.Lefty) ? -1 : 1), Settings.CheckSettingBool(Settings.Setting.LowDeck) ? aceSpotPosition.y : radSpotPosition.y, radSpotPosition.z);
                break;
        }
    }

    private void CardMouse_OnPickUp(Card c)
    {
        // Picking up a card cancels a pending auto-complete check and hides its message.
        if (ch_CheckForAutoComplete != null)
            StopCoroutine(ch_CheckForAutoComplete);
        completeMsg.gameObject.SetActive(false);
    }

    private void CardMouse_OnAutomate()
    {
        // Further automate requests are ignored while a run is active.
        if (automateUpCr == null)
            automateUpCr = StartCoroutine(automateUp());
    }

    private void Navigation_OnGameStart()
    {
        // Hides the table and holds the deal state open until Navigation_OnGameEnd closes it.
        DealStart();
        table.SetActive(false);
    }
    private void Navigation_OnGameEnd()
    {
        table.SetActive(true);
        // Any card parked in staticCard is moved to the rad spot, re-enabled and added to the
        // waste, then cleared so it cannot be added twice.
        if (staticCard.card)
        {
            staticCard.card.transform.position = radSpot.position;
            staticCard.card.gameObject.SetActive(true);
            deckTop.AddCard(staticCard.card, 0.75f);
            staticCard.card = null;
        }
        DealEnd();
    }
    /// <summary>
    /// Moves the card to the first ace stack that accepts it; the result tells the caller whether
    /// the card moved.
    /// </summary>
    private bool CardMouse_OnPutUp(Card c)
    {
        for (int i = 0; i < aces.Length; i++)
        {
            if (aces[i].Accepts(c))
            {
                c.Dropped(aces[i]);
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Runs on each add to an ace or column: when all columns are empty, the win sequence starts
    /// once.
    /// </summary>
    private void Table_OnAdd(Card c)
    {
        int cards = 0;
        for (int i = 0; i < columns.Length; i++)
        {
            cards += columns[i].CardCount;
        }
        if (cards == 0 && crWin == null)
        {
            crWin = StartCoroutine(win());
        }
    }
    private void OnDisable()
    {
        CardMouse.OnDeal -= DrawCards;
        CardMouse.OnPutUp -= CardMouse_OnPutUp;
        CardMouse.OnAutomate -= CardMouse_OnAutomate;
        CardMouse.OnAutomateCheck -= AutomateCheck;
        CardMouse.OnPickUp -= CardMouse_OnPickUp;
        for (int i = 0; i < aces.Length; i++)
            aces[i].OnAdd -= Table_OnAdd;
        for (int i = 0; i < columns.Length; i++)
            columns[i].OnAdd -= Table_OnAdd;
        Navigation.OnGameStart -= Navigation_OnGameStart;
        Navigation.OnGameEnd -= Navigation_OnGameEnd;
        Settings.OnGameSettingChange -= Settings_OnGameSettingChange;
        CardMouse.OnPlace -= CardMouse_OnPlace;
        CardStack.OnFlip -= CardStack_OnFlip;
    }
    private void DrawCards()
    {
        // Draws three cards when DrawThree is set, otherwise one.
        StartCoroutine(drawCards(Settings.CheckSettingBool(Settings.Setting.DrawThree) ? 3 : 1));
    }
    private IEnumerator drawCards(int drawNum)
    {
        DealStart();
        Card top = deckBottom.RemoveTopCard();
        // If the stock has a card, up to drawNum cards move face up to the waste; otherwise the
        // waste is turned back into the stock and stuck is set.
        if (top)
        {
            top.Reveal(true);
            deckTop.AddCard(top, 0);
            // Later cards follow 0.15 s apart, and a draw that empties the stock partway simply
            // stops early.
            for (int i = 1; i < drawNum; i++)
            {
                top = deckBottom.RemoveTopCard();
                if (top)
                {
                    yield return new WaitForSeconds(0.15f);
                    deckTop.AddCard(top);
                    top.Reveal(true);
                }
            }
            // The hint appears when this draw empties the stock and no progress has cleared stuck
            // since the last refill.
            if (deckBottom.CardCount == 0 && stuck)
                navigator.Message("Stuck? Time to GET RAD!");
        }
        else
        {
            // Popping each waste card onto the stock reverses their order, so the next pass draws
            // the cards in the same order as before.
            top = deckTop.RemoveTopCard();
            while (top != null)
            {
                deckBottom.AddCard(top);
                top.Reveal(false);
                top = deckTop.RemoveTopCard();
                yield return new WaitForSeconds(.01f);
            }
            stuck = true;
        }
        DealEnd();
    }
    private IEnumerator win()
    {
        yield return null;
        // The win is counted and saved before OnWin fires and the animation starts.
        Settings.IncrementStat(Settings.Setting.Wins, 1);
        Settings.SaveOptions();
        if (OnWin != null)
            OnWin();
        DealStart();
        yield return new WaitForSeconds(.5f);
        // Each ace stack gives up as many as Deck.Count / 4 cards, 13 for a 52-card deck; each
        // card is parented to a new dropper body pushed with a random force of up to 100 and a
        // torque between -5 and 5.
        for (int j = 0; j < aces.Length; j++)
            for (int i = 0; i < staticDeck.Deck.Count / 4; i++)
            {
                Card c = aces[j].RemoveTopCard();
                if (c)
                {
                    Rigidbody2D rb2d = Instantiate(pf_Dropper, c.transform.position, c.transform.rotation, this.transform);
                    c.transform.parent = rb2d.transform;
                    rb2d.AddForce(UnityEngine.Random.insideUnitCircle * 100);
                    rb2d.AddTorque(UnityEngine.Random.Range(-5f, 5f));
                    yield return new WaitForSeconds(0.1f);
                }
            }
        // After four seconds the table returns to the title and the guard is released.
        yield return new WaitForSeconds(4);
        navigator.Navigate("Title");
        crWin = null;
    }
    /// <summary>
    /// Tries each column's top visible card, then the waste top, against the aces; any success
    /// repeats the whole pass, so it stops only after a pass moves nothing.
    /// </summary>
    private IEnumerator automateUp()
    {
        DealStart();
        bool go = true;
        while (go)
        {
            go = false;
            Card topCard = null;
            //core logic
            for (int i = 0; i < columns.Length; i++)
            {
                topCard = columns[i].GetTopVisibleCard();
                if (topCard != null)
                    if (CardMouse_OnPutUp(topCard))
                    {
                        go = true;
                        stuck = false;
                        yield return new WaitForSeconds(.1f);
                    }
                yield return null;
            }
            topCard = deckTop.GetTopVisibleCard();
            if (topCard != null)
                if (CardMouse_OnPutUp(topCard))
                {
                    go = true;
                    stuck = false;
                    yield return new WaitForSeconds(.1f);
                }
            yield return null;
        }
        DealEnd();
        automateUpCr = null;
    }
    /// <summary>
    /// Opens a deal: it raises OnDeal(true), cancels a pending auto-complete check and hides its
    /// message.
    /// </summary>
    private void DealStart()
    {
        if (OnDeal != null)
            OnDeal(true);
        if (ch_CheckForAutoComplete != null)
            StopCoroutine(ch_CheckForAutoComplete);
        completeMsg.gameObject.SetActive(false);
    }
    private void DealEnd()
    {
        if (OnDeal != null)
            OnDeal(false);
    }
    private void AutomateCheck()
    {
        // Restarts the check so that only the latest request finishes.
        if (ch_CheckForAutoComplete != null)
            StopCoroutine(ch_CheckForAutoComplete);
        ch_CheckForAutoComplete = StartCoroutine(CheckForAutoComplete());
    }
    /// <summary>
    /// After half a second, autoUp records whether the waste top or any column's top visible card
    /// fits an ace, and nothingLeft records whether the stock, the waste and every ace stack are
    /// empty.
    /// </summary>
    private IEnumerator CheckForAutoComplete()
    {
        completeMsg.gameObject.SetActive(false);
        completeMsg.text = "Thinking...";
        yield return new WaitForSeconds(0.5f);
        bool autoUp = false;
        bool nothingLeft = (deckTop.CardCount + deckBottom.CardCount == 0);
        for (int i = 0; i < aces.Length; i++)
        {
            nothingLeft = nothingLeft && aces[i].CardCount == 0;
        }
        Card topCard = deckTop.GetTopVisibleCard();
        if (topCard != null)
            for (int i = 0; i < aces.Length; i++)
            {
                autoUp = autoUp || aces[i].Accepts(topCard);
            }
        // Once autoUp is true, the remaining columns skip their checks.
        if (!autoUp)
            for (int i = 0; i < columns.Length; i++)
            {
                if (!autoUp)
                {
                    topCard = columns[i].GetTopVisibleCard();
                    if (topCard != null)
                        for (int j = 0; j < aces.Length; j++)
                        {
                            autoUp = autoUp || aces[j].Accepts(topCard);
                        }
                }
            }
        navigator.AutomateStateChage(autoUp);
        completeMsg.text = autoUpText;
        ch_CheckForAutoComplete = null;
        // When no card fits an ace and nothingLeft holds, the hidden column cards are sent back to
        // the stock.
        if (!autoUp && nothingLeft)
            StartCoroutine(Unblock());
    }
    /// <summary>
    /// Moves each column's hidden cards, topmost hidden first, into the stock 0.1 s apart inside
    /// one deal bracket.
    /// </summary>
    private IEnumerator Unblock()
    {
        DealStart();
        for (int i = 0; i < columns.Length; i++)
        {
            Card card = columns[i].GetTopHiddenCard();
            while (card != null)
            {
                columns[i].RemoveSingleCard(card, true);
                deckBottom.AddCard(card);
                yield return new WaitForSeconds(0.1f);
                card = columns[i].GetTopHiddenCard();
            }
            yield return null;
        }
        DealEnd();
    }
}
