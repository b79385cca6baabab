/*
 * One cell of the minesweeper grid, holding its number or mine value in Score and its shown label
 * in Text. A marked tile jitters around its starting position every frame. Reveal removes the
 * cover, clears any mark, and hides the tile when its score is 0.
 */
using UnityEngine;
using TMPro;

public class MineTile : MonoBehaviour
{
    [SerializeField] TMP_Text text;
    [SerializeField] GameObject top;

    public string Text { get { return text.text; } set { text.text = value; } }

    int score;
    public int Score { get { return score; } set { score = value; } }

    bool marked;
    public bool Marked { get { return marked; } }

    Vector2 location;

    private void Start()
    {
        // The rest position, taken at Start. It is the centre of the jitter and is restored by
        // Mark.
        location = transform.position;    
    }

    private void Update()
    {
        if (marked)
        {
            transform.position = location + Random.insideUnitCircle * 0.1f;
        }
    }

    bool revealed;
    public bool Revealed { get { return revealed; } }


    internal void Reveal()
    {
        top.SetActive(false);
        revealed = true;
        if (marked)
            Mark();
        gameObject.SetActive(score > 0);
    }

    internal void Mark()
    {
        marked = !marked;
        transform.position = location;
    }
}
