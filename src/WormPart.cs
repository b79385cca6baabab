/*
 * Links worm segments through `next`: SetPosition first hands the segment's old pose to the next
 * segment, so the body trails one step behind the head. An OnSpawn event arms subscribed parts,
 * which then clone themselves into their vacated pose at end of frame. Collisions with food go to
 * OnEat; anything else raises the static OnHit. Die cascades down the chain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WormPart : MonoBehaviour
{
    private WormPart next;
    private bool armSpawn;
    public delegate void HitHandler();
    public static event HitHandler OnHit;
    public delegate void EatHandler(WormFood wf);
    public event EatHandler OnEat;
    private void OnEnable()
    {
        Worm.OnSpawn += Worm_OnSpawn;
    }

    private void OnDisable()
    {
        Worm.OnSpawn -= Worm_OnSpawn;
    }

    private void Worm_OnSpawn()
    {
        armSpawn = true;
        // Each part arms once and then stops listening, so later spawns arm the clones that
        // subscribed when enabled.
        Worm.OnSpawn -= Worm_OnSpawn;
    }

    public void SetPosition(Vector3 v, Quaternion q)
    {
        // The tail moves before this part does, so it receives this part's pose from before the
        // move.
        if (next)
            next.SetPosition(transform.localPosition, transform.localRotation);
        if (armSpawn)
        {
            StartCoroutine(Spawn(transform.localPosition, transform.localRotation));
            armSpawn = false;
        }
        transform.localPosition = v;
        transform.localRotation = q;

    }
    private IEnumerator Spawn(Vector3 v, Quaternion q)
    {
        yield return new WaitForEndOfFrame();
        // The clone is made from this part and placed at the pose this part left.
        next = Instantiate(this, transform.parent);
        next.SetPosition(v, q);
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        WormFood wf = collision.GetComponent<WormFood>();
        if (wf)
        {
            if (OnEat != null)
                OnEat(wf);
        }
        else
        {
            if(OnHit !=null)
            OnHit();
        }
    }

    /// <summary>
    /// Each segment waits 0.1 s, starts the next segment's death and destroys itself, so the worm
    /// disappears head to tail.
    /// </summary>
    internal void Die()
    {
        StartCoroutine(_die());
    }
    private IEnumerator _die()
    {
        yield return new WaitForSeconds(0.1f);
        if (next)
            next.Die();
        Destroy(gameObject);
    }
}
