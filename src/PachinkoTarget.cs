/*
 * Reports each object entering its trigger, which Pachinko uses to send the ball to the gutter.
 */
using UnityEngine;

public class PachinkoTarget : MonoBehaviour
{
    public delegate void HitHandler(GameObject go);
    public event HitHandler OnHit;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        OnHit?.Invoke(collision.gameObject);
    }
}
