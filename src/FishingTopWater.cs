/*
 * Makes the water line wave by moving its third and fourth points up and down on opposite-signed
 * sine waves of real time.
 */
using UnityEngine;

public class FishingTopWater : MonoBehaviour
{
    private LineRenderer line;

    private void Awake()
    {
        line = GetComponent<LineRenderer>();
    }

    private void Update()
    {
        line.SetPosition(2, new Vector2(-2, 0.13f * Mathf.Sin(Time.realtimeSinceStartup)));
        line.SetPosition(3, new Vector2(2, -0.17f * Mathf.Sin(Time.realtimeSinceStartup)));
    }
}
