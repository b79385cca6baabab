/*
 * Deactivates its own GameObject as soon as Start runs; no platform is checked.
 */
using UnityEngine;

public class AndoidOnly : MonoBehaviour
{
    private void Start()
    {
        gameObject.SetActive(false);

    }
}
