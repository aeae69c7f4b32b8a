using UnityEngine;

namespace WelbeVel.TimeHelper
{
    /// <summary>
    /// Inspector only: which parts of a TimeInfo are shown.
    /// </summary>
    public class DisplayTimeAttribute : PropertyAttribute
    {
        public DisplayTimeAttribute(bool days, bool hours, bool minutes, bool seconds)
        {
        }
    }
}
