using UnityEngine;

namespace WelbeVel.TimeHelper
{
    /// <summary>
    /// Inspector only: which parts of a TimeInfo are shown.
    /// </summary>
    public class DisplayTimeAttribute : PropertyAttribute
    {
        public readonly bool Days;
        public readonly bool Hours;
        public readonly bool Minutes;
        public readonly bool Seconds;

        public DisplayTimeAttribute(bool days, bool hours, bool minutes, bool seconds)
        {
            Days = days;
            Hours = hours;
            Minutes = minutes;
            Seconds = seconds;
        }
    }
}
