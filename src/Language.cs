/*
 * A ScriptableObject asset that maps each Label to a display string, stored as a serialized array
 * of label and text pairs. AddText appends a pair by copying the array into a list and back.
 * LookUp builds a dictionary from the array on its first call and answers every later call from
 * that dictionary. A label with no entry comes back as its name in square brackets, so a missing
 * text shows on screen as, for example, "[HELLO]".
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Language", menuName = "Language")]
public class Language : ScriptableObject
{
    public enum Label
    {
        START,
        OPTIONS,
        ABOUT,
        EXIT,
        BACK,
        AUTOMATE,
        GIVE_UP,
        COLOR_SELECT,
        GAME_SELECT,
        THREE_CARD_ON,
        THREE_CARD_OFF,
        HINTS_ON,
        HINTS_OFF,
        PEEKS_ON,
        PEEKS_OFF,
        FLASH_ON,
        FLASH_OFF,
        VOX_ON,
        VOX_OFF,
        BACK_BUTTON_ON,
        BACK_BUTTON_OFF,
        AUDIO_ON_ON,
        AUDIO_ON_OFF,
        AUDIO_OFF_ON,
        AUDIO_OFF_OFF,
        TABLE_LAYOUT_RIGHT,
        TABLE_LAYOUT_RIGHT_LOW,
        TABLE_LAYOUT_LEFT,
        TABLE_LAYOUT_LEFT_LOW,
        PLAYER_NAME_PROMPT,
        HELLO,
        GREETING,
        GIVE_UP_CHECK,
        YES,
        NO,
        PESTER_TIME_WASTED,
        PESTER_BUY,
        PESTER_WATCH,
        PESTER_QUIT_HEADER,
        PESTER_QUIT,
        UPDATE_CONFIRM,
        SUPPORT,
        SUPPORT_MESSAGE,
        PESTER_WATCH_LOADING,
        PESTER_WATCH_FAILED,
        PESTER_WATCH_LOADING_AD,
        GAME_MEMORY,
        GAME_MINES,
        GAME_CLAW,
        GAME_BASEBALL,
        GAME_KEEP_ALIVE,
        GAME_FLAPPY,
        GAME_FISH,
        GAME_PACHINKO,
        GAME_SNAKE,
        GAME_PONG,
        GAME_MIXUP,
        IS_ACTIVE,
        IS_DISABLED,
        LETS_PLAY,
        GAME_MEMORY_TIP,
        GAME_MINES_TIP,
        GAME_CLAW_TIP,
        GAME_BASEBALL_TIP,
        GAME_KEEP_ALIVE_TIP,
        GAME_FLAPPY_TIP,
        GAME_FISH_TIP,
        GAME_PACHINKO_TIP,
        GAME_SNAKE_TIP,
        GAME_PONG_TIP,
        GAME_MIXUP_TIP,
        STATS_DISPLAY,
        CHANGE_LANGUAGE,
        CYCLE_COLORS_OFF,
        CYCLE_COLORS_ON
    }

    [System.Serializable]
    public struct LabeledText
    {
        public Label Label;
        [Multiline]
        public string Text;
    }

    /// <summary>
    /// This array is the data the asset edits. Changes made after the first LookUp are not seen,
    /// because the cached dictionary is filled only once.
    /// </summary>
    public LabeledText[] labeledTexts;

    /// <summary>
    /// Built lazily by LookUp and never rebuilt, so pairs appended by AddText after the first
    /// lookup never reach it.
    /// </summary>
    private Dictionary<Label, string> _lookup;

    /// <summary>
    /// Grows the array by one through a temporary list, treating a null array as empty. Repeated
    /// labels are not checked here.
    /// </summary>
    public void AddText(Label l, string s) {
        if (labeledTexts == null)
        {
            labeledTexts = new LabeledText[0];
        }

        List<LabeledText> texts = new List<LabeledText>(labeledTexts);
        texts.Add(new LabeledText()
        {
            Label = l,
            Text = s
        });

        labeledTexts = texts.ToArray();
    }

    public string LookUp(Label l)
    {
        // Runs only on the first call. Each label must appear once in the array, because
        // Dictionary.Add throws on a repeated key.
        if (_lookup == null)
        {
            _lookup = new Dictionary<Label, string>();

            for (int i = 0; i < labeledTexts.Length; i++)
            {
                _lookup.Add(labeledTexts[i].Label, labeledTexts[i].Text);
            }
        }

        // Misses are not cached, so each lookup of a missing label builds a new bracketed string.
        if (_lookup.ContainsKey(l))
        {
            return _lookup[l];
        }
        else return "[" + l.ToString() + "]";
    }
}
