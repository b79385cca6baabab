/*
 * Eases the z rotation toward upright at a rate proportional to the tilt, and leaves angles within
 * 10 degrees of zero alone.
 */
using UnityEngine;

public class MakeUpright : MonoBehaviour
{
    void Update()
    {
        if (10 < transform.rotation.eulerAngles.z && transform.rotation.eulerAngles.z < 180)
        {
            transform.Rotate(0, 0, Time.deltaTime * -transform.rotation.eulerAngles.z);
        }
        else if (180 < transform.rotation.eulerAngles.z && transform.rotation.eulerAngles.z < 350)
        {
            transform.Rotate(0, 0, Time.deltaTime * (360-transform.rotation.eulerAngles.z));
        }
    }
}
