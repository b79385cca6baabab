/*
 * Keeps listed components in step with boolean settings: each entry's component and its GameObject
 * are switched on or off together to match its setting, once for every entry at Start and again
 * whenever Settings reports a change to that setting.
 */
using UnityEngine;

public class GameSettingsSentinal : MonoBehaviour
{
    [System.Serializable]
    public struct Sentinal
    {
        public MonoBehaviour component;
        public Settings.Setting setting;
    }
    [SerializeField]
    private Sentinal[] sentinalSettings;

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < sentinalSettings.Length; i++)
        {
            GameSettings_onChanged(sentinalSettings[i].setting);
        }
    }

    void OnEnable()
    {
        Settings.OnGameSettingChange += GameSettings_onChanged;
    }

    private void OnDisable()
    {
        Settings.OnGameSettingChange -= GameSettings_onChanged;
    }

    void GameSettings_onChanged(Settings.Setting s)
    {
        bool setting = false;

        for (int i = 0; i < sentinalSettings.Length; i++)
        {
            // Every entry with the changed setting is updated, so one setting can drive several
            // components.
            if (s == sentinalSettings[i].setting)
            {
                setting = Settings.CheckSettingBool(sentinalSettings[i].setting);
                sentinalSettings[i].component.enabled = setting;
                sentinalSettings[i].component.gameObject.SetActive(setting);
            }
        }
    }
}
