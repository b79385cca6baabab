/*
 * Holds a public reference to a CardStack and has no behaviour of its own.
 */
using UnityEngine;

public class DropZone : MonoBehaviour
{
    public CardStack Stack;
}
