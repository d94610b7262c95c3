/*
 * Captures the engine console to check how log calls are written. Every DebugManager form, plain
 * or formatted, prints "[Category] message", with "Warning: " or "Error: " in front for those
 * levels. Calls without a category use Default. UnityLogger prints only Log, Warning and Error
 * types.
 */
using FennoDor.Core.Utils;
using Xunit;

namespace FennoDor.Tests
{
    /// <summary>
    /// Job 19: Logging (DebugManager through UnityLogger to the engine's Debug).
    /// </summary>
    public class LoggingTests : EngineTest
    {
        [Fact]
        public void EveryFormReachesTheConsoleWithItsLevelAndCategory()
        {
            var log = DebugManager.GetInstance();
            string console = CaptureConsole(() =>
            {
                log.Log("plain");
                log.LogWarning("careful");
                log.LogError("broken");
                log.LogFormat(OutputCategory.UISystem, "{0} opened {1}", "shop", 2);
                log.LogWarningFormat(OutputCategory.AssetManagement, "{0} missing", "bundle");
                log.LogErrorFormat(OutputCategory.Battle, "hp {0}", -1);
            });

            // The trailing empty string comes from the newline after the last message when the
            // captured text is split.
            Assert.Equal(new[]
            {
                "[Default] plain",
                "Warning: [Default] careful",
                "Error: [Default] broken",
                "[UISystem] shop opened 2",
                "Warning: [AssetManagement] bundle missing",
                "Error: [Battle] hp -1",
                ""
            }, console.Replace("\r", "").Split('\n'));
        }

        [Fact]
        public void LoggerWritesOnlyTheThreeLevels()
        {
            // Init runs before any message is written.
            var logger = new UnityLogger();
            logger.Init();
            string console = CaptureConsole(() =>
            {
                // None and All are not one of the three levels, so neither line is printed.
                logger.Log(OutputTypes.None, OutputCategory.Dialog, "none");
                logger.Log(OutputTypes.All, OutputCategory.Dialog, "all");
                logger.Log(OutputTypes.Warning, OutputCategory.Dialog, "shown");
            });

            Assert.Equal("Warning: [Dialog] shown", console.Trim());
        }
    }
}
