/*
 * Each time the text is enabled, fills a localized format with the stored play time to two
 * decimals and the games count with none.
 */
using TMPro;
using UnityEngine;

public class HoursGamesText : MonoBehaviour
{
    TMP_Text txt;
    [SerializeField]
    Language.Label format;

    private void Awake()
    {
        txt = GetComponent<TMP_Text>();
    }

    private void OnEnable()
    {
        txt.text = string.Format(
            Settings.CurrentLanguage().LookUp(format),
            Settings.CheckSetting(Settings.Setting.Time).ToString("0.00"),
            Settings.CheckSetting(Settings.Setting.Games).ToString("0")
            );
    }
}
