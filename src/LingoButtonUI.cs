/*
 * One button in the language list. Its label shows the language name with a localized yes or no
 * for whether that language is current. A click stores the button's index as the language, marks a
 * language as chosen and saves. The label refreshes whenever the language id setting changes.
 */
using TMPro;
using UnityEngine;

public class LingoButtonUI : MonoBehaviour
{
    [SerializeField]
    TMP_Text label;

    string lingoName;
    int lingoId;

    public void OnButtonClick()
    {
        Settings.SetSetting(Settings.Setting.LaunguageId, lingoId);
        Settings.SetSetting(Settings.Setting.LaunguageSelected, 1);
        Settings.SaveOptions();
    }

    private void OnEnable()
    {
        Settings.OnGameSettingChange += Settings_OnGameSettingChange;
    }

    private void Settings_OnGameSettingChange(Settings.Setting s)
    {
        if (s == Settings.Setting.LaunguageId)
        {
            setUpLabel();
        }
    }

    private void OnDisable()
    {
        Settings.OnGameSettingChange -= Settings_OnGameSettingChange;
    }

    private void setUpLabel()
    {
        // The current language is matched by name, not by index.
        bool current = lingoName == Settings.CurrentLanguage().name;
        label.text = lingoName +" "
            + (current ? Settings.CurrentLanguage().LookUp(Language.Label.YES) : Settings.CurrentLanguage().LookUp(Language.Label.NO));
    }

    public void SetId(string v, int i)
    {
        lingoId = i;
        lingoName = v;
        setUpLabel();
    }
}
