/*
 * Swings the attached Rigidbody2D upward on each Fire1 press. It reports the first contact point
 * through OnBreak when it hits a body with mass above one.
 */
using UnityEngine;

public class BaseballBat : MonoBehaviour
{
    public static event ArenaEffects.ExplosionRequestHandler OnBreak;
    private Rigidbody2D rb;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        if(Input.GetButtonDown("Fire1")){
            rb.AddForceAtPosition(Vector2.up * UnityEngine.Random.Range(500, 600)*rb.mass,new Vector2(1,0));
        }
    }
    void OnCollisionEnter2D(Collision2D collision){
        if(collision.rigidbody.mass>1){
            if (OnBreak != null)
            {
                OnBreak(collision.GetContact(0).point);
            }
        }
    }
}
