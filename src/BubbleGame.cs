/*
 * Runs the bubble minigame. Start builds a pool of card ids from the minigame's current card and
 * its available cards, then fires one bubble; each Fire1 release fires another once the previous
 * one has stopped. bb is the template that gets instantiated, and its card is given a new random
 * id after each shot, so the next copy carries that id. A pop swaps the minigame's card for the
 * popped bubble's card and flips the displayed card, and the end trigger ends the game.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BubbleGame : MonoBehaviour
{
    [SerializeField] private BubbleBubble bb;
    [SerializeField] private Transform aimer;
    [SerializeField] private Transform top;
    [SerializeField] private Card cardHolder;
    private BubbleBubble activeBubble;
    private Minigame mini;
    private List<int> ids;

    private void Awake()
    {
        ids = new List<int>();
        mini = GetComponent<Minigame>();
    }
    private void Start()
    {
        cardHolder.Initialze(mini.Card.Id);
        cardHolder.Reveal(true);
        ids.Add(mini.Card.Id);
        for (int i = 0; i < mini.AvalableCards.Count; i++)
        {
            ids.Add(mini.AvalableCards[i].Id);
        }

        // The integer Random.Range excludes its upper bound, so with 4 ids the index is 0 to 3 and
        // every entry can be picked.
        bb.Card.Initialze(ids[Random.Range(0, ids.Count)]);
        activeBubble = Instantiate(bb, aimer.transform.position, Quaternion.identity, top);
        // Adding 90 turns the aimer's z rotation into Launch's angle, where 0 points right; an
        // unrotated aimer fires straight up.
        activeBubble.Launch(aimer.rotation.eulerAngles.z + 90f);

        // Sets the id carried by the next bubble instantiated from bb.
        bb.Card.Initialze(ids[Random.Range(0, ids.Count)]);
    }

    private void OnEnable()
    {
        BubbleBubble.OnStop += BubbleBubble_OnStop;
        BubbleBubble.OnPop += BubbleBubble_OnPop;
        BubbleGameEndOnCollide.OnEnd += BubbleGameEndOnCollide_OnEnd;
    }

    private void BubbleGameEndOnCollide_OnEnd()
    {
        mini.EndGame();
    }

    private void OnDisable()
    {
        BubbleBubble.OnStop -= BubbleBubble_OnStop;
        BubbleBubble.OnPop -= BubbleBubble_OnPop;
        BubbleGameEndOnCollide.OnEnd -= BubbleGameEndOnCollide_OnEnd;
    }

    private void BubbleBubble_OnPop(BubbleBubble bb)
    {
        mini.CardSwap(bb.Card.Id);
        cardHolder.Initialze(mini.Card.Id);
        cardHolder.Flip(true);
    }

    private void BubbleBubble_OnStop(BubbleBubble bb)
    {
        // An OnStop from any bubble clears this, which lets the next Fire1 release fire.
        activeBubble = null;
    }

    private void Update()
    {
        if (Input.GetButtonUp("Fire1"))
        {
            if (activeBubble == null)
            {
                activeBubble = Instantiate(bb, aimer.transform.position, Quaternion.identity, top);
                activeBubble.Launch(aimer.rotation.eulerAngles.z + 90f);
                bb.Card.Initialze(ids[Random.Range(0, ids.Count)]);
            }
        }
    }
}
