/*
 * Renders the CGACamera into a RenderTexture shown by a RawImage, and rebuilds that texture at the
 * new window size once resizing settles. Update detects any size change and starts at most one
 * Dispatch coroutine. Each further change resets the remaining wait to 0.2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenResizeSentinal : MonoBehaviour
{
    private Vector2 screenSize;
    private float dispatchTime;
    RenderTexture rTex;

    [SerializeField] private RawImage viewPort;
    [SerializeField] private CGACamera cga;

    Coroutine cr_dispatch;

    void Start()
    {
        screenSize = new Vector2(Screen.width,Screen.height);
        // The first texture uses the screen width with a height of 600. The first settled resize
        // replaces it with the full screen size.
        rTex = new RenderTexture(Screen.width, 600, 1);
        cga.UnityCamera.targetTexture = rTex;
        viewPort.texture = rTex;
    }
    void Update()
    {
        if (screenSize.x!=Screen.width||screenSize.y!=Screen.height)
        {
            dispatchTime = .2f;
            if (cr_dispatch == null)
            {
                cr_dispatch = StartCoroutine(Dispatch());
            }
        }
        screenSize.x = Screen.width;
        screenSize.y = Screen.height;
    }
    IEnumerator Dispatch()
    {
        while (dispatchTime>0)
        {
            dispatchTime -= Time.deltaTime;
            yield return null;
        }
        // The old texture is released and destroyed before it is replaced, so its memory is not
        // kept.
        rTex.DiscardContents();
        rTex.Release();
        Destroy(rTex);
        rTex = new RenderTexture(Screen.width, Screen.height, 1);
        cga.UnityCamera.targetTexture = rTex;
        viewPort.texture = rTex;
        print("resize");
        cr_dispatch = null;
    }
}
