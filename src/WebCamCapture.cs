/*
 * Creates the shared webcam texture and plays or stops it to match a boolean setting, checking
 * again whenever that setting changes.
 */
using UnityEngine;

public class WebCamCapture : MonoBehaviour
{
    [SerializeField] private StaticWebcam Webcam;

    private void OnEnable()
    {
        Settings.OnGameSettingChange += Settings_OnGameSettingChange;
    }

    private void OnDisable()
    {
        Settings.OnGameSettingChange -= Settings_OnGameSettingChange;
        if (Webcam)
        {
            // Disabling stops the camera, but the texture stays in the asset.
            Webcam.WebCamTexture.Stop();
        }
    }

    private void Settings_OnGameSettingChange(Settings.Setting s)
    {
        if (s == Settings.Setting.DEPRECATED_webcam)
        {
            Start();
        }
    }

    private void Awake()
    {
        // This uses the default device and overwrites any texture already in the asset, so readers
        // must fetch it after Awake.
        Webcam.WebCamTexture = new WebCamTexture();
    }

    private void Start()
    {
        if (Settings.CheckSettingBool(Settings.Setting.DEPRECATED_webcam))
        {
            Webcam.WebCamTexture.Play();
        }
        else
        {
            Webcam.WebCamTexture.Stop();
        }
    }
}
