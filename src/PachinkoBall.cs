/*
 * Each ball's collision raises one shared static event carrying no details.
 */
using UnityEngine;

public class PachinkoBall : MonoBehaviour
{
    public delegate void HitHandler();
    public static event HitHandler OnHit;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        OnHit?.Invoke();
    }
}
