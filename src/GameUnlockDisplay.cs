/*
 * Announces newly unlocked minigames. It stores the available count, then runs Check on every
 * Table.OnWin and every 30 seconds until all games are unlocked. When the count has grown, Check
 * formats the newest game's localized name into the authored text and shows it for five seconds
 * with a TTS request. It then hides the text and raises an unlock flash.
 */
using static Audio;
using System.Collections;
using TMPro;
using UnityEngine;

public class GameUnlockDisplay : MonoBehaviour
{
    [SerializeField]
    MiniGames games;

    [SerializeField]
    TMP_Text text;
    int maxGames;
    /// <summary>
    /// Stops the timer and win events from running overlapping checks; a call made while one is
    /// running does nothing.
    /// </summary>
    bool runningCheck = false;

    string baseText;

    System.Collections.IEnumerator Start()
    {
        // The text as authored is kept as the format string that each announcement fills in.
        baseText = text.text;
        maxGames = games.GetMaxGamesAvailable();
        while (maxGames < games.games.Length)
        {
            yield return new WaitForSeconds(30);
            yield return Check();
        }
    }

    private void OnEnable()
    {
        Table.OnWin += Table_OnWin;
    }

    private void OnDisable()
    {
        Table.OnWin -= Table_OnWin;
        // A check that the disable stopped must not block the next one, nor leave its text up.
        runningCheck = false;
        text.gameObject.SetActive(false);
    }

    private void Table_OnWin()
    {
        StartCoroutine(Check());
    }

    private IEnumerator Check()
    {
        if (!runningCheck)
        {
            runningCheck = true;
            int available = games.GetMaxGamesAvailable();
            if (available > maxGames)
            {
                maxGames = available;
                yield return new WaitForSeconds(1);

                // Only the game at the new count minus one is named, so when two games unlock at
                // once only the later one is announced.
                text.text = string.Format(baseText, Settings.CurrentLanguage().LookUp(games.games[maxGames - 1].gameName));
                text.gameObject.SetActive(true);
                if(OnUnlockAudio!=null)
                {
                    OnUnlockAudio(text.text);
                }
                yield return new WaitForSeconds(5);
                text.gameObject.SetActive(false);
                if(OnUnlockFX!=null)
                {
                    OnUnlockFX();
                }
            }
            runningCheck = false;
        }
    }

    public static event ArenaEffects.FlashRequestHandler OnUnlockFX;
    public static event TTSRequestHandler OnUnlockAudio;
}
