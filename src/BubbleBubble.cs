/*
 * Moves a bubble-shooter bubble along trajectoryStep at Speed, reflecting it off walls according
 * to the wall collider's offset. When it touches another bubble, the touched one records it in its
 * nearest neighbour slot and snaps it into place, and the stop is announced through the static
 * OnStop after 0.1 s. Every enabled bubble hears OnStop, but only the stopped one acts: it gathers
 * connected bubbles of the same suit, and three or more pop. Popping drops each match and, 0.1 s
 * later, drops any neighbour group that no longer reaches an anchor. Dropped bubbles fall under
 * physics and are destroyed after two seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class BubbleBubble : MonoBehaviour
{
    private Vector2 trajectoryStep = new Vector2(-0.5f, 0.5f);
    private float Speed;
    /// <summary>
    /// Rebuilt in Awake to match neighborPositions, so any inspector contents are discarded. Each
    /// Hit fills a slot only in the array of the bubble that calls it.
    /// </summary>
    [SerializeField] private BubbleBubble[] neighbors;
    [SerializeField] private Vector3[] neighborPositions;
    [SerializeField] public ParticleSystem Boom;
    private ClawGameCard card;
    [SerializeField] private bool anchor;
    private bool dropped;

    public delegate void BounceHandler();
    public static event BounceHandler OnBounce;

    public delegate void StopHandler(BubbleBubble bb);
    public static event StopHandler OnStop;
    public static event StopHandler OnPop;

    public ClawGameCard Card => card;

    private void Awake()
    {
        card = GetComponent<ClawGameCard>();
        neighbors = new BubbleBubble[neighborPositions.Length];
    }
    private void Update()
    {
        transform.Translate(trajectoryStep * Speed * Time.deltaTime);
    }

    private void OnTriggerEnter2D(Collider2D c)
    {
        BubbleBubble bb = c.GetComponent<BubbleBubble>();
        if (bb)
        {
            Hit(bb);
        }
        else
        {
            // The sign of the wall collider's offset picks the reflection: negative x forces
            // rightward travel, positive x leftward, negative y upward and positive y downward.
            // Any other offset, such as both axes nonzero or both zero, stops the bubble.
            if (c.offset.x < 0 && c.offset.y == 0)
            {
                trajectoryStep.x = Mathf.Abs(trajectoryStep.x);
            }
            else if (c.offset.x > 0 && c.offset.y == 0)
            {
                trajectoryStep.x = -Mathf.Abs(trajectoryStep.x);

            }
            else if (c.offset.x == 0 && c.offset.y < 0)
            {
                trajectoryStep.y = Mathf.Abs(trajectoryStep.y);

            }
            else if (c.offset.x == 0 && c.offset.y > 0)
            {
                trajectoryStep.y = -Mathf.Abs(trajectoryStep.y);

            }
            else
            {
                Speed = 0;
                StartCoroutine(lateDispatchStop(this));
            }

            // Raised for every contact with a non-bubble collider, including the one that stops
            // the bubble.
            if (OnBounce != null) { OnBounce(); }
        }
    }


    private System.Collections.IEnumerator lateDispatchStop(BubbleBubble bb)
    {
        // The delay lets contacts in the meantime fill neighbour slots before matching reads them.
        yield return new WaitForSeconds(0.1f);
        if (OnStop != null) { OnStop(bb); }
    }

    public void Launch(float rotation)
    {
        // The angle is in degrees with 0 pointing right; for example, 90 gives (0, 1), which is
        // then scaled by Speed 20.
        trajectoryStep.x = Mathf.Cos(rotation * Mathf.Deg2Rad);
        trajectoryStep.y = Mathf.Sin(rotation * Mathf.Deg2Rad);
        Speed = 20;
    }

    public void Hit(BubbleBubble other)
    {
        int slot = 0;
        float close = float.MaxValue;

        // Picks the slot whose world position (this bubble plus offset) is closest to the other
        // bubble.
        for (int i = 0; i < neighborPositions.Length; i++)
        {
            float d = Vector3.Distance(transform.position + neighborPositions[i], other.transform.position);

            if (d < close)
            {
                close = d;
                slot = i;
            }
        }

        neighbors[slot] = other;
        // Only a moving bubble is snapped and stopped; a bubble that is already still is just
        // recorded.
        if (other.Speed > 0)
        {
            other.transform.position = transform.position + neighborPositions[slot];
            other.Speed = 0;
            other.gameObject.layer = LayerMask.NameToLayer("Bat");
            StartCoroutine(lateDispatchStop(other));
        }
    }

    private void OnEnable()
    {
        OnStop += BubbleBubble_OnStop;
    }

    private void OnDisable()
    {
        OnStop -= BubbleBubble_OnStop;
    }

    private void BubbleBubble_OnStop(BubbleBubble bb)
    {
        if (bb == this)
        {
            List<BubbleBubble> matches = new List<BubbleBubble>();
            matches.Add(this);
            GetMatches(ref matches);
            // The list starts with this bubble, so more than 2 means at least three connected
            // bubbles of the same suit.
            if (matches.Count > 2)
            {
                // Raised once with the stopped bubble, before any bubble pops.
                if (OnPop != null) { OnPop(bb); }
                for (int i = 0; i < matches.Count; i++)
                {
                    matches[i].Pop();
                }
            }
            else
            {
                // With fewer than three matches, only the effect plays and the bubble stays in
                // place.
                Boom.Play();
            }
        }
    }

    private void Pop()
    {
        Drop();
        StartCoroutine(DropOrphans());
    }

    private System.Collections.IEnumerator DropOrphans()
    {
        yield return new WaitForSeconds(0.1f);
        List<BubbleBubble> traversed = new List<BubbleBubble>();
        for (int i = 0; i < neighbors.Length; i++)
        {
            // Putting this popped bubble first keeps the search from passing back through it;
            // index 0 is skipped when dropping.
            traversed.Add(this);
            if (neighbors[i] != null && !neighbors[i].dropped && !neighbors[i].anchor)
            {
                if (!neighbors[i].IsAnchored(ref traversed))
                {
                    // Starting at 1 drops the neighbour and everything reached from it, but not
                    // this bubble, which Pop has already dropped.
                    for (int j = 1; j < traversed.Count; j++)
                    {
                        traversed[j].Drop();
                    }
                }
            }

            traversed.Clear();
        }
    }

    private bool IsAnchored(ref List<BubbleBubble> traversed)
    {
        bool found = false;
        traversed.Add(this);
        for (int i = 0; i < neighbors.Length; i++)
        {
            if (neighbors[i] != null && !neighbors[i].dropped && !traversed.Contains(neighbors[i]))
            {
                // Short-circuits once an anchor is found, so traversed holds the whole connected
                // group only when the result is false, which is the only case in which it is used.
                found = found || neighbors[i].anchor || neighbors[i].IsAnchored(ref traversed);
            }
        }
        return found;
    }

    private void GetMatches(ref List<BubbleBubble> matches)
    {
        for (int i = 0; i < neighbors.Length; i++)
        {
            if (neighbors[i] != null)
            {

                // Recursive flood fill that compares suits with this bubble's suit; anchors and
                // dropped bubbles never match.
                if (!matches.Contains(neighbors[i]) && card.SuitId == neighbors[i].Card.SuitId && !neighbors[i].anchor && !neighbors[i].dropped)
                {
                    matches.Add(neighbors[i]);
                    neighbors[i].GetMatches(ref matches);

                }
            }
        }
    }

    public void Drop()
    {
        // Set first so that matching and anchor searches skip this bubble right away.
        dropped = true;
        gameObject.layer = LayerMask.NameToLayer("UI");
        StartCoroutine(DoDrop());
    }

    private System.Collections.IEnumerator DoDrop()
    {
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        // Switches physics on so the bubble falls, with a random push of magnitude up to 25.
        rb.isKinematic = false;
        rb.AddForce(Random.insideUnitCircle * 25);
        yield return new WaitForSeconds(2f);
        Destroy(gameObject);
    }
}
