namespace FennoDor.Core.Utils
{
    /// <summary>
    /// The framework's log entry point. It forwards every message to the UnityLogger it holds,
    /// and can be used from any thread.
    /// </summary>
    public class DebugManager
    {
        private static readonly DebugManager _instance = new DebugManager();

        private readonly DebugLogger _logger;

        private DebugManager()
        {
            _logger = new UnityLogger();
            _logger.Init();
        }

        /// <summary>
        /// Gives the one DebugManager.
        /// </summary>
        public static DebugManager GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Logs a message in the Default category.
        /// </summary>
        public void Log(string message)
        {
            _logger.Log(OutputTypes.Log, OutputCategory.Default, message);
        }

        /// <summary>
        /// Logs a warning in the Default category.
        /// </summary>
        public void LogWarning(string message)
        {
            _logger.Log(OutputTypes.Warning, OutputCategory.Default, message);
        }

        /// <summary>
        /// Logs an error in the Default category.
        /// </summary>
        public void LogError(string message)
        {
            _logger.Log(OutputTypes.Error, OutputCategory.Default, message);
        }

        /// <summary>
        /// Logs a formatted message in the given category.
        /// </summary>
        public void LogFormat(OutputCategory category, string format, params object[] args)
        {
            _logger.Log(OutputTypes.Log, category, string.Format(format, args));
        }

        /// <summary>
        /// Logs a formatted warning in the given category.
        /// </summary>
        public void LogWarningFormat(OutputCategory category, string format, params object[] args)
        {
            _logger.Log(OutputTypes.Warning, category, string.Format(format, args));
        }

        /// <summary>
        /// Logs a formatted error in the given category.
        /// </summary>
        public void LogErrorFormat(OutputCategory category, string format, params object[] args)
        {
            _logger.Log(OutputTypes.Error, category, string.Format(format, args));
        }
    }
}
