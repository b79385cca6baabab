/*
 * Drives the flappy player. The body stays kinematic until the first Fire1 press. After that, each
 * press zeroes velocity, pushes up and tilts the wings, and each release tilts them back. Trigger
 * hits raise OnCollide. pass is true only when the collider's offset y is exactly zero, and any
 * other hit freezes the body.
 */
using UnityEngine;

public class Flapper : MonoBehaviour
{
    private Rigidbody2D rb;

    [SerializeField]
    Transform[] wings;

    public delegate void CollideHandler(bool pass);
    public static event CollideHandler OnCollide;

    public delegate void FlapHandler();
    public static event FlapHandler OnFlap;

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        rb.isKinematic = true;
    }

    System.Collections.IEnumerator Start()
    {
        while (!Input.GetButtonDown("Fire1"))
        {
            yield return null;
        }
        rb.isKinematic = false;
        while (true)
        {
            if (Input.GetButtonDown("Fire1"))
            {
                // Zeroing velocity first gives every flap the same lift, whatever the current fall
                // speed.
                rb.velocity = Vector2.zero;
                rb.AddForce(Vector2.up * 250f);
                for(int w=0; w<wings.Length; w++)
                {
                    // Multiplying by localScale.x mirrors the angle for a wing flipped with a
                    // negative x scale.
                    wings[w].rotation = Quaternion.Euler(0, 0, -26 * wings[w].localScale.x);
                }
                if(OnFlap!=null)
                {
                    OnFlap();
                }
            }
            if (Input.GetButtonUp("Fire1"))
            {
                for (int w = 0; w < wings.Length; w++)
                {
                    wings[w].rotation = Quaternion.Euler(0, 0, 13 * wings[w].localScale.x);
                }
            }
            yield return null;
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        bool pass = collision.offset.y == 0;
        if (!pass)
        {
            rb.isKinematic = true;
            rb.velocity = Vector2.zero;
        }
        if (OnCollide != null)
        {
            OnCollide(pass);
        }
    }
}
