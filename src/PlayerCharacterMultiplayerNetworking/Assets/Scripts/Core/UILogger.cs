/*
 * Mirrors Unity's log output into a TextMeshPro label. OnEnable and OnDisable attach HandleLog to
 * Application.logMessageReceived. HandleLog adds each message to logBuilder with a timestamp and a
 * colour for its severity, trims the buffer to the newest maxLines lines, and caches the result in
 * pendingText. Update copies pendingText into the label only when it differs, and ClearLog empties
 * both buffers and the label.
 */
using TMPro;
using UnityEngine;
using System.Text;
using System;

public class UILogger : MonoBehaviour
{
    [Header("UI Elements")]
    public TMP_Text logText;
    /// <summary>
    /// Upper bound on lines kept; older lines are discarded first.
    /// </summary>
    public int maxLines = 50;

    /// <summary>
    /// Running log content; pendingText is the snapshot Update shows.
    /// </summary>
    private StringBuilder logBuilder = new StringBuilder();
    private string pendingText = "";

    // Subscribe to log event
    void OnEnable()
    {
        Application.logMessageReceived += HandleLog;
    }
    void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;
    }

    // Local method, callback from Debug.Log
    private void HandleLog(string logString, string stackTrace, LogType type)
    {
        // Uses local time at 24-hour resolution in seconds, for example "14:05:09".
        string timestamp = DateTime.Now.ToString("HH:mm:ss");
        // Color tag
        if (type == LogType.Error || type == LogType.Exception)
            logBuilder.AppendLine($"<color=red>[{timestamp}] {logString}</color>");
        else if (type == LogType.Warning)
            logBuilder.AppendLine($"<color=yellow>[{timestamp}] {logString}</color>");
        else
            logBuilder.AppendLine($"[{timestamp}] {logString}");
        // Limit max lines
        string[] lines = logBuilder.ToString().TrimEnd('\n').Split('\n');
        // Example: with maxLines 50 and 52 stored lines, the loop starts at index 2, so the two
        // oldest lines are dropped and the newest 50 are kept.
        if (lines.Length > maxLines)
        {
            // Rebuilds the buffer from the kept lines rather than removing from its front.
            logBuilder.Clear();
            for (int i = lines.Length - maxLines; i < lines.Length; i++)
                logBuilder.AppendLine(lines[i]);
        }

        // Caching a string keeps label writes out of the callback and limits them to Update.
        pendingText = logBuilder.ToString();
    }

    /// <summary>
    /// The comparison skips assigning the label on frames with no new log text.
    /// </summary>
    void Update()
    {
        // Push to UI on Main thread
        if (logText != null && logText.text != pendingText)
        {
            logText.text = pendingText;
        }
    }

    /// <summary>
    /// Resets the stored buffer as well as the label, so the next message starts a fresh log.
    /// </summary>
    public void ClearLog()
    {
        logBuilder.Clear();
        pendingText = "";
        if (logText != null)
            logText.text = "";
    }
}
