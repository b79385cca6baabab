/*
 * Asset holding one webcam texture that separate components share.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Static WebCam", menuName = "Static WebCam")]
public class StaticWebcam : ScriptableObject
{
    public WebCamTexture WebCamTexture;
}
