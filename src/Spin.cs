/*
 * Rotates its object about the z axis each frame, either at a steady speed or at speed scaled by
 * the sine of the time since level load, so it swings back and forth. A collision raises the
 * static OnHit with its position. Unless a cooldown is already running, it also stops the rotation
 * and reports On false through OnChange until Restart clears the hit flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Spin : MonoBehaviour
{
    [SerializeField]
    private float speed = 1;

    [SerializeField]
    private bool sin;

    public delegate void ChangeHandler(bool on);
    public event ChangeHandler OnChange;

    public static event ArenaEffects.ExplosionRequestHandler OnHit;

    private Coroutine cr_cooldown;

    private bool hit;

    private bool on = true;

    public bool On { get => on; }

    // Update is called once per frame
    void Update()
    {
        if (sin)
        {
            transform.Rotate(0, 0, Time.deltaTime * (speed * Mathf.Sin(Time.timeSinceLevelLoad)));
        }
        else
        {
            transform.Rotate(0, 0, Time.deltaTime * (speed));
        }

    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (OnHit != null)
        {
            OnHit(transform.position);
        }
        hit = true;
        if (cr_cooldown == null)
        {
            cr_cooldown = StartCoroutine(Cooldown());
        }
    }

    internal void Restart()
    {
        hit = false;
    }

    private IEnumerator Cooldown()
    {
        on = false;
        if (OnChange != null)
        {
            OnChange(on);
        }
        float bkSpeed = speed;
        speed = 0;
        // Waits frame by frame until Restart clears hit; a further collision meanwhile sets hit
        // again but starts no second cooldown.
        while (hit)
        {
            yield return null;
        }
        speed = bkSpeed;
        on = true;
        if (OnChange != null)
        {
            OnChange(on);
        }
        cr_cooldown = null;
    }
}
