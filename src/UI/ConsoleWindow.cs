using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Logger = EyeSim.Logging.Logger;

namespace EyeSim.UI
{
    /// <summary>
    /// Shows the Logger's output, warnings and errors in their colours. Lines are collected from the
    /// start of the run, so the console also shows what was logged before it was first opened.
    /// </summary>
    public class ConsoleWindow : Window
    {
        private const int MaxLines = 500;

        /// <summary>
        /// Logger events may come from other threads, so the buffer is locked; the text is built on
        /// the main thread in LateUpdate.
        /// </summary>
        private static readonly Queue<string> lines = new Queue<string>();
        private static int version;

        [SerializeField] private TMP_Text outputText;

        private int shownVersion = -1;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void CaptureLogger()
        {
            Logger.OnLogMessage += text => Add(text, null);
            Logger.OnVerboseMessage += text => Add(text, null);
            Logger.OnSuccessMessage += text => Add(text, Colors.Success);
            Logger.OnWarnMessage += text => Add(text, Colors.Warning);
            Logger.OnErrorMessage += text => Add(text, Colors.Error);
        }

        private static void Add(string text, Color? color)
        {
            // noparse keeps text such as "List<int>" from being read as a rich-text tag.
            string line = $"<noparse>{text}</noparse>";
            if (color.HasValue) line = $"<color=#{ColorUtility.ToHtmlStringRGB(color.Value)}>{line}</color>";

            lock (lines)
            {
                lines.Enqueue(line);
                if (lines.Count > MaxLines) lines.Dequeue();
                version++;
            }
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            lock (lines)
            {
                if (shownVersion == version) return;
                shownVersion = version;
                outputText.text = string.Join("\n", lines);
            }
        }
    }
}
