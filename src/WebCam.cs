/*
 * Swaps a line renderer's material texture between the shared webcam texture and its own original
 * texture, following a boolean setting. Awake saves the original texture before Start applies
 * either choice. While the component is enabled, a change to that setting reruns Start.
 */
using UnityEngine;

public class WebCam : MonoBehaviour
{
    private LineRenderer lr;
    [SerializeField] private StaticWebcam webcam;

    private Texture mainTexture;

    private void OnEnable()
    {
        Settings.OnGameSettingChange += Settings_OnGameSettingChange;
    }

    private void OnDisable()
    {
        Settings.OnGameSettingChange -= Settings_OnGameSettingChange;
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
        lr = GetComponent<LineRenderer>();
        if (lr)
        {
            lr.startColor = lr.endColor = Color.white; // Changing color doesn't change webcam color
            // This is saved so that turning the setting off can restore the renderer's own
            // texture.
            mainTexture = lr.material.mainTexture;
        }
    }

    private void Start()
    {
        if (Settings.CheckSettingBool(Settings.Setting.DEPRECATED_webcam))
        {
            if (lr)
            {
                lr.material.mainTexture = webcam.WebCamTexture;
            }
        }
        else
        {
            if (lr)
            {
                lr.material.mainTexture = mainTexture;
            }
        }
    }
}
