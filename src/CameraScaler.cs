using UnityEngine;

public class CameraScaler : MonoBehaviour
{
    private Camera cam;
    [SerializeField] private float magicNumber;
    [SerializeField] private bool showStatus = true;

    private float screenWidth;
    private int screenHeight;

    private Coroutine cr_dispatch;
    private void Awake()
    {
        cam = GetComponent<Camera>();
        cr_dispatch = StartCoroutine(SizeIt());

    }
    private System.Collections.IEnumerator SizeIt()
    {
        print("SizeIt");
        yield return new WaitForSeconds(0.25f);
        cam.orthographicSize = Mathf.Max(magicNumber * Screen.height / Screen.width, 12);
        if (showStatus)
        {
            SetupAndroidTheme(
                primaryARGB: (ToARGB(new Color(0,0,0,0.4f))),
                darkARGB: (ToARGB(new Color(0, 0, 0, 0.4f))),
                label: null // use the default label
                );
        }
        cr_dispatch = null;
    }

    private void Update()
    {
        if(screenWidth != Screen.width || screenHeight != Screen.height)
        {
            if(cr_dispatch == null) {
                cr_dispatch = StartCoroutine(SizeIt());
            }
        }

        screenWidth = Screen.width;
        screenHeight = Screen.height;
    }

    public void SetupAndroidTheme(int primaryARGB, int darkARGB, string label = null)
    {
#if UNITY_ANDROID && !UNITY_EDITOR
        // On Android, use AndroidJavaObject to activate the new task description
        // This will change the title color, toolbar color of the app
        var unityObj = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var unityActivity = unityObj.GetStatic<AndroidJavaObject>("currentActivity");

        new AndroidJavaObject(
            "jp.co.cyberagent.unitypluginforandroidpoc.AndroidPluginPoC"
            ).CallStatic(
                "setupAndroidTheme", unityActivity, primaryARGB, darkARGB, label
            );
#endif
    }

    private int ToARGB(Color color)
    {
        Color32 c = color;
        return System.BitConverter.ToInt32(new byte[] { c.b, c.g, c.r, c.a }, 0);
    }
}
