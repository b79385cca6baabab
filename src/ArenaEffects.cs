/*
 * Turns gameplay events from other components into visual effects on the main camera's CGACamera.
 * Break events spawn a prefab at the given position, and flash and card events randomize the
 * background and rezAdjust. Every camera change restarts the single resetBg coroutine, which
 * jitters briefly and then restores the resting state. Camera changes happen only while the
 * Flashing setting is on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArenaEffects : MonoBehaviour
{
    public delegate void FlashRequestHandler();
    public delegate void ExplosionRequestHandler(Vector2 position);

    [SerializeField] Transform pf_brickBreakEffect;

    private CGACamera cam;
    /// <summary>
    /// Only one reset may be pending, so a running one is stopped before another starts and cannot
    /// restore the camera in the middle of a newer flash.
    /// </summary>
    private Coroutine crResetBg;

    void Start()
    {
        cam = Camera.main.GetComponent<CGACamera>();
    }

    private void OnEnable()
    {
        Brick.OnBreak += Brick_OnBreak;
        PongBall.OnBreak += Brick_OnBreak;
        CardMouse.OnPlace += CardMouse_OnPlace;
        CardMouse.OnPlaceFail += CardMouse_OnPlace;
        CardMouse.OnPutUp += CardMouse_OnPutUp;
        Table.OnDeal += Table_OnDeal;
        Bouncer.OnEffectsRequest += Flash;
        TitleScreen.OnRequsetFlash += Flash;
        MatchGame.OnRequsetFlash += Flash;
        MixUp.OnRequsetFlash += Flash;
        Spin.OnHit += Brick_OnBreak;
        MinesGame.OnBlowUp += Brick_OnBreak;
        BaseballBat.OnBreak+=Brick_OnBreak;
        GameUnlockDisplay.OnUnlockFX += Flash;
    }

    private void OnDisable()
    {
        Brick.OnBreak -= Brick_OnBreak;
        PongBall.OnBreak -= Brick_OnBreak;
        CardMouse.OnPlace -= CardMouse_OnPlace;
        CardMouse.OnPlaceFail -= CardMouse_OnPlace;
        CardMouse.OnPutUp -= CardMouse_OnPutUp;
        Table.OnDeal -= Table_OnDeal;
        Bouncer.OnEffectsRequest -= Flash;
        TitleScreen.OnRequsetFlash -= Flash;
        MatchGame.OnRequsetFlash -= Flash;
        MixUp.OnRequsetFlash -= Flash;
        Spin.OnHit -= Brick_OnBreak;
        MinesGame.OnBlowUp -= Brick_OnBreak;
        BaseballBat.OnBreak -= Brick_OnBreak;
        GameUnlockDisplay.OnUnlockFX -= Flash;
    }

    /// <summary>
    /// Only active deals make the jitter. Null is passed because CardMouse_OnPlace never reads its
    /// card.
    /// </summary>
    void Table_OnDeal(bool activeDeal)
    {
        if (activeDeal)
        {
            CardMouse_OnPlace(null);
        }
    }

    /// <summary>
    /// Reuses the place effect and returns false in every case.
    /// </summary>
    bool CardMouse_OnPutUp(Card c)
    {
        CardMouse_OnPlace(c);
        return false;
    }

    void CardMouse_OnPlace(Card c)
    {
        if (Settings.CheckSettingBool(Settings.Setting.Flashing))
        {
            // This is milder than Flash: each axis gets 0.2 to 0.5 and the background is left
            // alone.
            cam.rezAdjust.x = UnityEngine.Random.Range(.2f, .5f);
            cam.rezAdjust.y = UnityEngine.Random.Range(.2f, .5f);
            if (crResetBg != null)
            {
                StopCoroutine(crResetBg);
            }
            crResetBg = StartCoroutine(resetBg());
        }
    }

    void Brick_OnBreak(Vector2 position)
    {
        Instantiate(pf_brickBreakEffect, transform).position = position;
        Flash();
    }

    void Flash()
    {
        if (Settings.CheckSettingBool(Settings.Setting.Flashing))
        {
            // Integer Random.Range excludes its upper bound, so the index is 1 to 6; resetBg later
            // restores index 0.
            cam.SetBackground((uint)UnityEngine.Random.Range(1, 7));
            // A magnitude from 0 to 1 with a random sign, so each axis lands between -1 and 1.
            cam.rezAdjust.x = UnityEngine.Random.value *
                ((UnityEngine.Random.value > .5f) ? 1 : -1);
            cam.rezAdjust.y = UnityEngine.Random.value *
                ((UnityEngine.Random.value > .5f) ? 1 : -1);
            if (crResetBg != null)
            {
                StopCoroutine(crResetBg);
            }
            crResetBg = StartCoroutine(resetBg());
        }
    }

    IEnumerator resetBg()
    {
        // Waits one frame so the caller's changes last at least that long.
        yield return null;
        if (Settings.CheckSettingBool(Settings.Setting.Flashing))
        {
            // Clearing Nothing leaves earlier frames under the jittered image. The flag is set
            // back to SolidColor at the end even if Flashing was off.
            cam.UnityCamera.clearFlags = CameraClearFlags.Nothing;
        }

        // Unscaled time keeps the 0.1 to 0.125 second jitter the same length whatever
        // Time.timeScale is.
        float duration = UnityEngine.Random.Range(.1f, .125f);
        for (float t = 0; t < duration; t += Time.unscaledDeltaTime)
        {
            cam.rezAdjust.x = UnityEngine.Random.value *
                ((UnityEngine.Random.value > .5f) ? 1 : -1);
            cam.rezAdjust.y = UnityEngine.Random.value *
                ((UnityEngine.Random.value > .5f) ? 1 : -1);
            yield return null;
        }
        cam.SetBackground(0);
        cam.rezAdjust = Vector2.one;
        cam.UnityCamera.clearFlags = CameraClearFlags.SolidColor;
    }
}
