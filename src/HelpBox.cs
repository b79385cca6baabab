/*
 * Replaces the text field's contents with the given options, each on its own line.
 */
using UnityEngine;
using TMPro;

public class HelpBox : MonoBehaviour
{
    [SerializeField]
    private TMP_Text textField;

    public void SetOptions(string[] options)
    {
        textField.text = "";
        for (int i = 0; i < options.Length; i++)
        {
            textField.text += options[i] + "\n";
        }
    }
}
