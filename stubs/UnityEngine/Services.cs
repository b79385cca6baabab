// Stand-ins for the services the scripts call: Unity Ads (UnityEngine.Advertisements) in test
// mode, Unity IAP (UnityEngine.Purchasing) whose store answers unpaid, the Steam client
// (SteamManager) with its stats, leaderboards and overlay in memory, and the speech engine
// (RobotTTS), which speaks no sound. Each answers on a later frame, as the real service does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    /// <summary>
    /// The ad always ends after this fixed time and always reports COMPLETED in this stub. A real
    /// Unity ad lasts as long as its content, and the viewer can end it SKIPPED.
    /// </summary>
    public enum UnityAdsInitializationError { UNKNOWN, INTERNAL_ERROR, INVALID_ARGUMENT, AD_BLOCKER_DETECTED }
    public enum UnityAdsLoadError { UNKNOWN, INITIALIZE_FAILED, INTERNAL_ERROR, INVALID_ARGUMENT, NO_FILL, TIMEOUT }
    public enum UnityAdsShowError { UNKNOWN, NOT_INITIALIZED, NOT_READY, VIDEO_PLAYER_ERROR, INVALID_ARGUMENT, NO_CONNECTION, ALREADY_SHOWING, INTERNAL_ERROR }
    public enum UnityAdsShowCompletionState { SKIPPED, COMPLETED, UNKNOWN }

    public interface IUnityAdsInitializationListener
    {
        void OnInitializationComplete();
        void OnInitializationFailed(UnityAdsInitializationError error, string message);
    }
    public interface IUnityAdsLoadListener
    {
        void OnUnityAdsAdLoaded(string adUnitId);
        void OnUnityAdsFailedToLoad(string adUnitId, UnityAdsLoadError error, string message);
    }
    public interface IUnityAdsShowListener
    {
        void OnUnityAdsShowFailure(string adUnitId, UnityAdsShowError error, string message);
        void OnUnityAdsShowStart(string adUnitId);
        void OnUnityAdsShowClick(string adUnitId);
        void OnUnityAdsShowComplete(string adUnitId, UnityAdsShowCompletionState showCompletionState);
    }

    /// <summary>Test-mode ads: an empty game id fails to initialise; a loaded ad shows once and completes after AdLength seconds.</summary>
    public static class Advertisement
    {
        public const float AdLength = 5;
        public static bool isInitialized { get; private set; }
        public static bool isShowing { get; private set; }
        static readonly HashSet<string> loaded = new HashSet<string>();

        /// <summary>
        /// testMode and enablePerPlacementLoad are ignored in this stub, while Unity Ads serves
        /// test ads only when testMode is true.
        /// </summary>
        public static void Initialize(string gameId, bool testMode, bool enablePerPlacementLoad, IUnityAdsInitializationListener listener)
        {
            Engine.Later(0, () =>
            {
                if (string.IsNullOrEmpty(gameId)) listener?.OnInitializationFailed(UnityAdsInitializationError.INVALID_ARGUMENT, "Game id is empty");
                else { isInitialized = true; listener?.OnInitializationComplete(); }
            });
        }
        public static void Load(string adUnitId, IUnityAdsLoadListener listener)
        {
            Engine.Later(0, () =>
            {
                if (isInitialized) { loaded.Add(adUnitId); listener?.OnUnityAdsAdLoaded(adUnitId); }
                else listener?.OnUnityAdsFailedToLoad(adUnitId, UnityAdsLoadError.INITIALIZE_FAILED, "Not initialized");
            });
        }
        public static void Show(string adUnitId, IUnityAdsShowListener listener)
        {
            if (!isInitialized) { Engine.Later(0, () => listener?.OnUnityAdsShowFailure(adUnitId, UnityAdsShowError.NOT_INITIALIZED, "Not initialized")); return; }
            if (!loaded.Remove(adUnitId)) { Engine.Later(0, () => listener?.OnUnityAdsShowFailure(adUnitId, UnityAdsShowError.NOT_READY, "Not loaded")); return; }
            isShowing = true;
            Engine.Later(0, () => listener?.OnUnityAdsShowStart(adUnitId));
            Engine.Later(AdLength, () => { isShowing = false; listener?.OnUnityAdsShowComplete(adUnitId, UnityAdsShowCompletionState.COMPLETED); });
        }
        internal static void Reset() { isInitialized = isShowing = false; loaded.Clear(); }
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }
    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class ProductDefinition { public string id { get; internal set; } public ProductType type { get; internal set; } }
    public class Product { public ProductDefinition definition { get; internal set; } }
    public class PurchaseEventArgs { public Product purchasedProduct { get; internal set; } }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (string s in stores) ids[s] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => ids.GetEnumerator();
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        /// <summary>
        /// The module passed in is ignored, and AddProduct keeps only the id and type, not the
        /// store ids.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module, params IPurchasingModule[] more) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIds = null)
        {
            products.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    /// <summary>The store: it answers every purchase unpaid, unless a test approves it.</summary>
    public static class UnityPurchasing
    {
        static bool approve;
        /// <summary>For a test's own call only: the store approves the purchases that follow.</summary>
        public static void ApprovePurchasesForTest(bool value) => approve = value;
        internal static void Reset() => approve = false;

        /// <summary>
        /// Initialisation never fails in this stub, whereas Unity IAP calls OnInitializeFailed when
        /// purchasing is unavailable or no products are available.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new Controller(listener, builder);
            Engine.Later(0, () => listener.OnInitialized(controller, controller));
        }

        class Controller : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            readonly ConfigurationBuilder builder;
            public Controller(IStoreListener l, ConfigurationBuilder b) { listener = l; builder = b; }
            public void InitiatePurchase(string productId)
            {
                var product = new Product { definition = builder.products.FirstOrDefault(p => p.id == productId) ?? new ProductDefinition { id = productId } };
                Engine.Later(0, () =>
                {
                    // The result of ProcessPurchase is ignored here; in Unity IAP, Pending leaves
                    // the transaction open until it is confirmed.
                    if (approve) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                    else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
            }
        }
    }
}

/// <summary>The Steam client: stats and leaderboards in memory, answers a frame later, and its overlay.</summary>
public class SteamManager : MonoBehaviour
{
    public static bool Initialized => true;
    public static string PersonaName = "PLAYER";
    static Dictionary<string, float> stats = new Dictionary<string, float>(), storedStats = new Dictionary<string, float>();
    static Dictionary<string, Dictionary<string, int>> boards = new Dictionary<string, Dictionary<string, int>>();
    /// <summary>Raised when the overlay opens (true) or closes (false).</summary>
    public static event Action<bool> OnOverlayActivated;

    public static void SetStat(string name, float value) => stats[name] = value;
    public static float GetStat(string name) => stats.TryGetValue(name, out float v) ? v : 0;
    public static float GetStoredStat(string name) => storedStats.TryGetValue(name, out float v) ? v : 0;
    public static bool StoreStats() { storedStats = new Dictionary<string, float>(stats); return true; }

    /// <summary>Keeps the best score for this user on the board; done(true) comes a frame later.</summary>
    public static void UploadScore(string board, int score, Action<bool> done)
    {
        Engine.Later(0, () =>
        {
            if (!boards.TryGetValue(board, out var b)) boards[board] = b = new Dictionary<string, int>();
            if (!b.TryGetValue(PersonaName, out int old) || score > old) b[PersonaName] = score;
            done(true);
        });
    }

    /// <summary>A board's entries, best first, with rank from 1, a frame later.</summary>
    public static void DownloadScores(string board, Action<List<(string name, int score, int rank)>> done)
    {
        Engine.Later(0, () =>
        {
            boards.TryGetValue(board, out var b);
            var list = (b ?? new Dictionary<string, int>()).OrderByDescending(p => p.Value).Select((p, i) => (p.Key, p.Value, i + 1)).ToList();
            done(list);
        });
    }

    /// <summary>Stand-in entry: a person opens or closes the overlay.</summary>
    public static void SetOverlay(bool open) => OnOverlayActivated?.Invoke(open);

    internal static void Reset()
    {
        stats.Clear(); storedStats.Clear(); boards.Clear(); PersonaName = "PLAYER";
        UnityEngine.Advertisements.Advertisement.Reset();
        UnityEngine.Purchasing.UnityPurchasing.Reset();
    }
}

/// <summary>The speech engine: speaks no sound, but tells when speech starts and, a time later that grows with the text, ends.</summary>
public class RobotTTS : MonoBehaviour
{
    public static event Action<int, string> onGlobalSpeakStart;
    public static event Action onGlobalSpeakEnd;
    public const float SecondsPerCharacter = 0.06f;
    Coroutine speaking;
    readonly Queue<(string, string, int)> waiting = new Queue<(string, string, int)>();

    public void Speak(string text, float pitch, float speedShift, bool interrupt, int priority) => Say(text, text, interrupt, priority);
    public void SpeakPh(string phonemes, float pitch, float speedShift, bool interrupt, int priority, string caption) =>
        Say(phonemes, string.IsNullOrEmpty(caption) ? phonemes : caption, interrupt, priority);

    /// <summary>An interrupting speech cuts the current one off; any other waits its turn.</summary>
    void Say(string sound, string caption, bool interrupt, int priority)
    {
        if (speaking != null && !interrupt) { waiting.Enqueue((sound, caption, priority)); return; }
        if (speaking != null)
        {
            StopCoroutine(speaking);
            onGlobalSpeakEnd?.Invoke();
        }
        speaking = StartCoroutine(say(sound, caption, priority));
    }

    IEnumerator say(string sound, string caption, int priority)
    {
        onGlobalSpeakStart?.Invoke(priority, caption);
        yield return new WaitForSecondsRealtime(0.5f + SecondsPerCharacter * sound.Length);
        speaking = null;
        onGlobalSpeakEnd?.Invoke();
        if (waiting.Count > 0)
        {
            var (s, c, p) = waiting.Dequeue();
            Say(s, c, true, p);
        }
    }
}
