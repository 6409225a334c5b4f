using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InGameConsole : MonoBehaviour
{
    [Header("Keys/Requirements")]
    public KeyCode pauseConsoleKey;
    public bool requireCmd;

    [Header("Text Display")]
    public GameObject consoleObject;
    public TextMeshProUGUI consoleOutputText;

    public int maxCharactersDisplayed = 10000;
    public int scrollStepSize = 50;
    public ScrollRect scrollView;

    // Store the console output
    private StringBuilder consoleOutput = new StringBuilder();
    private StringWriter stringWriter;
    // The standard-output writer that every disable restores, opened once.
    private static TextWriter standardOutput;
    bool paused;

    [Header("Log Colors")]
    public Color normalColor = Color.white;
    public Color warningColor = Color.yellow;
    public Color errorColor = Color.red;

    [Header("Filter")]
    public List<string> dontDisplayIfContains;

    [Header("Debug")]
    [SerializeField] bool debugPrints;

    /// <summary>
    /// With no text component this returns before redirecting Console or subscribing, so nothing is
    /// captured; OnDisable still runs its teardown.
    /// </summary>
    void OnEnable()
    {
        // Ensure the TextMeshProUGUI reference is set
        if (consoleOutputText == null)
        {
            Debug.LogError("InGameConsole: TextMeshProUGUI component is not assigned.");
            return;
        }

        // Create a StringWriter to capture the console output
        stringWriter = new StringWriter(consoleOutput);

        // Set the console output to the StringWriter
        Console.SetOut(stringWriter);

        // Clear the existing text
        consoleOutputText.text = string.Empty;

        // Subscribe to the log message received event
        Application.logMessageReceived += HandleLog;

        if (debugPrints)
        {
            Debug.Log("Starting in-game console");
        }
    }

    void OnDisable()
    {
        // Unsubscribe from the log message received event
        Application.logMessageReceived -= HandleLog;

        // Reset the console output to default
        Console.SetOut(standardOutput ??= new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });

        // Dispose the StringWriter
        if (stringWriter != null)
        {
            stringWriter.Close();
            stringWriter = null;
        }
    }

    /// <summary>
    /// Everything buffered since the last frame is shown as one block under one timestamp, not one
    /// per message.
    /// </summary>
    void Update()
    {
        // Check if there's any content in the console output
        if (consoleOutput.Length > 0 && !paused)
        {
            // Append the console output to the TextMeshProUGUI
            string time = string.Format("{0:00}:{1:00}:{2:00}", DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            // Repeated string concatenation; cost grows with the displayed length, which
            // maxCharactersDisplayed bounds.
            consoleOutputText.text += string.Format("<i>[{0}]</i> {1}", time, consoleOutput);

            // Check if the text exceeds the limit and truncate it
            if (consoleOutputText.text.Length > maxCharactersDisplayed)
            {
                // Remove the characters from the beginning
                consoleOutputText.text = consoleOutputText.text.Substring(consoleOutputText.text.Length - maxCharactersDisplayed);
            }

            // Clear the console output
            consoleOutput.Length = 0;
        }

        // hotkeys for the scroll view
        if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.JoystickButton13))
        {
            scrollView.content.anchoredPosition += new Vector2(0, scrollStepSize);
        }
        else if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.JoystickButton12))
        {
            scrollView.content.anchoredPosition -= new Vector2(0, scrollStepSize);
        }

        // hotkeys for the scroll view
        if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.JoystickButton13))
        {
            scrollView.content.anchoredPosition += new Vector2(0, scrollStepSize * Time.deltaTime * 10f);
        }
        else if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.JoystickButton12))
        {
            scrollView.content.anchoredPosition -= new Vector2(0, scrollStepSize * Time.deltaTime * 10f);
        }
    }

    public void ToggleVisual()
    {
        consoleObject.SetActive(!consoleObject.activeSelf);
    }

    public void PauseUnPause()
    {
        paused = !paused;

        if (paused)
        {
            // Written straight to the text, bypassing the buffer, so it appears immediately and
            // without a timestamp.
            consoleOutputText.text += "_________ PAUSED _________\n";
        }
        else
        {
            consoleOutputText.text += "________ UNDPAUSED _______\n";
        }
    }

    /// <summary>
    /// Filters match either the message or the stack trace; an entry in the list that is an empty
    /// string hides every message.
    /// </summary>
    void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (!paused)
        {
            // Filter log messages based on the dontDisplayIfContains list
            foreach (string filter in dontDisplayIfContains)
            {
                if (logString.Contains(filter) || stackTrace.Contains(filter))
                {
                    return; // Skip displaying this log message
                }
            }

            // Determine the color based on the log type
            Color color;
            switch (type)
            {
                case LogType.Warning:
                    color = warningColor;
                    break;
                case LogType.Error:
                case LogType.Exception:
                    color = errorColor;
                    break;
                default:
                    color = normalColor;
                    break;
            }

            // Convert the color to a string
            string colorString = ColorUtility.ToHtmlStringRGB(color);

            // Append the log message with color formatting
            StringBuilder message = new StringBuilder();
            message.Append("<color=#" + colorString + ">");
            message.AppendLine(logString);
            // Stack traces are added only for warnings, errors and exceptions, inside the colour
            // tag.
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Warning)
            {
                message.AppendLine(stackTrace);
            }
            message.Append("</color>");

            consoleOutput.Append(message);

            // Jumps to the bottom on every accepted log, overriding any manual scrolling.
            scrollView.verticalNormalizedPosition = 0f;
        }
    }
}
