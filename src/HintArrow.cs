/*
 * Pulses the y scale between its start value and that value plus twice wiggle, following a sine of
 * four times the level time.
 */
using UnityEngine;

public class HintArrow : MonoBehaviour
{
    [SerializeField]
    float wiggle = 0.5f;
    Vector3 scale;
    float scaleY;

    void Start()
    {
        scale = transform.localScale;
        scaleY = scale.y;
    }

    void Update()
    {
        scale.y = scaleY + wiggle * (Mathf.Sin(Time.timeSinceLevelLoad * 4) + 1);
        transform.localScale = scale;
    }
}
