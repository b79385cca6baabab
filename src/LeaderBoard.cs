/*
 * Cycles a scoreboard through several Steam leaderboards, one table at a time. Start hides the
 * heading, waits one frame, asks SteamHandler for the first table, and subscribes to its retrieval
 * event only if the request was accepted. The handler converts the entries, unsubscribes and
 * starts doDisplay. doDisplay reveals rows a quarter second apart, holds them for five seconds,
 * then moves to the next table and subscribes again. tableId and tableName are parallel arrays
 * indexed by tableIndex.
 */
using TMPro;
using UnityEngine;
using System.Collections.Generic;

public class LeaderBoard : MonoBehaviour
{
    /// <summary>
    /// CompareTo puts higher scores first. It returns other.Score minus this.Score, so for scores
    /// 10 and 7 the unsigned 7 - 10 wraps and casts to -3, and the entry scoring 10 sorts ahead.
    /// </summary>
    public struct Entry : System.IComparable<Entry>
    {
        public string Name;
        public uint Score;
        public uint Rank;

        public Entry(string Name, uint Score, uint Rank = 0)
        {
            // Name must not be null, because Trim is called on it directly.
            this.Name = Name.Trim();
            this.Score = Score;
            this.Rank = Rank;
        }

        public int CompareTo(Entry other)
        {
            return (int)(other.Score - this.Score);
        }
    }
    [SerializeField] TMP_Text Heading;
    [SerializeField] TMP_Text[] ScoreDisplay;

    [SerializeField] string[] tableId;
    [SerializeField] string[] tableName;

    /// <summary>
    /// Selects the entry in both tableId and tableName, and also picks the row format in
    /// formatEntry.
    /// </summary>
    int tableIndex;

    System.Collections.IEnumerator Start()
    {
        Heading.gameObject.SetActive(false);
        yield return null;

        // Subscribes only after getHighScores reports that the request was started.
        if (SteamHandler.getHighScores(tableId[tableIndex], false))
        {
            SteamHandler.OnLeaderboardRetrieved += SteamHandler_OnLeaderboardRetrieved;
        }

    }

    private void OnDestroy()
    {
        // A request still pending must not answer to a destroyed board.
        SteamHandler.OnLeaderboardRetrieved -= SteamHandler_OnLeaderboardRetrieved;
    }

    private void SteamHandler_OnLeaderboardRetrieved(List<SteamHandler.LeaderboardEntry> entries)
    {
        List<Entry> convertedentries = new List<Entry>();
        for (int i = 0; i < entries.Count; i++)
        {
            convertedentries.Add(new Entry(entries[i].Name, entries[i].Score, entries[i].Rank));
        }

        // Unsubscribes before displaying, so each request is answered once. doDisplay subscribes
        // again for the next table.
        SteamHandler.OnLeaderboardRetrieved -= SteamHandler_OnLeaderboardRetrieved;

        StartCoroutine(doDisplay(convertedentries));
    }

    System.Collections.IEnumerator doDisplay(List<Entry> displayEntries)
    {
        for (int i = 0; i < ScoreDisplay.Length; i++)
        {
            ScoreDisplay[i].gameObject.SetActive(false);
        }
        Heading.gameObject.SetActive(true);
        Heading.SetText(tableName[tableIndex]);
        yield return new WaitForSeconds(0.25f);

        // Shows only as many rows as both the text labels and the entries allow. Any extra labels
        // stay hidden from the loop above.
        for (int i = 0; i < ScoreDisplay.Length && i < displayEntries.Count; i++)
        {
            ScoreDisplay[i].gameObject.SetActive(true);
            ScoreDisplay[i].text = formatEntry(i, displayEntries[i]);
            yield return new WaitForSeconds(0.25f);
        }
        yield return new WaitForSeconds(5);
        // Wraps back to 0 after the last table. With only one table the next request is skipped
        // and the board stays as it is.
        tableIndex = (tableIndex + 1) % tableId.Length;
        if (tableId.Length > 1 && tableIndex < tableId.Length && SteamHandler.getHighScores(tableId[tableIndex], false))
        {
            SteamHandler.OnLeaderboardRetrieved += SteamHandler_OnLeaderboardRetrieved;
        }
    }

    string formatEntry(int i, Entry entry)
    {
        // Table 0 is shown in hours: a score of 5400 gives 5400 / 3600 = 1.50 hours. Other tables
        // show a count, with the singular "game" for scores of 0 or 1.
        if (tableIndex == 0)
        {
            return entry.Name + " ~ " + ((float)entry.Score /3600).ToString("0.00") + " hours";
        }
        else
        {
            return  entry.Name + " ~ " + entry.Score.ToString() + (entry.Score > 1 ? " games" : " game");
        }
    }
}
