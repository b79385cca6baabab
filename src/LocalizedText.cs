/*
 * Shows the localized string for one label, set on enable and again whenever the language id
 * setting changes.
 */
using TMPro;
using UnityEngine;

public class LocalizedText : MonoBehaviour
{
    [SerializeField]
    Language.Label label;
    TMP_Text tt;

    void Awake()
    {
        tt = GetComponent<TMP_Text>();
    }

    private void OnEnable()
    {
        // Setting the text on enable covers language changes made while disabled, when no event
        // was received.
        tt.text = Settings.CurrentLanguage().LookUp(label);
        Settings.OnGameSettingChange += Settings_OnGameSettingChange;
    }

    private void Settings_OnGameSettingChange(Settings.Setting s)
    {
        if (s == Settings.Setting.LaunguageId)
        {
            tt.text = Settings.CurrentLanguage().LookUp(label);
        }
    }

    private void OnDisable()
    {
        Settings.OnGameSettingChange -= Settings_OnGameSettingChange;
    }
}
