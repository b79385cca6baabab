/*
 * Shows speech captions from RobotTTS's global events. A start replaces the text only when its
 * priority number is equal to or lower than the current one, so a lower number wins. Any end
 * clears the text and resets the priority to int.MaxValue, so the next start is always shown.
 */
using UnityEngine;
using TMPro;

public class CaptionText : MonoBehaviour
{
    private TMP_Text t;
    private int priority;
    private void Awake()
    {
        t = GetComponent<TMP_Text>();
        priority = int.MaxValue;
        t.text = "";
    }

    private void OnEnable()
    {
        RobotTTS.onGlobalSpeakStart += RobotTTS_onGlobalSpeakStart;
        RobotTTS.onGlobalSpeakEnd += RobotTTS_onGlobalSpeakEnd;

    }

    private void OnDisable()
    {
        RobotTTS.onGlobalSpeakStart -= RobotTTS_onGlobalSpeakStart;
        RobotTTS.onGlobalSpeakEnd -= RobotTTS_onGlobalSpeakEnd;
    }

    private void RobotTTS_onGlobalSpeakStart(int p, string text)
    {
        if(priority >= p)
        {
            priority = p;
            t.text = text;
        }

    }

    private void RobotTTS_onGlobalSpeakEnd()
    {
        priority = int.MaxValue;
        t.text = "";
    }
}
