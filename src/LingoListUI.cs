/*
 * Builds the language button list from Settings.Languages() when the panel opens. The template is
 * entry 0 and clones are stacked 100 units apart. It then flips the panel's visibility.
 */
using UnityEngine;
using UnityEngine.UI;

public class LingoListUI : MonoBehaviour
{
    [SerializeField]
    LingoButtonUI gtb;

    [SerializeField]
    Button.ButtonClickedEvent OnClick;

    /// <summary>
    /// Starts at 1 because the template is entry 0. It is kept between opens so buttons are not
    /// created twice.
    /// </summary>
    [SerializeField]
    int buttonCount = 1;

    public void Toggle()
    {
        if (!gameObject.activeInHierarchy)
        {
            gtb.SetId(Settings.Languages()[0].name, 0);
            while (buttonCount < Settings.Languages().Length)
            {
                LingoButtonUI button = Instantiate(gtb,
                    gtb.transform.position, Quaternion.identity, gtb.transform.parent);
                button.SetId(Settings.Languages()[buttonCount].name, buttonCount);
                button.transform.localPosition = new Vector3(
                    button.transform.localPosition.x,
                    button.transform.localPosition.y - buttonCount * 100,
                    button.transform.localPosition.z);
                buttonCount++;
            }
        }
        gameObject.SetActive(!gameObject.activeInHierarchy);
    }
}
