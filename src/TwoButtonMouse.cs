using UnityEngine;

/// <summary>
/// A pointer that reports which object a left or right click landed on; MinesGame's mouse.
/// </summary>
public class TwoButtonMouse : MonoBehaviour
{
    bool locked = true;
    /// <summary>
    /// Setting the lock also swaps the cursor sprite, so the sprite always shows whether clicks are
    /// accepted.
    /// </summary>
    public bool Locked
    {
        get { return locked; }
        set
        {
            locked = value;
            spriteRenderer.sprite = locked ? Waiting : Pointer;
        }
    }

    [SerializeField] Sprite Waiting, Pointer;

    SpriteRenderer spriteRenderer;

    public delegate void ClickHandler(GameObject go);
    public event ClickHandler OnLeftClick, OnRightClick;

    float clickTime;

    void Awake()
    {
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        clickTime = Time.timeSinceLevelLoad;
    }

    /// <summary>
    /// Adds the hours since the last click to the Time stat, capped at 400 for one step.
    /// </summary>
    void timeUpdate()
    {
        float addTime = (Time.timeSinceLevelLoad - clickTime) / 3600;
        Settings.IncrementStat(Settings.Setting.Time, Mathf.Min(addTime, 400f));
        clickTime = Time.timeSinceLevelLoad;
    }

    void Update()
    {
        if (!locked)
        {
            bool left = Input.GetButtonUp("Fire1");
            bool right = Input.GetButtonUp("Fire2");
            if (left || right)
            {
                timeUpdate();
                RaycastHit hit;
                if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), out hit, Mathf.Infinity, -1, QueryTriggerInteraction.Collide))
                {
                    if (left && OnLeftClick != null) OnLeftClick(hit.collider.gameObject);
                    else if (right && OnRightClick != null) OnRightClick(hit.collider.gameObject);
                }
            }
        }
    }
}
