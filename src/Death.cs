/*
 * Runs a death sequence and then invokes a callback. Here the sequence completes at once, and
 * overrides of DoDeath can finish later by calling Complete.
 */
using UnityEngine;
using WelbeVel.Utility;
using WelbeVel.Audio;

public class Death : MonoBehaviour
{
    private System.Action callback;

    public void DoDeath(System.Action cb)
    {
        this.callback = cb;
        DoDeath();
    }

    protected virtual void DoDeath()
    {
        Complete();
    }

    protected virtual void Complete()
    {
        if (this.callback != null)
        {
            this.callback();
        }
        // Cleared after the call, so each DoDeath call runs its callback only once.
        this.callback = null;
    }
}
