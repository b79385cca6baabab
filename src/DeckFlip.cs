/*
 * Stores each transform's starting local position, then places them. With the Lefty setting on,
 * each transform takes the next one's position, and the last wraps to the first; for example, with
 * three transforms 0 takes position 1, 1 takes 2 and 2 takes 0. Placement runs again whenever
 * Lefty changes.
 */
using UnityEngine;

public class DeckFlip : MonoBehaviour
{
    [SerializeField] private Transform[] transforms;
    private Vector3[] localPos;

    private void Start()
    {
        localPos = new Vector3[transforms.Length];
        for(int i = 0; i < transforms.Length; i++)
        {
            localPos[i] = transforms[i].localPosition;
        }
        Placement();
    }

    private void Placement()
    {
        for (int i = 0; i < transforms.Length; i++)
        {
            if (Settings.CheckSettingBool(Settings.Setting.Lefty))
            {
                transforms[i].localPosition = localPos[(i + 1) % localPos.Length];
            }
            else
            {
                transforms[i].localPosition = localPos[i];
            }
        }
    }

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
        if(s == Settings.Setting.Lefty)
        {
            Placement();
        }
    }
}
