/*
 * Runs a rewarded-ad button on top of Unity Ads. Start picks the game and ad unit ids for the
 * platform, waits one frame, then initializes; a completed initialization starts a load, and a
 * load of the configured unit marks the ad ready, raises OnAdReady and enables the button. ShowAd
 * plays a ready ad, or otherwise runs a 30-second countdown that stands in for it. A completed
 * show and a finished countdown both end in AdComplete, which raises OnAdComplete, requests the
 * next ad and resets the label. While cr_skipAd is set, the countdown owns the label and the
 * callbacks leave it alone.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using TMPro;
using UnityEngine.UI;

public class Advertisments : MonoBehaviour, IUnityAdsInitializationListener, IUnityAdsLoadListener, IUnityAdsShowListener
{
    [SerializeField] private string _androidGameId;
    [SerializeField] private string _iOsGameId;
    [SerializeField] private string _androidAdUnitId = "Rewarded_Android";
    [SerializeField] private string _iOsAdUnitId = "Rewarded_iOS";
    [SerializeField] private bool _testMode = true;
    [SerializeField] private bool _enablePerPlacementMode = true;
    private string _gameId;
    private string _adUnitId;

    private string mySurfacingId = "Rewarded_Android";
    /// <summary>
    /// Holds the label key rather than its text, so a language change can look the same key up
    /// again.
    /// </summary>
    private Language.Label UIAdButtonLabelText;
    [SerializeField] private Button UIAdButton;
    [SerializeField] private TMP_Text UIAdButtonLabel;

    /// <summary>
    /// Set only when initialization fails and never cleared here, so from then on ShowAd always
    /// takes the countdown path.
    /// </summary>
    private bool adError;
    private bool adReady;

    /// <summary>
    /// Non-null while the skip countdown runs; the init and load callbacks check it so they don't
    /// overwrite the countdown text.
    /// </summary>
    private Coroutine cr_skipAd;

    /// <summary>
    /// Lets AdComplete choose between loading the next ad and retrying initialization.
    /// </summary>
    private bool initialized;

    private System.Collections.IEnumerator Start()
    {
        // Every platform other than iPhone, the editor included, uses the Android ids.
        _gameId = (Application.platform == RuntimePlatform.IPhonePlayer)
            ? _iOsGameId
            : _androidGameId;

        _adUnitId = (Application.platform == RuntimePlatform.IPhonePlayer)
            ? _iOsAdUnitId
            : _androidAdUnitId;

        UIAdButtonLabelText = Language.Label.PESTER_WATCH_LOADING;
        UIAdButtonLabel.text = Settings.CurrentLanguage().LookUp(UIAdButtonLabelText);


        // let everything else drop through first 
        // so someone can update the listeners
        yield return null;
        InitializeAds();
    }

    private void OnEnable()
    {
        Settings.OnGameSettingChange += Settings_OnGameSettingChange;
    }

    private void Settings_OnGameSettingChange(Settings.Setting s)
    {
        // Only a language change matters here; other settings leave the label as it is.
        if (s == Settings.Setting.LaunguageId)
        {
            UIAdButtonLabel.text = Settings.CurrentLanguage().LookUp(UIAdButtonLabelText);
        }
    }

    private void OnDisable()
    {
        Settings.OnGameSettingChange -= Settings_OnGameSettingChange;
    }

    public void InitializeAds()
    {
        Debug.Log("Unity Ads initialization started.");
        // Passing this as the listener routes completion and failure to OnInitializationComplete
        // and OnInitializationFailed.
        Advertisement.Initialize(_gameId, _testMode, _enablePerPlacementMode, this);
    }

    public void OnInitializationComplete()
    {
        Debug.Log("Unity Ads initialization complete.");
        initialized = true;
        // Loading right after initialization gets an ad ready before the first tap; the result
        // arrives in OnUnityAdsAdLoaded or OnUnityAdsFailedToLoad.
        Advertisement.Load(_adUnitId, this);
        if (cr_skipAd == null)
        {
            UIAdButtonLabelText = Language.Label.PESTER_WATCH_LOADING_AD;
            UIAdButtonLabel.text = Settings.CurrentLanguage().LookUp(UIAdButtonLabelText);
        }
    }

    public void OnInitializationFailed(UnityAdsInitializationError error, string message)
    {
        Debug.LogWarning($"Unity Ads Initialization Failed: {error.ToString()} - {message}");

        adError = true;
        if (cr_skipAd == null)
        {
            UIAdButtonLabelText = Language.Label.PESTER_WATCH_FAILED;
            UIAdButtonLabel.text = Settings.CurrentLanguage().LookUp(UIAdButtonLabelText);
        }
    }

    public void OnUnityAdsAdLoaded(string adUnitId)
    {
        Debug.Log("Ad Loaded: " + adUnitId);

        // Loads of other units are ignored, and so is a load that finishes during a countdown;
        // adReady then stays false until the load AdComplete requests comes back.
        if (cr_skipAd == null && adUnitId.Equals(_adUnitId))
        {
            adReady = true;

            if (OnAdReady != null) { OnAdReady(); }

            UIAdButtonLabelText = Language.Label.PESTER_WATCH;
            UIAdButtonLabel.text = Settings.CurrentLanguage().LookUp(UIAdButtonLabelText);
            UIAdButton.interactable = true;
        }
    }

    public event Navigator.NotifyHandler OnAdReady;
    public event Navigator.NotifyHandler OnAdComplete;

    public bool AdError => adError;
    public bool AdReady => adReady;

    public void ShowAd()
    {
        // Disabled at once so a second tap can't start another show or countdown; AdComplete, a
        // non-completed show or a matching load enables it again.
        UIAdButton.interactable=false;
        if (adReady && !adError)
        {
            // A loaded ad shows once; the next one is ready when its load comes back.
            adReady = false;
            Advertisement.Show(_adUnitId, this);
        }
        else
        {
            cr_skipAd = StartCoroutine(skipAd());
        }
    }

    private System.Collections.IEnumerator skipAd()
    {
        // Counts 30 down to 1, one second per step, so AdComplete runs about 30 seconds after the
        // tap.
        for (int i = 30; i > 0; i--)
        {
            UIAdButtonLabel.text = "skipping in\n" + i + " SECONDS";
            yield return new WaitForSeconds(1f);
        }
        AdComplete();
        // Cleared after AdComplete, so later callbacks may update the label again.
        cr_skipAd = null;
    }

    public void OnUnityAdsShowComplete(string adUnitId, UnityAdsShowCompletionState showCompletionState)
    {
        // Skipped or other completion states grant nothing, but load the next ad and give the
        // button back.
        if (adUnitId.Equals(_adUnitId) && showCompletionState.Equals(UnityAdsShowCompletionState.COMPLETED))
        {
            AdComplete();
        }
        else if (adUnitId.Equals(_adUnitId))
        {
            Advertisement.Load(_adUnitId, this);
            UIAdButton.interactable = true;
        }
    }

    private void AdComplete()
    {
        Debug.Log("Unity Ads Rewarded Ad Completed");
        if (OnAdComplete != null) { OnAdComplete(); }

        // If initialization never completed, retry it instead; its completion then issues the
        // load.
        if (initialized)
        {
            Advertisement.Load(_adUnitId, this);
        }
        else
        {
            InitializeAds();
        }

        // Shows the loading text until OnUnityAdsAdLoaded switches it to the watch prompt.
        UIAdButtonLabelText = Language.Label.PESTER_WATCH_LOADING_AD;
        UIAdButtonLabel.text = Settings.CurrentLanguage().LookUp(UIAdButtonLabelText);
        UIAdButton.interactable = true;
    }

    public void OnUnityAdsFailedToLoad(string adUnitId, UnityAdsLoadError error, string message)
    {
        // Only logged: adReady stays false, so the next ShowAd falls back to the countdown.
        Debug.LogWarning($"Error loading Ad Unit {adUnitId}: {error.ToString()} - {message}");
    }

    public void OnUnityAdsShowFailure(string adUnitId, UnityAdsShowError error, string message)
    {
        Debug.LogWarning($"Error showing Ad Unit {adUnitId}: {error.ToString()} - {message}");
        // An ad that cannot be shown is unavailable, so the countdown stands in for it.
        cr_skipAd = StartCoroutine(skipAd());
    }

    /// <summary>
    /// Empty bodies; the show listener interface requires both methods.
    /// </summary>
    public void OnUnityAdsShowStart(string adUnitId) { }
    public void OnUnityAdsShowClick(string adUnitId) { }
}
