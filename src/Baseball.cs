/*
 * Runs a minigame in which copies of a template ball are spawned while BaseballStrike and
 * BaseballCard events count strikes and reveal cards. Start parks the Minigame's card offscreen,
 * deals each card an id from the available cards, hides the template and starts Shoot. Shoot peeks
 * every card, then keeps a ball in play until three strikes, and then calls Minigame.EndGame.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Baseball : MonoBehaviour
{
    [SerializeField] private Rigidbody2D Ball;
    private List<Rigidbody2D> Balls;
    private Vector3 Origin;

    private int strikes;
    [SerializeField] private TMP_Text strikeText;
    private Minigame minigame;

    [SerializeField] private Card[] cards;

    private void Awake()
    {
        minigame = GetComponent<Minigame>();
    }
    void Start()
    {
        minigame.Card.transform.parent = transform;
        minigame.Card.transform.localPosition = new Vector3(-20, -20, 0);
        Balls = new List<Rigidbody2D>();
        Origin = Ball.transform.position;
        Ball.gameObject.SetActive(false);
        strikeText.text = string.Empty;
        for(int i = 0; i<cards.Length; i++){
            // Ids repeat when there are more cards than available ids: five cards over three ids
            // take the ids at indices 0, 1, 2, 0, 1. An empty list throws on the modulo.
            cards[i].Initialze(minigame.AvalablePrioritizedCards[i%minigame.AvalablePrioritizedCards.Count].Id);
        }
        StartCoroutine(Shoot());
    }
    private void OnEnable()
    {
        BaseballStrike.onHit += BaseballStrike_onHit;
        BaseballCard.onHit += BaseballCard_onHit;
    }
    private void BaseballCard_onHit(BaseballCard c)
    {
        // Cards that are already revealed are ignored, so each card swaps at most once.
        if(!c.Card.Revealed){
            minigame.CardSwap(c.Card.Id);
            c.Card.Flip(true);
        }
    }
    private void BaseballStrike_onHit()
    {
        strikes++;
        strikeText.text = string.Empty;
        // Rebuilds the text as one X per strike.
        for(int i = 0;i<strikes;i++){
            strikeText.text+="X";
        }
    }
    private void OnDisable()
    {
        BaseballStrike.onHit -= BaseballStrike_onHit;
        BaseballCard.onHit -= BaseballCard_onHit;
    }
    IEnumerator Shoot()
    {
        yield return new WaitForSeconds(2);
        for(int i = 0;i<cards.Length;i++){
            cards[i].Peek(1f);
            yield return new WaitForSeconds(.35f);
        }
        yield return new WaitForSeconds(1);
        while (strikes < 3)
        {
            if(Balls.Count>0){
                // Iterates backwards so RemoveAt does not skip the next element. Balls below y -10
                // count as gone.
                for (int i = Balls.Count - 1; i >= 0; i--)
                {
                    if (Balls[i].transform.position.y < -10)
                    {
                        Destroy(Balls[i].gameObject);
                        Balls.RemoveAt(i);
                    }
                }
            }
            // A new ball spawns only after the last one is gone, so at most one is live. The check
            // runs every three seconds.
            if (Balls.Count == 0)
            {
                Rigidbody2D newBall = Instantiate(Ball, Origin, Quaternion.identity, transform);
                newBall.gameObject.SetActive(true);
                Balls.Add(newBall);
            }
            yield return new WaitForSeconds(3);
        }
        yield return new WaitForSeconds(1);
        minigame.EndGame();
    }
}
