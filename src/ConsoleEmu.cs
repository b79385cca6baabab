/*
 * Imitates a typing console on a TextMeshPro text. Output and typed keys both feed inputBuffer, a
 * queue of text pieces that read prints one piece every 0.05 s. RequestInput starts catchKeys,
 * which waits for pending text to print, shows a prompt, raises OnInputReady, then records key
 * releases into both the queue and commandBuffer until Return. exec reports the stored code and
 * the command through OnInputReceived and ends the capture, so at most one capture runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ConsoleEmu : MonoBehaviour
{
    public delegate void InputReadyHandler(string code);
    public event InputReadyHandler OnInputReady;
    public delegate void InputReceivedHandler(string code, string v);
    public event InputReceivedHandler OnInputReceived;

    private TMP_Text display;
    private Coroutine cr_keys, cr_read;
    private List<string> inputBuffer; 
    private string commandBuffer; 
    private string inputCode;

    public void Output(string v)
    {
        // The blank-line prefix is a single queue entry, so it prints in one step before the
        // characters.
        inputBuffer.Add("\n\n");
        foreach (char c in v.ToCharArray())
        {
            inputBuffer.Add(c.ToString());
        }
    }

    void Awake()
    {
        display = GetComponent<TMP_Text>();
        inputBuffer = new List<string>();
        commandBuffer = string.Empty;
        display.text = string.Empty;
    }

    private void Start()
    {
        cr_read = StartCoroutine(read());
    }

    private IEnumerator read()
    {
        while (true)
        {
            // One entry per 0.05 s gives the typing effect; an empty queue is polled every frame.
            if (inputBuffer.Count > 0) {//is typing
                display.text += inputBuffer[0];
                inputBuffer.RemoveAt(0); 
                yield return new WaitForSeconds(0.05f);
            }
            yield return null;
        }
    }

    internal void RequestInput(string code)
    {
        inputCode = code;
        // If a capture is already running it keeps going and only the code reported with its
        // result changes.
        if (cr_keys == null)
        {
            cr_keys = StartCoroutine(catchKeys());
        }
    }

    private IEnumerator catchKeys()
    {
        // Waits until queued output has printed so the prompt follows it.
        while (inputBuffer.Count > 0) {
            yield return new WaitForSeconds(0.1f);
         }
        yield return new WaitForSeconds(0.25f);

        inputBuffer.Add("\n\n> ");

        if (OnInputReady != null)
        {
            OnInputReady(inputCode);
        }

        while (true)
        {
            // Keys count on release; letters are always upper case because Shift is never read.
            if (Input.GetKeyUp(KeyCode.Alpha0)) keyCaught("0");
            if (Input.GetKeyUp(KeyCode.Alpha1)) keyCaught("1");
            if (Input.GetKeyUp(KeyCode.Alpha2)) keyCaught("2");
            if (Input.GetKeyUp(KeyCode.Alpha3)) keyCaught("3");
            if (Input.GetKeyUp(KeyCode.Alpha4)) keyCaught("4");
            if (Input.GetKeyUp(KeyCode.Alpha5)) keyCaught("5");
            if (Input.GetKeyUp(KeyCode.Alpha6)) keyCaught("6");
            if (Input.GetKeyUp(KeyCode.Alpha7)) keyCaught("7");
            if (Input.GetKeyUp(KeyCode.Alpha8)) keyCaught("8");
            if (Input.GetKeyUp(KeyCode.Alpha9)) keyCaught("9");
            if (Input.GetKeyUp(KeyCode.A)) keyCaught("A");
            if (Input.GetKeyUp(KeyCode.B)) keyCaught("B");
            if (Input.GetKeyUp(KeyCode.C)) keyCaught("C");
            if (Input.GetKeyUp(KeyCode.D)) keyCaught("D");
            if (Input.GetKeyUp(KeyCode.E)) keyCaught("E");
            if (Input.GetKeyUp(KeyCode.F)) keyCaught("F");
            if (Input.GetKeyUp(KeyCode.G)) keyCaught("G");
            if (Input.GetKeyUp(KeyCode.H)) keyCaught("H");
            if (Input.GetKeyUp(KeyCode.I)) keyCaught("I");
            if (Input.GetKeyUp(KeyCode.J)) keyCaught("J");
            if (Input.GetKeyUp(KeyCode.K)) keyCaught("K");
            if (Input.GetKeyUp(KeyCode.L)) keyCaught("L");
            if (Input.GetKeyUp(KeyCode.M)) keyCaught("M");
            if (Input.GetKeyUp(KeyCode.N)) keyCaught("N");
            if (Input.GetKeyUp(KeyCode.O)) keyCaught("O");
            if (Input.GetKeyUp(KeyCode.P)) keyCaught("P");
            if (Input.GetKeyUp(KeyCode.Q)) keyCaught("Q");
            if (Input.GetKeyUp(KeyCode.R)) keyCaught("R");
            if (Input.GetKeyUp(KeyCode.S)) keyCaught("S");
            if (Input.GetKeyUp(KeyCode.T)) keyCaught("T");
            if (Input.GetKeyUp(KeyCode.U)) keyCaught("U");
            if (Input.GetKeyUp(KeyCode.V)) keyCaught("V");
            if (Input.GetKeyUp(KeyCode.W)) keyCaught("W");
            if (Input.GetKeyUp(KeyCode.X)) keyCaught("X");
            if (Input.GetKeyUp(KeyCode.Y)) keyCaught("Y");
            if (Input.GetKeyUp(KeyCode.Z)) keyCaught("Z");
            if (Input.GetKeyUp(KeyCode.Space)) keyCaught(" ");
            if (Input.GetKeyUp(KeyCode.Backspace))
            {
                // Erases the last entry still queued if any, otherwise the last character already
                // shown; nothing happens when no command text has been typed.
                if(commandBuffer.Length > 0) { 
                    commandBuffer = commandBuffer.Substring(0, commandBuffer.Length - 1);
                    if(inputBuffer.Count > 0)
                    {
                        inputBuffer.RemoveAt(inputBuffer.Count - 1);
                    } else
                    {
                        display.text = display.text.Substring(0, display.text.Length - 1);

                    }
                }
            }

            if (Input.GetKeyUp(KeyCode.Return))
            {
                // Lets the echoed command finish printing before it is run.
                while(inputBuffer.Count > 0)
                {
                    yield return null; 
                }

                exec();
            }

            yield return null; 
        }
    }

    private void exec()
    {
        // Clearing cr_keys before raising OnInputReceived lets a handler call RequestInput to
        // start a fresh capture; commandBuffer is emptied afterwards.
        StopCoroutine(cr_keys);
        cr_keys = null;

        if (OnInputReceived != null)
        {
            OnInputReceived(inputCode, commandBuffer);
        }
        print("code= /" + inputCode + "/ cmd= /" + commandBuffer + "/");

        commandBuffer = string.Empty;
    }

    private void keyCaught(string v)
    {
        inputBuffer.Add(v);
        commandBuffer += v;
    }
}
