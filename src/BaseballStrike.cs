using UnityEngine;

/// <summary>
/// What happens to a card when it is 'missed'. Not really missed, but not at the right place
/// </summary>
public class BaseballStrike : MonoBehaviour
{
    /// <summary>
    /// This should be subscribed to by methods that do something when a strike card happens
    /// </summary>
    public static event HitHandler onHit;
    public delegate void HitHandler();
    /// <summary>
    /// Any collider entering this trigger counts as a strike, and listeners are not told which card
    /// it was.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (onHit != null)
            onHit.Invoke();
    }
}
