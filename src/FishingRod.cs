/*
 * Runs a fishing minigame with two coroutines that share fishOnLine and cr_Fish. Fish loops
 * through a random wait, a few small bobber dips and one deep pull, which opens a short catch
 * window. Control polls Fire1. A press inside the window hangs the minigame card on the hook and
 * ends the game two seconds later. A press outside it stops the cycle, lifts the bobber, then
 * restores it and restarts the cycle a second later. Update keeps the line's second point on the
 * bobber.
 */
using static Audio;
using System.Collections;
using UnityEngine;

public class FishingRod : MonoBehaviour
{
    [SerializeField]
    private Transform bobber;

    [SerializeField]
    private ParticleSystem splash;

    [SerializeField]
    private Transform hook;

    private Minigame mini;

    private LineRenderer line;

    private Vector3 bobberSpot;

    private Vector3 bobberSpotHigh;

    private Coroutine cr_Fish;

    /// <summary>
    /// Random.Range with int arguments excludes the max, so the wait before dipping is 4 to 9 whole
    /// seconds.
    /// </summary>
    private const int WAIT_MIN = 4;

    private const int WAIT_MAX = 10;

    private const int BOB_MIN = 1;

    private const int BOB_MAX = 7;

    private const float BOB_DELAY_MIN = 0.3f;

    private const float BOB_DELAY_MAX = 1.4f;

    private bool fishOnLine;
    public static event AudioRequestHandler OnBobAudio;
    public static event AudioRequestHandler OnPullAudio;
    public static event AudioRequestHandler OnUpAudio;

    private void Awake()
    {
        mini = GetComponent<Minigame>();
        line = GetComponent<LineRenderer>();
        bobberSpot = bobber.localPosition;
        bobberSpotHigh = bobber.localPosition;
        bobberSpotHigh.y += 5;
        cr_Fish = StartCoroutine(Fish());
        StartCoroutine(Control());
    }

    private IEnumerator Fish()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(WAIT_MIN, WAIT_MAX));
            // The upper bound is redrawn each time the loop condition is tested, so the dip count
            // is not one fixed draw between 1 and 6.
            for (int i = 0; i < Random.Range(BOB_MIN, BOB_MAX); i++)
            {
                yield return new WaitForSeconds(Random.Range(BOB_DELAY_MIN, BOB_DELAY_MAX));
                bobber.Translate(Vector2.down * 0.2f);
                splash.Play();
                if (OnBobAudio != null)
                {
                    OnBobAudio();
                }
                yield return new WaitForSeconds(0.2f);
                bobber.Translate(Vector2.up * 0.2f);
            }
            yield return new WaitForSeconds(Random.Range(BOB_DELAY_MIN, BOB_DELAY_MAX));
            bobber.Translate(Vector2.down * 0.8f);
            splash.Play();
            if (OnPullAudio != null)
            {
                OnPullAudio();
            }
            // This is the catch window: it is true for 0.75 to 0.99 seconds after the deep pull.
            fishOnLine = true;
            yield return new WaitForSeconds(Random.Range(0.75f, 0.99f));
            fishOnLine = false;
            bobber.Translate(Vector2.up * 0.8f);
        }
    }

    bool play = true;
    private IEnumerator Control()
    {
        while (play)
        {
            if (Input.GetButtonDown("Fire1"))
            {
                splash.Play();
                if (OnUpAudio != null)
                {
                    OnUpAudio();
                }
                bobber.localPosition = bobberSpotHigh;
                // Both branches below set bobber.localPosition outright, so a dip left half-done
                // by the stopped cycle does not carry over.
                StopCoroutine(cr_Fish);
                if (fishOnLine)
                {
                    mini.Card.transform.parent = hook;
                    mini.Card.transform.localPosition = Vector3.zero;
                    mini.Card.gameObject.SetActive(true);
                    mini.CardSwapNextGood();
                    // Clearing play ends the Control loop after this press, so later presses do
                    // nothing.
                    play = false;
                    yield return new WaitForSeconds(2f);
                    mini.EndGame();
                }
                else
                {
                    yield return new WaitForSeconds(1f);
                    bobber.localPosition = bobberSpot;
                    splash.Play();
                    cr_Fish = StartCoroutine(Fish());
                }
            }
            yield return null;
        }
    }

    private void Update()
    {
        line.SetPosition(1, bobber.localPosition);
    }
}
