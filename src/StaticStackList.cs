/*
 * Asset that holds an array of CardStack values, created from the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Static Stack List", menuName = "Stack List")]
public class StaticStackList : ScriptableObject
{
    public CardStack[] Stacks;
}
