/*
 * Opens two doors once every watched spinner is off, then after a random six to eight seconds
 * closes them and restarts the spinners. The cr_cooldown guard keeps a single cooldown running, so
 * repeated all-off signals during it do not extend the wait.
 */
using System.Collections;
using UnityEngine;

public class PachinkoGate : MonoBehaviour
{
    [SerializeField] private Spin[] spinners;
    [SerializeField] private Transform[] doors;

    Coroutine cr_cooldown = null;

    private void OnEnable()
    {
        for (int i = 0; i < spinners.Length; i++)
        {
            spinners[i].OnChange += PachinkoGate_OnChange;
        }
    }

    private void PachinkoGate_OnChange(bool on)
    {
        bool anyOn = false;
        for (int i = 0; i < spinners.Length; i++) anyOn = anyOn || spinners[i].On;
        
        // Only the all-off state acts; a spinner turning on does nothing here.
        if (!anyOn) ToggleGate(false);
    }

    void ToggleGate(bool closed)
    {
        if (closed)
        {
            // Closed and open swap the two doors' angles between 45 and 135 degrees.
            doors[0].rotation = Quaternion.Euler(0, 0, 45);
            doors[1].rotation = Quaternion.Euler(0, 0, 135);
        }
        else
        {
            doors[0].rotation = Quaternion.Euler(0, 0, 135);
            doors[1].rotation = Quaternion.Euler(0, 0, 45);
            if (cr_cooldown == null) cr_cooldown = StartCoroutine(Cooldown());
        }
    }

    IEnumerator Cooldown()
    {
        yield return new WaitForSeconds(Random.Range(6f, 8f));
        ToggleGate(true);

        for (int i = 0; i < spinners.Length; i++)
        {
            spinners[i].Restart();
        }

        cr_cooldown = null;
    }

    private void OnDisable()
    {
        for (int i = 0; i < spinners.Length; i++)
        {
            spinners[i].OnChange -= PachinkoGate_OnChange;
        }

    }
}
