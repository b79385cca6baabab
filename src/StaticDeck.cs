/*
 * Asset that holds a list of Card values as a deck.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Static Deck", menuName = "Static Deck")]
public class StaticDeck : ScriptableObject
{
    public List<Card> Deck;
}
