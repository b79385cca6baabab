/*
 * Drives a menu for the PongArena game and keeps the score texts in step with the SK_Score and
 * SK_MaxScore settings. StartGame zeroes the score, then replays the arena if it is active or
 * activates it if not. Each Brick.OnScore adds points and raises the best score when it is passed.
 * Navigator.OnGameEnd saves the settings and shows the UI.
 */
using UnityEngine;
using TMPro;

public class SA_Shkapang : MonoBehaviour
{
    
    [SerializeField] private GameObject UI;
    [SerializeField] private PongArena PongArena;
    [SerializeField] private TMP_Text Score;
    [SerializeField] private TMP_Text Best;
    [SerializeField] private GameObject paddle;

    public void Start()
	{
        // Both counters print as seven digits with leading zeros, so 42 shows as 0000042.
        Score.text = "Score\n"+Settings.CheckSetting( Settings.Setting.SK_Score).ToString("0000000");
        Best.text = "Best\n" + Settings.CheckSetting(Settings.Setting.SK_MaxScore).ToString("0000000");
    }
    public void StartGame()
    {
        Settings.SetSetting(Settings.Setting.SK_Score,0);
        Score.text = "Score\n" + Settings.CheckSetting(Settings.Setting.SK_Score).ToString("0000000");
        // An inactive arena is only activated; the paddle and Replay are used only when it is
        // already active.
        if (PongArena.gameObject.activeInHierarchy)
        {
            paddle.SetActive(true);
            PongArena.Replay();
        }
        else
        {
            PongArena.gameObject.SetActive(true);
        }
    }
    public void Quit()
    {
        Application.Quit();
    }
    private void OnEnable()
    {
        Navigator.OnGameEnd += Navigator_OnGameEnd;
        Brick.OnScore+= Brick_OnScore;
    }
    private void Brick_OnScore(int points)
    {
        Settings.IncrementStat(Settings.Setting.SK_Score, points);
        Score.text = "Score\n" + Settings.CheckSetting(Settings.Setting.SK_Score).ToString("0000000");
        // The best score changes only when it is strictly exceeded.
        if (Settings.CheckSetting(Settings.Setting.SK_Score) > Settings.CheckSetting(Settings.Setting.SK_MaxScore))
        {
            Settings.SetSetting(Settings.Setting.SK_MaxScore, Settings.CheckSetting(Settings.Setting.SK_Score));    
            Best.text = "Best\n" + Settings.CheckSetting(Settings.Setting.SK_Score).ToString("0000000");
        }
    }
    private void OnDisable()
    {
        Navigator.OnGameEnd -= Navigator_OnGameEnd;
        Brick.OnScore -= Brick_OnScore;
    }
    private void Navigator_OnGameEnd()
    {
        Settings.SaveOptions();
        UI.SetActive(true);
    }
}
