/*
 * A Unity component whose per-frame Update does nothing.
 */
using UnityEngine;

namespace DestructionDerby.SpinTheWheel
{
    public class DailySpinTheWheelReward : MonoBehaviour
    {
        public void Update()
        {

        }
    }
}
