/*
 * Runs actions on Unity's main thread: any thread queues an action through executeOnMainThread,
 * and each Update call drains the static queue that every AdHandler instance shares.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AudienceNetwork
{
    public class AdHandler : MonoBehaviour
    {
        private static readonly Queue<Action> executeOnMainThreadQueue = new Queue<Action>();

        public void executeOnMainThread (Action action) {
            lock (executeOnMainThreadQueue) {
                executeOnMainThreadQueue.Enqueue(action);
            }
        }

        public void Update ()
        {
            while (true) {
                Action action;
                lock (executeOnMainThreadQueue) {
                    if (executeOnMainThreadQueue.Count == 0) {
                        break;
                    }
                    action = executeOnMainThreadQueue.Dequeue();
                }
                // The action is invoked outside the lock, so it may queue further actions, and
                // this loop runs those in the same frame.
                action.Invoke();
            }
        }

        public void removeFromParent ()
        {
            Destroy(this);
        }
    }
}
