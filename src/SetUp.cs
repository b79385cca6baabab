/*
 * Runs a first-time setup dialogue through a console emulator. Start walks the serialized steps:
 * it prints each prompt, requests input tagged with the step's code, then polls `waiting` once per
 * frame. The console's input-received callback moves `step` forward, moves it back or leaves it
 * alone, then clears `waiting` so the loop prompts again. Setting steps hand off to a coroutine
 * that stores the yes/no answer, may play a camera glitch, and clears the flag only once it has
 * finished. When the steps run out, the first-time setting is stored, options are saved and the
 * "Main" scene loads asynchronously.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SetUp : MonoBehaviour
{
    private CGACamera cam;
    private ConsoleEmu console;
    private Navigator navigator;
    /// <summary>
    /// Index into steps, shared by the Start loop and both input handlers; a "N" reply on a name
    /// confirmation moves it back one.
    /// </summary>
    private int step;
    [SerializeField] private GameObject TestPattern;
    [SerializeField] private SetUpStep[] steps;
    /// <summary>
    /// Start spins while this is true, so each handler must clear it or the dialogue stalls on the
    /// current step.
    /// </summary>
    private bool waiting;
    public static event Audio.TTSRequestHandler OnTTS;

    [Serializable]
    public class SetUpStep
    {
        public enum SetUpStepCode
        {
            NAME,
            NAME_CONF,
            SETTING,
            PALETTE,
            DONE
        }
        public SetUpStepCode Code;
        public string Prompt;
        public string TTSPrompt;
        public Settings.Setting Setting;
    }
    private void Awake()
    {
        cam = Camera.main.GetComponent<CGACamera>();
        console = GetComponent<ConsoleEmu>();
        navigator = GetComponent<Navigator>();
    }
    private void OnEnable()
    {
        console.OnInputReceived += Console_OnInputReceived;
        console.OnInputReady += Console_OnInputReady;
    }

    private void Console_OnInputReady(string code)
    {
        // The test pattern shows only while a PALETTE step waits for input; any reply hides it
        // again.
        TestPattern.SetActive(steps[step].Code == SetUpStep.SetUpStepCode.PALETTE);
        // The step's TTS text gets the stored player name as its {0} argument, matching how Prompt
        // formats the printed text.
        if (OnTTS != null)
            OnTTS(string.Format(steps[step].TTSPrompt, Settings.CheckString(Settings.StringSetting.PlayerName)));
    }

    private void OnDisable()
    {
        console.OnInputReceived -= Console_OnInputReceived;
        console.OnInputReady -= Console_OnInputReady;
    }

    private void Console_OnInputReceived(string code, string v)
    {
        TestPattern.SetActive(false);
        // The code is the enum name passed to RequestInput, so SETTING steps match no case and
        // reach the default branch.
        switch (code)
        {
            case "NAME":
                Settings.SetString(Settings.StringSetting.PlayerName, v);
                step++;
                waiting = false;
                break;
            case "NAME_CONF":
                // Only the first character is checked, and case-sensitively: "Yes" advances, while
                // "yes" or an empty reply falls to the last branch.
                if (v.Length > 0 && v.Substring(0, 1) == "Y")
                {
                    console.Output("Great!");
                    step++;
                    waiting = false;
                }
                else if (v.Length > 0 && v.Substring(0, 1) == "N")
                {
                    console.Output("Sorry!");
                    // Moving back one step re-asks the previous step, which is the name entry when
                    // NAME_CONF follows NAME.
                    step--;
                    waiting = false;
                }
                else
                {
                    // The step is left unchanged, so Start shows the same prompt again.
                    waiting = false;
                }
                break;
            case "PALETTE":
            case "DONE":
                step++;
                waiting = false;
                break;
            default:
                // The flag is not cleared here; HandleSetting clears it, so Start cannot re-prompt
                // during the glitch or the pause.
                StartCoroutine(HandleSetting(steps[step].Setting, v));
                break;
        }
    }
    /// <summary>
    /// Stores Y as true and N as false for the given setting, then waits a third of a second before
    /// advancing; any other reply repeats the step.
    /// </summary>
    private IEnumerator HandleSetting(Settings.Setting s, string v)
    {
        if (v.Length > 0 && v.Substring(0, 1) == "Y")
        {
            Settings.SetSetting(s, true);
            // Flashing is read after the store, so answering Y on the Flashing step itself plays
            // the glitch.
            if (Settings.CheckSettingBool(Settings.Setting.Flashing))
                yield return Glitch();
            console.Output("Got it!");
            yield return new WaitForSeconds(1.0f/3.0f);
            step++;
            waiting = false;
        }
        else if (v.Length > 0 && v.Substring(0, 1) == "N")
        {
            Settings.SetSetting(s, false);
            if (Settings.CheckSettingBool(Settings.Setting.Flashing))
                yield return Glitch();
            console.Output("No problem!");
            yield return new WaitForSeconds(1.0f / 3.0f);
            step++;
            waiting = false;
        }
        else
        {
            waiting = false;
        }
        yield return null;
    }
    private IEnumerator Start()
    {
        yield return null;
        console.Output("Welcome to the Super Radical Solitare First Time Setup!");
        while (step < steps.Length)
        {
            // The loop condition keeps step in range, so Prompt returns true here.
            waiting = Prompt();
            while (waiting)
                yield return null;
        }
        // Setting FirstTime to true and saving the options records that setup has been completed.
        Settings.SetSetting(Settings.Setting.FirstTime, true);
        Settings.SaveOptions();
        var ao = SceneManager.LoadSceneAsync("Main");
        while (!ao.isDone)
        {
            yield return null;
        }
    }
    private bool Prompt()
    {
        if (step < steps.Length)
        {
            console.Output(string.Format(steps[step].Prompt, Settings.CheckString(Settings.StringSetting.PlayerName)));
            console.RequestInput(steps[step].Code.ToString());
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// For two thirds of a second the camera stops clearing and shifts at speed 40, with a random
    /// resolution offset each frame while Flashing is on; afterwards it restores solid clearing, a
    /// unit offset and zero shift.
    /// </summary>
    private IEnumerator Glitch()
    {
        cam.UnityCamera.clearFlags = CameraClearFlags.Nothing;
        cam.ShiftSpeed = 40;
        float duration = 2.0f / 3.0f;
        float t = 0;
        while (t < duration)
        {
            if (Settings.CheckSettingBool(Settings.Setting.Flashing))
                cam.rezAdjust = UnityEngine.Random.insideUnitCircle;
            yield return null;
            t += Time.deltaTime;
        }
        cam.UnityCamera.clearFlags = CameraClearFlags.SolidColor;
        cam.rezAdjust = Vector2.one;
        cam.ShiftSpeed = 0;

    }
}
