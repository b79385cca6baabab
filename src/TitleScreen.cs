/*
 * Waits in Start for a play, exit or credits choice, then hides the pong ball, stops the effect
 * coroutine and navigates accordingly. Each ball bounce is forwarded as a flash request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TitleScreen : MonoBehaviour
{
    [SerializeField] private bool credits;
    [SerializeField] private int PostCreditsScene;
    [SerializeField] private PongBall ball;
    private List<Resolution> rez;
    private int rezIdx;
    public delegate void TestAudioHandler();
    public static event TestAudioHandler onTestAudio;
    private Coroutine crEffect;
    public static event ArenaEffects.FlashRequestHandler OnRequsetFlash;
    private Coroutine crFadeUp;
    private Navigator navigator;
    private void Awake()
    {
        navigator = GetComponent<Navigator>();
    }
    private IEnumerator Start()
    {
        bool play = false;
        bool exit = false;
        bool viewCredits = false;
        while (!play && !exit && !viewCredits)
            yield return null;
        if (ball)
            ball.gameObject.SetActive(false);
        if(crEffect != null)
            StopCoroutine(crEffect);
        // A credits instance returns to Title whatever the choice; otherwise play wins over
        // credits, and credits over exit.
        if (credits)
            navigator.Navigate("Title");
        else if (play)
            navigator.Navigate("GamePlay");
        else if (viewCredits)
            navigator.Navigate(SteamManager.Initialized ? "LeaderBoard" : "Credits");
        else if (exit)
            Application.Quit();
    }
    private void OnEnable()
    {
        PongBall.OnBallBounce += PongBall_OnBallBounce;
    }
    private void OnDisable()
    {
        PongBall.OnBallBounce -= PongBall_OnBallBounce;
    }

    private void PongBall_OnBallBounce()
    {
        if (OnRequsetFlash != null)
            OnRequsetFlash();
    }
}
