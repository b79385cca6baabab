/*
 * Gives UI and other scripts public methods that raise static events, which Navigation handles to
 * change scenes, show messages, open or close modals, start or end minigames and pause. Scene
 * requests can be gated on ads: NavigateIfPaid stores the scene and raises OnAd while the Ads
 * setting is on and FreeGames is not. The stored postAdScene is navigated to after an ad finishes
 * or a purchase succeeds. The IAPs and Advertisments components are optional, and without them the
 * purchase and ad paths do nothing.
 */
using UnityEngine;

public class Navigator : MonoBehaviour
{
    Advertisments ads;
    IAPs iap;

    public delegate void NavigateHandler(string scene);
    public delegate void NotifyHandler();
    public delegate void NavigateBoolHandler(bool b);

    private void Awake()
    {
        iap = GetComponent<IAPs>();
        ads = GetComponent<Advertisments>();
    }

    private void OnEnable()
    {
        if (iap)
        {
            iap.OnPurchase += Iap_OnPurchase;
        }
    }

    private void OnDisable()
    {
        if (iap)
        {
            iap.OnPurchase -= Iap_OnPurchase;
        }
    }

    public static event NavigateHandler OnNavigate;
    public static event NavigateHandler OnMessage;
    public static event NotifyHandler OnGame;

    public static event NavigateHandler OnAd;
    /// <summary>
    /// Shared by the ad and purchase paths, so it holds the last scene stored by either one.
    /// </summary>
    string postAdScene = string.Empty;

    public static event NotifyHandler OnGameEnd;

    public static event NavigateHandler OnModal;
    public static event NotifyHandler OnModalClose;

    public static event NotifyHandler OnPause;

    public static event NavigateBoolHandler OnAutomateStateChage;

    public void Navigate(string scene)
    {
        OnNavigate?.Invoke(scene);
    }

    public void NavigateIfPaid(string scene)
    {
        if (Settings.CheckSettingBool(Settings.Setting.Ads) && !Settings.CheckSettingBool(Settings.Setting.FreeGames))
        {
            postAdScene = scene;
            OnAd?.Invoke(scene);
        }
        else
        {
            OnNavigate?.Invoke(scene);
        }
    }

    public void WatchAd()
    {
        if (ads)
        {
            // Subscribes for each ad shown and unsubscribes in the handler, so one completion is
            // handled once.
            ads.OnAdComplete += Ads_OnAdComplete;
            ads.ShowAd();
        }
    }

    private void Ads_OnAdComplete()
    {
        ads.OnAdComplete -= Ads_OnAdComplete;

        // A finished ad grants a `FreeGames` value of 2 and continues to the stored scene, if one
        // waits.
        Settings.SetSetting(Settings.Setting.FreeGames, 2f);
        Settings.SaveOptions();
        if (postAdScene != string.Empty)
            OnNavigate?.Invoke(postAdScene);
    }

    public void BuyGame(string scene)
    {
        if (iap && iap.Ready)
        {
            postAdScene = scene;
            iap.UnlockGame();
        }
    }

    /// <summary>
    /// The product id is not checked; a successful purchase navigates to the stored scene only if
    /// Ads was still on, and otherwise nothing happens.
    /// </summary>
    private void Iap_OnPurchase(bool success, string id)
    {
        if (success)
        {
            // remove ads
            if (Settings.CheckSettingBool(Settings.Setting.Ads))
            {
                Settings.SetSetting(Settings.Setting.Ads, false);
                Settings.SaveOptions();
                OnNavigate?.Invoke(postAdScene);
            }
        }
    }

    public void Message(string msg)
    {
        OnMessage?.Invoke(msg);
    }

    public void DisplayModal(string scene)
    {
        OnModal?.Invoke(scene);
    }

    public void CloseModal()
    {
        OnModalClose?.Invoke();
    }

    public void LoadGame()
    {
        OnGame?.Invoke();
    }

    public void CloseGame()
    {
        OnGameEnd?.Invoke();
    }

    public void Pause()
    {
        OnPause?.Invoke();
    }

    public void AutomateStateChage(bool b)
    {
        OnAutomateStateChage?.Invoke(b);
    }
}
