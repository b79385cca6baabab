using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Turns a card id into a value and a suit and draws the face using the Number and Suit text
/// fields.
/// </summary>
public class ClawGameCard : MonoBehaviour
{
    [SerializeField] private TMP_Text Number;
    [SerializeField] private TMP_Text Suit;

    // Id = value + (13 * suit), 
    // where ♠️ = 0, ♥️= 1, ♣️ = 2, ♦️ = 3
    // hard code to have no joker for now
    public int Id = -1;
    // Number = card value (0 is ace) 
    public int Value = -1;
    // Suit = (0 = spade, 1 = heart, 2 = clubs, 3 = diamond)
    public int SuitId = -1;

    public void Initialze(int id)
    {
        // Id is reduced mod 53, but Value and SuitId come from the raw id. For example, id 27
        // gives Value 1 and SuitId 2, which shows "2" in blue clubs; id 52 gives suit 4, which
        // falls to the diamond branch.
        Id = id % 53;
        Value = id % 13;
        SuitId = id / 13;

        if (Value == 0) { Number.text = "A"; }
        else if (Value == 10) { Number.text = "J"; }
        else if (Value == 11) { Number.text = "Q"; }
        else if (Value == 12) { Number.text = "K"; }
        else { Number.text = (Value + 1).ToString(); }

        // Values 5 and 8, shown as 6 and 9, get an underline; no line here clears it.
        if (Value == 5 || Value == 8) { Number.fontStyle = FontStyles.Underline;  }


        switch(SuitId)
        {
            case 0: 
                Suit.text = "♠";
                Suit.color = Color.black;
                Number.color = Color.white;
                break;
            case 1: 
                Suit.text = "♥";
                Suit.color = Color.red;
                Number.color = Color.white;
                break;
            case 2: 
                Suit.text = "♣";
                Suit.color = Color.blue;
                Number.color = Color.white;
                break;
            // Covers suit 3 and any other suit number.
            default: 
                Suit.text = "♦";
                Suit.color = Color.yellow;
                Number.color = Color.black;
                break;
        }
    }
}
