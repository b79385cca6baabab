/*
 * Labels one minigame's button with its localized name and its on or off state, and passes clicks
 * to KeyCommands.ToggleGame.
 */
using TMPro;
using UnityEngine;

public class GameToggleButton : MonoBehaviour
{
    [SerializeField]
    TMP_Text label;
    [SerializeField]
    KeyCommands commands;

    Language.Label GameName;
    bool initialized;
    int GameId;

    public void OnButtonClick()
    {
        commands.ToggleGame(GameId);
    }

    private void OnEnable()
    {
        KeyCommands.OnModeChange += KeyCommands_OnModeChange;
        // Without this guard, a button enabled before SetGameId would label itself from an unset
        // name.
        if (initialized)
        {
            KeyCommands_OnModeChange();
        }
    }
    private void OnDisable()
    {
        KeyCommands.OnModeChange -= KeyCommands_OnModeChange;
    }

    private void KeyCommands_OnModeChange()
    {
        // A game counts as active when its bit in MinigameMask is clear. With mask 5 (binary 101),
        // games 0 and 2 are disabled and game 1 is active.
        bool active = (Mathf.RoundToInt(Settings.CheckSetting(Settings.Setting.MinigameMask)) >> GameId & 1) == 0;
        label.text = Settings.CurrentLanguage().LookUp(GameName) + " "
            + (active ? Settings.CurrentLanguage().LookUp(Language.Label.IS_ACTIVE) : Settings.CurrentLanguage().LookUp(Language.Label.IS_DISABLED));
    }

    public void SetGameId(Language.Label v, int i)
    {
        initialized = true;
        GameId = i;
        GameName = v;
        KeyCommands_OnModeChange();
    }
}
