/*
 * A cursor for the card minigames that turns a click into a flip or a hide of the card under it.
 * While unlocked, releasing Fire1 raycasts forward from the cursor's transform. An unrevealed Card
 * is flipped and OnFlip is raised; with HideEnabled set, a revealed Card is hidden and OnHide is
 * raised instead. Each click also adds the time since the previous click to the Time stat.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MatchGameMouse : MonoBehaviour {
    bool locked = true;
    /// <summary>
    /// The setter also swaps the sprite: Waiting when locked, Pointer when free. The field starts
    /// locked, so no click counts until a game unlocks it.
    /// </summary>
    public bool Locked
    {
        get { return locked; }
        set
        {
            locked = value;
            if (locked)
            {
                spriteRenderer.sprite = Waiting;
            }
            else 
            {
                spriteRenderer.sprite = Pointer;
            }
        }
    }

    bool hideEnabled;
    public bool HideEnabled { get { return hideEnabled; } set { hideEnabled = value; } } 

    [SerializeField] Sprite Waiting, Pointer;

    SpriteRenderer spriteRenderer;

    public delegate void FlipHandler(Card c);
    public event FlipHandler OnFlip, OnHide;

    float clickTime;

    // Use this for initialization
    void Awake () {
        spriteRenderer= GetComponentInChildren<SpriteRenderer>();
        // Starts the click timer at load, so the first click counts time from then.
        clickTime = Time.timeSinceLevelLoad;
    }

    void timeUpdate()
    {
        // Converts seconds to hours and caps each addition at 400. For example, 90 seconds between
        // clicks adds 0.025.
        float addTime = (Time.timeSinceLevelLoad - clickTime) / 3600;
        Settings.IncrementStat(Settings.Setting.Time, Mathf.Min(addTime, 400f));
        clickTime = Time.timeSinceLevelLoad;
    }
	
	// Update is called once per frame
	void Update () {
        if (!locked)
        {
            if (Input.GetButtonUp("Fire1"))
            {
                timeUpdate();
                RaycastHit hit;
                // The -1 mask tests every layer, and QueryTriggerInteraction.Collide lets trigger
                // colliders count as hits.
                if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), out hit, Mathf.Infinity, -1, QueryTriggerInteraction.Collide))
                {
                    Card c = hit.collider.GetComponent<Card>();
                    if (c)
                    {
                        if (!c.Revealed)
                        {
                            c.Flip(true);
                            if (OnFlip != null) OnFlip(c);
                        }
                        else if (hideEnabled)
                        {
                            c.Hide();
                            if (OnHide != null) OnHide(c);
                        }
                    }
                }
            }

        }
    }
}
