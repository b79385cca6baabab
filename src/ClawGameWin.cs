/*
 * When a body with a card collides, sets the minigame's card to that card's id, raises OnWin with
 * the new card and ends the game.
 */
using UnityEngine;

public class ClawGameWin : MonoBehaviour
{
    public static event Audio.SpeakCardHandler OnWin;
    [SerializeField] private Minigame minig;



    private void OnCollisionEnter2D(Collision2D collision)
    {
        ClawGameCard cc = collision.gameObject.GetComponent<ClawGameCard>();
        if (cc)
        {
            minig.CardSwap(cc.Id);
            if (OnWin != null) { OnWin(minig.Card); }
            minig.EndGame();
        }
    }
}
