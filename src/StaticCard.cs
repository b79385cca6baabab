/*
 * Asset that holds one Card value, created from the asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Static Card", menuName = "Static Card")]
public class StaticCard : ScriptableObject
{
    public Card card;
}
