/*
 * Moves its object on the chosen local axes to follow the mouse, or the first touch when no mouse
 * is present, and reports press and release through OnDownStateChange. It also stores the
 * pointer's viewport position, which Pachinko reads to set launch force, and can tilt the object
 * around Z. Static OnEnabled and OnDisabled events announce each instance as it is enabled or
 * disabled.
 */
using UnityEngine;

public class PaddleControl : MonoBehaviour
{
    [SerializeField] bool trackX = false;
    [SerializeField] bool trackY = true;
    [SerializeField] bool trackZ = false;
    [SerializeField] float speedLimit = 0;
    [SerializeField] bool applyXYBounds = false;
    Vector2 xybounds;
    [SerializeField] Vector2 zBounds;
    float z = 0;

    public bool TrackX { get => trackX; set => trackX = value; }
    public bool TrackY { get => trackY; set => trackY = value; }

    Camera cam;

    Vector2 normalizedPosition = Vector2.one * 0.5f;
    public Vector2 NormalizedPosition { get => normalizedPosition; }

    public delegate void EnabledHandler(PaddleControl pc);

    public static event EnabledHandler OnEnabled;
    public static event EnabledHandler OnDisabled;

    public delegate void DownStateChangeHandler(bool down);
    public event DownStateChangeHandler OnDownStateChange;


    #region Init/Cleanup
    private void OnEnable()
    {
        OnEnabled?.Invoke(this);
    }

    private void OnDisable()
    {
        OnDisabled?.Invoke(this);
    }

    private void Start()
    {
        print("Paddle");
        cam = Camera.main;

        if (applyXYBounds)
        {
            // Bounds come from the starting local offset: starting at (3, -2) limits x to ±3 and y
            // to ±2, and without applyXYBounds the axes are unbounded.
            xybounds = new Vector2(Mathf.Abs(transform.localPosition.x), Mathf.Abs(transform.localPosition.y));
        }
        else
        {
            xybounds = new Vector2(float.MaxValue, float.MaxValue);
        }
    }
    #endregion

    void Update()
    {
        
        if (Input.mousePresent)
        {
            SetPosition(Input.mousePosition);
            if (Input.GetMouseButtonDown(0)) OnDownStateChange?.Invoke(true);
            if (Input.GetMouseButtonUp(0)) OnDownStateChange?.Invoke(false);
        }
        else if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved)
            {
                SetPosition(touch.position);
            }

            if (touch.phase == TouchPhase.Began) OnDownStateChange?.Invoke(true);
            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                OnDownStateChange?.Invoke(false);
            }

        }
        
    }

    private void SetPosition(Vector2 pos)
    {
        
        // Clamping to the screen keeps the viewport position within 0 to 1 and the world point on
        // screen.
        pos.x = Mathf.Clamp(pos.x, 0, Screen.width);
        pos.y = Mathf.Clamp(pos.y, 0, Screen.height);
        normalizedPosition = cam.ScreenToViewportPoint(pos);
        pos = cam.ScreenToWorldPoint(pos);

        Vector3 tempPos = transform.localPosition;
        if (trackX)
        {
            // A positive speedLimit moves at most speedLimit units per second toward the target,
            // and zero snaps straight to it.
            if (speedLimit > 0)
            {
                tempPos.x = Mathf.MoveTowards(tempPos.x, Mathf.Clamp(pos.x, -xybounds.x, xybounds.x), speedLimit * Time.deltaTime);
            }
            else
            {
                tempPos.x = Mathf.Clamp(pos.x, -xybounds.x, xybounds.x);
            }
        }
        if (trackY)
        {
            if (speedLimit > 0)
            {
                tempPos.y = Mathf.MoveTowards(tempPos.y, Mathf.Clamp(pos.y, -xybounds.y, xybounds.y), speedLimit * Time.deltaTime);
            }
            else
            {
                tempPos.y = Mathf.Clamp(pos.y, -xybounds.y, xybounds.y);
            }
        }

        transform.localPosition = tempPos;
        if (trackZ)
        {
            // Maps the pointer's viewport x onto zBounds: with zBounds (-30, 30) and x at 0.75, z
            // is 15 and the object rotates to -15 degrees.
            z = zBounds.x + cam.WorldToViewportPoint(pos).x * (zBounds.y - zBounds.x);
            transform.localRotation = Quaternion.Euler(0, 0, -z);
        }
        
    }
}
