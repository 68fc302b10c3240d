using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AlleTo.DebugConsole
{
    /// <summary>
    /// Base of the in-game debug console: keeps the log's last lines, and Activate shows them on a
    /// canvas of its own (or hides it again); a subclass decides when Activate is called.
    /// </summary>
    public class DebugConsole : MonoBehaviour
    {
        [SerializeField] private int maxLines = 20;

        private readonly List<string> lines = new List<string>();
        private GameObject console;
        private Text logText;

        protected virtual void Awake()
        {
            // The console outlives the scene it was placed in, as the log it keeps does.
            DontDestroyOnLoad(gameObject);
            Application.logMessageReceived += OnLogMessageReceived;
        }

        protected virtual void OnDestroy()
        {
            Application.logMessageReceived -= OnLogMessageReceived;
        }

        /// <summary>
        /// The oldest line goes once maxLines are kept; an open console shows the new line at once.
        /// </summary>
        private void OnLogMessageReceived(string condition, string stackTrace, LogType type)
        {
            lines.Add(type == LogType.Log ? condition : type + ": " + condition);
            if (lines.Count > maxLines)
            {
                lines.RemoveAt(0);
            }
            if (logText != null)
            {
                logText.text = string.Join("\n", lines);
            }
        }

        /// <summary>
        /// Opens the console on the log's last lines, or closes it when it is open. Its canvas is
        /// made the first time.
        /// </summary>
        protected void Activate()
        {
            if (console == null)
            {
                console = new GameObject("Console", typeof(RectTransform), typeof(Canvas));
                console.transform.SetParent(transform, false);
                GameObject log = new GameObject("Log", typeof(RectTransform), typeof(Text));
                log.transform.SetParent(console.transform, false);
                logText = log.GetComponent<Text>();
                console.SetActive(false);
            }
            logText.text = string.Join("\n", lines);
            console.SetActive(!console.activeSelf);
        }
    }
}
