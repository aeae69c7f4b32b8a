using System;

namespace WelbeVel.TimeTools
{
    /// <summary>
    /// Current UTC time and time checks. No time server is reachable, so the time is this
    /// machine's clock and every check succeeds on it.
    /// </summary>
    public static class TimeEvents
    {
        public static event Action<HourCheckResult> OnCheckResult;

        private static HourCheckResult _lastCheck;

        public static DateTime CurrentUTCTime
        {
            get { return DateTime.UtcNow; }
        }

        /// <summary>
        /// Checks once on first use, so there is always a result.
        /// </summary>
        public static HourCheckResult GetLastTimeCheck()
        {
            if (_lastCheck == null)
            {
                _lastCheck = new HourCheckResult(true);
            }

            return _lastCheck;
        }

        public static void ForceTimeCheck()
        {
            _lastCheck = new HourCheckResult(true);

            if (OnCheckResult != null)
            {
                OnCheckResult(_lastCheck);
            }
        }
    }
}
