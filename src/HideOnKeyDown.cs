/*
 * Hides the listed objects when the key goes down and shows them again when it is released.
 */
using UnityEngine;

public class HideOnKeyDown : MonoBehaviour
{
    [SerializeField]
    private KeyCode key;
    [SerializeField]
    private GameObject[] objects;

    void Update()
    {
        if (Input.GetKeyDown(key))
        {
            for(int i = 0; i < objects.Length; i++)
            {
                objects[i].SetActive(false);
            }
        }

        // Releasing the key while either Shift is held leaves the objects hidden.
        if (Input.GetKeyUp(key) && !(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)))
        {
            for (int i = 0; i < objects.Length; i++)
            {
                objects[i].SetActive(true);
            }
        }
    }
}
