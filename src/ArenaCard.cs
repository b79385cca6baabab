/*
 * Moves the referenced StaticCard's card under this object at its local origin whenever the object
 * is enabled, and raises the static OnCardHit event with that card when a 2D trigger collider
 * enters.
 */
using UnityEngine;

public class ArenaCard : MonoBehaviour
{
    public static event HitHandler OnCardHit;
    public delegate void HitHandler(Card c);

    [SerializeField] private StaticCard staticCard;

    private void OnEnable()
    {
        if (staticCard)
        {
            if (staticCard.card)
            {
                staticCard.card.transform.parent = transform;
                staticCard.card.transform.localPosition = Vector3.zero;
            }
        }
    }

    void OnTriggerEnter2D(Collider2D c)
    {
        if (staticCard.card)
        {
            if (OnCardHit != null)
            {
                OnCardHit(staticCard.card);
            }
        }
    }
}
