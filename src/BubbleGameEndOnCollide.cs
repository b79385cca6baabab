using UnityEngine;

/// <summary>
/// Raises the static OnEnd each time anything enters its 2D trigger, whatever that is.
/// </summary>
public class BubbleGameEndOnCollide : MonoBehaviour
{
    public delegate void EndHandler();
    public static event EndHandler OnEnd;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (OnEnd != null) { OnEnd(); }
    }
}
