/*
 * Setting Value stores it and initializes the attached claw-game card with it.
 */
using UnityEngine;

public class WormFood : MonoBehaviour
{
    private int value;
    [SerializeField] private ClawGameCard cc;
    public int Value
    {
        get => value; set
        {
            this.value = value;
            cc.Initialze(value);
        }
    }

}
