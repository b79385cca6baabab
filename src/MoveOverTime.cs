/*
 * Moves the object each frame by Translation times Speed per second, in local space.
 */
using UnityEngine;

public class MoveOverTime : MonoBehaviour
{
    public Vector2 Translation;
    public float Speed;

    private void Update()
    {
        transform.Translate(Translation * Speed * Time.deltaTime);
    }
}
