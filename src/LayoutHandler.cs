/*
 * Shows one of four object groups according to the Lefty and LowDeck settings: left for lefty
 * alone, right for neither, leftLow for both, and rightLow for LowDeck alone. The layout is
 * applied on enable and again whenever either setting changes.
 */
using UnityEngine;

public class LayoutHandler : MonoBehaviour
{
    [SerializeField]
    GameObject[] left, right, leftLow, rightLow;

    private void OnEnable()
    {
        Settings.OnGameSettingChange += Settings_OnGameSettingChange;
        handleLayout();
    }

    private void Settings_OnGameSettingChange(Settings.Setting s)
    {
        if (s == Settings.Setting.Lefty || s==Settings.Setting.LowDeck)
        {
            handleLayout();
        }
    }

    private void handleLayout()
    {
        // All four groups are hidden first, so an object listed in several groups ends up shown
        // only if the chosen group holds it.
        for (int i = 0; i < left.Length; i++)
        {
            left[i].SetActive(false);
        }
        for (int i = 0; i < right.Length; i++)
        {
            right[i].SetActive(false);
        }
        for (int i = 0; i < leftLow.Length; i++)
        {
            leftLow[i].SetActive(false);
        }
        for (int i = 0; i < rightLow.Length; i++)
        {
            rightLow[i].SetActive(false);
        }

        // The four branches cover every combination of the two flags, so exactly one group is
        // shown on each call.
        if (Settings.CheckSettingBool(Settings.Setting.Lefty) && !Settings.CheckSettingBool(Settings.Setting.LowDeck))
        {
            for (int i = 0; i < left.Length; i++)
            {
                left[i].SetActive(true);
            }
        }
        else if (!Settings.CheckSettingBool(Settings.Setting.Lefty) && !Settings.CheckSettingBool(Settings.Setting.LowDeck))
        {
            for (int i = 0; i < right.Length; i++)
            {
                right[i].SetActive(true);
            }
        }
        else if (Settings.CheckSettingBool(Settings.Setting.Lefty) && Settings.CheckSettingBool(Settings.Setting.LowDeck))
        {
            for (int i = 0; i < leftLow.Length; i++)
            {
                leftLow[i].SetActive(true);
            }
        }
        else if (!Settings.CheckSettingBool(Settings.Setting.Lefty) && Settings.CheckSettingBool(Settings.Setting.LowDeck))
        {
            for (int i = 0; i < rightLow.Length; i++)
            {
                rightLow[i].SetActive(true);
            }
        }
    }

    private void OnDisable()
    {
        Settings.OnGameSettingChange -= Settings_OnGameSettingChange;
    }
}
