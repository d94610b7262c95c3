/*
 * Writes log messages to the Unity console, prefixing each with its category in brackets and
 * picking Log, LogWarning or LogError from the output type.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace FennoDor.Core.Utils
{
    public class UnityLogger:DebugLogger
    {
        private Thread _loggingThread;
        private readonly object _lock = new object();

        private readonly Queue<LogUnit> _logQ = new Queue<LogUnit>();

        private struct LogUnit
        {
            public OutputTypes OutputType;
            public string OutputText;
        }

        public override void Log(OutputTypes outputType, OutputCategory outputCat, string outputText)
        {
            // The console receives "[" plus the category's enum name, "] " and then the text.
            var msg = $"[{outputCat.ToString()}] {outputText}";
            LogInternal(outputType, msg);
        }

        private void LogInternal(OutputTypes outputType,string outputText)
        {
            // An OutputTypes value other than these three writes nothing.
            switch (outputType)
            {
                case OutputTypes.Log:
                    Debug.Log(outputText);
                    break;
                case OutputTypes.Warning:
                    Debug.LogWarning(outputText);
                    break;
                case OutputTypes.Error:
                    Debug.LogError(outputText);
                    break;
            }
        }

        protected override void OnInit()
        {
            // Only sets the flag; Log does not check it, so messages are written whether or not
            // Init has run.
            ConsoleInitialized = true;
        }

        protected override void OnUninit()
        {
        }
    }
}
