/*
 * Multiplies the line's start width by the object's world y scale once and applies it to both
 * ends.
 */
using UnityEngine;

public class LineWidthScaler : MonoBehaviour
{
    void Start()
    {
        var l = GetComponent<LineRenderer>();
        l.endWidth = l.startWidth = l.startWidth * transform.lossyScale.y;
    }
}
