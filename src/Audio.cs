/*
 * Plays sound effects, background music and robot speech in answer to static events from gameplay,
 * card and navigation components. Child AudioSources are gathered in Awake. Channel 0 is kept for
 * music, and the others take one-shot clips in turn, so a new clip cuts off the oldest one.
 * Handlers subscribe in OnEnable and unsubscribe in OnDisable, and events that should sound alike
 * share one handler. Speech goes through the RobotTTS reference, as plain text through Speak or as
 * joined strings for cards through SpeakPh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Audio : MonoBehaviour
{
    public delegate void AudioRequestHandler();
    public delegate void AudioRequestTimedHandler(float f);
    public delegate void SpeakCardHandler(Card c);
    public delegate void TTSRequestHandler(string t);

    [SerializeField] private AudioClip brickBreak;
    [SerializeField] private AudioClip multiball;
    [SerializeField] private AudioClip ballBounce;
    [SerializeField] private AudioClip paddleBounce;
    [SerializeField] private AudioClip[] cardPickUp;

    [SerializeField] private AudioClip cardPlace;
    [SerializeField] private AudioClip cardPlaceFail;
    [SerializeField] private AudioClip[] cardFlip;
    [SerializeField] private AudioClip[] cardReturn;
    [SerializeField] private AudioClip getRad;
    [SerializeField] private AudioClip getUnrad;
    [SerializeField] private AudioClip mechWhirr;
    [SerializeField] private AudioClip woosh;

    [SerializeField] private RobotTTS tts;

    /// <summary>
    /// Index 0 is music and playClip cycles 1 to Length-1, so at least two child AudioSources are
    /// needed.
    /// </summary>
    private AudioSource[] ch;
    private void Awake()
    {
        ch = GetComponentsInChildren<AudioSource>();
    }

    private void OnEnable()
    {
        Brick.OnBreak += Brick_OnBreak;
        Brick.OnMultiBalll += Brick_OnMultiBalll;
        PongBall.OnBallBounce += PongBall_OnBallBounce;
        PongBall.OnPaddle += PongBall_OnPaddle;
        PongBall.OnBreak += Brick_OnBreak;
        CardMouse.OnPickUp += CardMouse_OnPickUp;
        CardMouse.OnPlace += CardMouse_OnPlace;
        CardMouse.OnPlaceFail += CardMouse_OnPlaceFail;
        Table.OnWin += Table_OnWin;
        Navigator.OnNavigate += Navigator_OnNavigate;
        TitleScreen.onTestAudio += PongBall_OnBallBounce;
        CardStack.OnAddStatic += CardStack_OnAdd;
        Card.OnFlip+= Card_OnFlip;
        Card.OnPeek += Card_OnPeek;
        Navigator.OnGame += Navigator_OnGame;
        Navigator.OnGameEnd += Navigator_OnGameEnd;
        Bouncer.OnHit += PongBall_OnBallBounce;
        Spin.OnHit += Spin_OnHit;
        PachinkoBall.OnHit += PongBall_OnBallBounce;
        MinesGame.OnBlowUp+= Brick_OnBreak;
        BaseballBat.OnBreak+=Brick_OnBreak;
        BaseballStrike.onHit += PongBall_OnPaddle;
        MatchGame.OnRequsetFlash+=PongBall_OnPaddle;
        Navigation.OnQuoteGo+=Navigation_OnQuoteGo;
        ClawMech.OnMove += ClawMech_OnMove;
        ClawMech.OnMotor += PongBall_OnPaddle;
        ClawGameWin.OnWin += SayCard;
        SetUp.OnTTS += OnTTS;
        Navigation.OnTTS += OnTTS;
        Flapper.OnCollide += Flapper_OnCollide;
        Flapper.OnFlap+=Flapper_OnFlap;
        BubbleBubble.OnBounce += BubbleBubble_OnBounce;
        BubbleBubble.OnPop += BubbleBubble_OnPop;
        BubbleBubble.OnStop += BubbleBubble_OnStop;
        GameUnlockDisplay.OnUnlockAudio += SayIt;
        FishingRod.OnBobAudio += BubbleBubble_OnBounce;
        FishingRod.OnPullAudio += PongBall_OnPaddle;
        FishingRod.OnUpAudio += Splash;
        Worm.OnFoodSpawn += BubbleBubble_OnBounce;
        MixUp.OnSwap += MixUp_OnSwap;
        NameSetButton.OnSetName += SayIt;
    }

    private void MixUp_OnSwap(float t)
    {
        // Fits the woosh to the swap time by setting the pitch to the clip length divided by t.
        // For example, a 0.5 s clip for a 0.25 s swap plays at pitch 2. Equal low and high values
        // fix the pitch instead of drawing it at random.
        t = woosh.length/t;
        playClip(woosh,t,t);
    }

    private void SayIt(string t)
    {
        // The second argument is drawn from 0.8 to 1.2 on every call, so repeated names vary.
        tts.Speak(t, Random.Range(.8f, 1.2f), 0.0f, true, 0);
    }

    private void BubbleBubble_OnStop(BubbleBubble bb)
    {
        playClip(paddleBounce,true);
    }

    private void Splash()
    {
        playClip(brickBreak,true);
    }

    private void BubbleBubble_OnPop(BubbleBubble bb)
    {
        playClip(brickBreak,true);
    }

    private void BubbleBubble_OnBounce()
    {
        playClip(ballBounce,true);
    }

    private void Flapper_OnFlap()
    {
        playClip(cardFlip[0],true);
    }

    private void Flapper_OnCollide(bool pass)
    {
        // Only a failed pass makes a sound.
        if(!pass){playClip(brickBreak,true);}
    }

    void OnTTS(string t)
    {
        // Unlike SayIt, the second argument is fixed at 1.0 and the fourth is false.
        tts.Speak(t, 1.0f, 0.0f, false, 0);
    }
    /// <summary>
    /// Builds a rank string from c.Value and appends a suit string from c.SuitId, then hands the
    /// result to SpeakPh. A Value outside 0 to 12 leaves the rank part empty. Any SuitId other than
    /// 0, 1 or 2 falls to the default suit string.
    /// </summary>
    void SayCard(Card c)
    {
        string value ="";
        switch (c.Value)
        {
            case 0:
                value = "ay-s";
                break;
            case 1:
                value = "t-oo";
                break;
            case 2:
                value = "th-r-ee";
                break;
            case 3:
                value = "f-u-r";
                break;
            case 4:
                value = "f-i-v";
                break;
            case 5:
                value = "s-ih-k-s";
                break;
            case 6:
                value = "s-eh-v-eh-n";
                break;
            case 7:
                value = "ay-t";
                break;
            case 8:
                value = "n-i-n";
                break;
            case 9:
                value = "t-eh-n";
                break;
            case 10:
                value = "j-ah-k";
                break;
            case 11:
                value = "k-w-ee-n";
                break;
            case 12:
                value = "k-ih-n-g";
                break;
        }
        switch (c.SuitId)
        {
            case 0:
                value += "--uh-v--s-p-ay-d-z";
                break;
            case 1:
                value +="--uh-v--h-ae-r-t-z";
                break;
            case 2:
                value +="--uh-v--k-l-u-b-z";
                break;
            default:
                value +="--uh-v--d-i-ah-m-n-d-z";
                break;
        }
        tts.SpeakPh(value, 1.0f, 0.0f, true, 1, "");
    }

    void ClawMech_OnMove()
    {
        // The low bound is above the high bound, so playClip sets the pitch to exactly 0.9 rather
        // than drawing one.
        playClip(mechWhirr, .9f, .1f);
    }

    void Navigation_OnQuoteGo(string quote0, string quote1, float speed)
    {
        // Both quotes are joined with a space and spoken as one utterance.
        tts.Speak(quote0 + " " + quote1, Random.Range(.8f, 1.2f), 0.0f, true, 0);
    }

    void Spin_OnHit(Vector2 position)
    {
        // Ignores the position and plays the paddle sound.
        PongBall_OnPaddle();
    }

    void Navigator_OnNavigate(string scene)
    {
        // Every scene change fades the music out rather than cutting it.
        stopBgm();
    }

    private void OnDisable()
    {
        Brick.OnBreak -= Brick_OnBreak;
        Brick.OnMultiBalll -= Brick_OnMultiBalll;
        PongBall.OnBallBounce -= PongBall_OnBallBounce;
        PongBall.OnPaddle -= PongBall_OnPaddle;
        PongBall.OnBreak -= Brick_OnBreak;
        CardMouse.OnPickUp -= CardMouse_OnPickUp;
        CardMouse.OnPlace -= CardMouse_OnPlace;
        CardMouse.OnPlaceFail -= CardMouse_OnPlaceFail;
        Table.OnWin -= Table_OnWin;
        Navigator.OnNavigate -= Navigator_OnNavigate;
        TitleScreen.onTestAudio -= PongBall_OnBallBounce;
        CardStack.OnAddStatic -= CardStack_OnAdd;
        Card.OnFlip-= Card_OnFlip;
        Card.OnPeek -= Card_OnPeek;
        Navigator.OnGame -= Navigator_OnGame;
        Navigator.OnGameEnd -= Navigator_OnGameEnd;
        Bouncer.OnHit -= PongBall_OnBallBounce;
        Spin.OnHit -= Spin_OnHit;
        PachinkoBall.OnHit -= PongBall_OnBallBounce;
        MinesGame.OnBlowUp-= Brick_OnBreak;
        BaseballBat.OnBreak-=Brick_OnBreak;
        BaseballStrike.onHit -= PongBall_OnPaddle;
        MatchGame.OnRequsetFlash-=PongBall_OnPaddle;
        Navigation.OnQuoteGo-=Navigation_OnQuoteGo;
        ClawMech.OnMove -= ClawMech_OnMove;
        ClawMech.OnMotor -= PongBall_OnPaddle;
        ClawGameWin.OnWin -= SayCard;
        SetUp.OnTTS -= OnTTS;
        Navigation.OnTTS -= OnTTS;
        Flapper.OnCollide -= Flapper_OnCollide;
        Flapper.OnFlap-=Flapper_OnFlap;
        BubbleBubble.OnBounce -= BubbleBubble_OnBounce;
        BubbleBubble.OnPop -= BubbleBubble_OnPop;
        BubbleBubble.OnStop -= BubbleBubble_OnStop;
        GameUnlockDisplay.OnUnlockAudio -= SayIt;
        FishingRod.OnBobAudio -= BubbleBubble_OnBounce;
        FishingRod.OnPullAudio -= PongBall_OnPaddle;
        FishingRod.OnUpAudio -= Splash;
        Worm.OnFoodSpawn -= BubbleBubble_OnBounce;
        MixUp.OnSwap -= MixUp_OnSwap;
        NameSetButton.OnSetName -= SayIt;
    }

    private void Navigator_OnGame()
    {
        playClip(getRad, false);
    }

    private void Navigator_OnGameEnd()
    {
        playClip(getUnrad, false);
    }

    private void Table_OnWin()
    {
        // The player name setting is read when the win happens, and the music then restarts at
        // full volume.
        tts.Speak("Good job " + Settings.CheckString(Settings.StringSetting.PlayerName) + " You won. Thank you for playing radical solitaire", 1.0f, 0.0f, true, 0);
        playBgm();
    }

    private void Card_OnFlip(Card c)
    {
        // Integer Random.Range excludes its upper bound, so any element of cardFlip can be chosen.
        // A flip also speaks the card.
        playClip(cardFlip[Random.Range(0, cardFlip.Length)], false);
        SayCard(c);
    }

    private void Card_OnPeek(Card c)
    {
        playClip(cardReturn[Random.Range(0, cardReturn.Length)], false);
    }

    private void CardStack_OnAdd(Card c)
    {
        playClip(cardReturn[Random.Range(0, cardReturn.Length)], false);
    }

    private void CardMouse_OnPlace(Card c)
    {
        playClip(cardPlace, false);
    }

    private void CardMouse_OnPlaceFail(Card c)
    {
        playClip(cardPlaceFail, false);
    }

    private void CardMouse_OnPickUp(Card c)
    {
        playClip(cardPickUp[Random.Range(0, cardPickUp.Length)], false);
    }

    private void PongBall_OnPaddle()
    {
        playClip(paddleBounce, true);
    }

    private void PongBall_OnBallBounce()
    {
        playClip(ballBounce, true);
    }

    private void Brick_OnMultiBalll(Vector2 position)
    {
        playClip(multiball, true);
    }

    private void Brick_OnBreak(Vector2 position)
    {
        playClip(brickBreak, true);
    }

    /// <summary>
    /// Next one-shot channel. It starts at 1 because 0 holds the music.
    /// </summary>
    private int nextChannel = 1;

    void playBgm()
    {
        // Cancels any fadeOutBgm still running, which would otherwise keep lowering the volume and
        // then stop the new music.
        StopAllCoroutines();
        ch[0].volume = 1.0f;
        ch[0].Play();
    }

    void stopBgm()
    {
        StartCoroutine(fadeOutBgm());
    }
    IEnumerator fadeOutBgm()
    {
        // Volume drops by one per second, so a full-volume track fades in about one second. The
        // loop also ends if the source stops on its own.
        while (ch[0].isPlaying && ch[0].volume > 0.0f)
        {
            ch[0].volume -= Time.deltaTime;
            yield return null;
        }
        ch[0].Stop();
        yield return null;
    }

    void playClip(AudioClip c, bool shift)
    {
        // Shifted clips get a random pitch from 0.7 to 1.3 so that repeats vary. Unshifted clips
        // play at pitch 1.
        if(shift){playClip(c,.7f,1.3f);}
        else{playClip(c,1,1);}
    }

    void playClip(AudioClip c, float shiftLow,float shiftHigh)
    {
        // Stopping first cuts off whatever clip this channel was still playing.
        ch[nextChannel].Stop();
        if(shiftLow<shiftHigh){ch[nextChannel].pitch = UnityEngine.Random.Range(shiftLow,shiftHigh);}
        else{ch[nextChannel].pitch =shiftLow;}  
        ch[nextChannel].clip = c;
        ch[nextChannel].Play();
        nextChannel++;
        // Wraps back to 1 and skips the music channel. With four sources, for example, the order
        // is 1, 2, 3, 1, 2 and so on.
        if (nextChannel == ch.Length) { nextChannel = 1; }
    }

}
