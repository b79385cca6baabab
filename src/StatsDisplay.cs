/*
 * Shows wins, losses and play time using the current language's stats format, refreshing when
 * enabled and whenever the language setting changes.
 */
using TMPro;
using UnityEngine;

public class StatsDisplay : MonoBehaviour
{
    private TMP_Text display;

    private void SetDisplay()
    {
        display = GetComponent<TMP_Text>();
        int wins = Mathf.RoundToInt(Settings.CheckSetting(Settings.Setting.Wins));
        int loss = Mathf.RoundToInt(Settings.CheckSetting(Settings.Setting.Games)) - wins;
        float time = Settings.CheckSetting(Settings.Setting.Time);
        // Losses are games minus wins and time shows two decimals. The last two arguments add "s"
        // unless the count is 1: 1 win gives "", 0 losses gives "s".
        display.text = string.Format(Settings.CurrentLanguage().LookUp(Language.Label.STATS_DISPLAY), wins.ToString(), loss.ToString(), time.ToString("0.00"),
            wins != 1 ? "s" : "",
            loss != 1 ? "s" : "");
    }

    private void OnEnable() 
    {
        SetDisplay();
        Settings.OnGameSettingChange += Settings_OnGameSettingChange;
    }

    private void Settings_OnGameSettingChange(Settings.Setting s)
    {
        if(s == Settings.Setting.LaunguageId)
        {
            SetDisplay();
        }
    }

    private void OnDisable() 
    {
        Settings.OnGameSettingChange -= Settings_OnGameSettingChange;
    }
}
