/*
 * Times named sections with one Stopwatch per name. StartProfiling registers the name, and
 * StopProfiling reads its elapsed seconds and forgets it, so a name must be stopped before it can
 * be started again.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace FennoDor.Core.Utils
{
    public class TimeProfiler
    {
        private readonly Dictionary<string, Stopwatch> _profilingTimerDict = new Dictionary<string, Stopwatch>();

        public void StartProfiling(string nameStr)
        {
            if (string.IsNullOrEmpty(nameStr))
            {
                return;
            }

            Stopwatch newStopWatch = Stopwatch.StartNew();
            // Dictionary.Add throws ArgumentException if this name is already being timed.
            _profilingTimerDict.Add(nameStr, newStopWatch);
        }

        public double StopProfiling(string nameStr)
        {
            if(string.IsNullOrEmpty(nameStr))
            {
                return  0f;
            }

            Stopwatch profilingTimer = null;

            // Unknown or empty names return 0 rather than raising an error.
            if (_profilingTimerDict.TryGetValue(nameStr, out profilingTimer))
            {
                _profilingTimerDict.Remove(nameStr);

                return profilingTimer.Elapsed.TotalSeconds;
            }

            else return 0f;
        }

        public void Reset()
        {
            _profilingTimerDict.Clear();
        }
    }
}
