namespace WelbeVel.TimeTools
{
    /// <summary>
    /// Outcome of a time check; TimeSuccesfullChecked tells whether the current UTC time is known.
    /// </summary>
    public class HourCheckResult
    {
        public bool TimeSuccesfullChecked;

        public HourCheckResult(bool timeSuccesfullChecked)
        {
            TimeSuccesfullChecked = timeSuccesfullChecked;
        }
    }
}
