/*
 * Redraws a two-point LineRenderer between t1 and t2 every frame, so the line follows both
 * transforms.
 */
using UnityEngine;

public class Connection : MonoBehaviour
{
    private LineRenderer lr;
    [SerializeField] private Transform t1;
    [SerializeField] private Transform t2;

    private void Awake()
    {
        lr = GetComponent<LineRenderer>();
    }

    private void Update()
    {
        lr.SetPosition(0, t1.position);
        lr.SetPosition(1, t2.position);
    }
}
