/*
 * An asset listing the minigames, each pairing a name label with a scene name, and computing how
 * many of them are unlocked.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New MiniGame List", menuName = "MiniGame List")]
public class MiniGames : ScriptableObject
{
    [System.Serializable]
    public struct MiniGame
    {
        public Language.Label gameName;
        public string gameScene;
    }
    public MiniGame[] games;

    public int GetMaxGamesAvailable()
    {
        if (Application.isEditor || Settings.CheckSettingBool(Settings.Setting.UnlockedCode))
        {
            return games.Length;
        }

        // Outside the editor and without the unlock code, the count is 3 plus the larger of
        // ceil(wins × 0.45) and floor(hours × 2), capped at the list length. For example, 5 wins
        // and 1.2 hours give max(3, 2) = 3, so 6 games.
        int wins = Mathf.CeilToInt(Settings.CheckSetting(Settings.Setting.Wins) * 0.45f);
        int timePlayed = Mathf.FloorToInt(Settings.CheckSetting(Settings.Setting.Time) * 2);

        return Mathf.Min(games.Length, 3 + Mathf.Max(wins, timePlayed));
    }
}
