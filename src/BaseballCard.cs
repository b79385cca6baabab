using UnityEngine;

/// <summary>
/// This class is for individual cards that will bounce left and right
/// </summary>
public class BaseballCard : MonoBehaviour
{
    private Card card;
    [SerializeField]
    private float speed = 1f;
    [SerializeField]
    private float play = 2f;
    private Vector3 position;
    private Vector3 basePos;
    private float t;

    public Card Card
    {
        get
        {
            return card;
        }
    }

    /// <summary>
    /// Subscribe to this event, with an appropriate handler, to learn when a BaseballCard is hit
    /// </summary>
    public static event HitHandler onHit;
    public delegate void HitHandler(BaseballCard c);

    void Start()
    {
        card = GetComponent<Card>();
        // The swing is always measured from the position captured here, so moving the object later
        // is overwritten by Update.
        basePos = position = transform.position;
    }

    private void OnEnable()
    {
        onHit += BaseballCard_onHit;
    }

    private void OnDisable()
    {
        onHit -= BaseballCard_onHit;
    }

    /// <summary>
    /// Another card was hit, so this one turns face down
    /// </summary>
    /// <param name="c"></param>
    private void BaseballCard_onHit(BaseballCard c)
    {
        // Every enabled card receives every hit, including the card that was hit; only the others
        // turn face down.
        if (c != this)
            card.Reveal(false);
    }

    // Update is called once per frame
    void Update()
    {
        t += Time.deltaTime * speed;
        // x swings between basePos.x - play and basePos.x + play; with speed 1 a full swing takes
        // 2π, about 6.3 seconds.
        position.x = basePos.x + play * Mathf.Sin(t);
        transform.position = position;
    }

    /// <summary>
    /// When we are hit, send an event
    /// </summary>
    /// <param name="collision"></param>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (onHit != null)
            onHit.Invoke(this);
    }
}
