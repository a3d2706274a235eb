/*
 * Polls two keys, records each press (positive code) and release (negative code) in Sequence, and
 * raises Intercepted when the latest entries match keys. When both keys are up, any recorded
 * entries are cleared. A match clears Sequence and posts the event through the AsyncOperation made
 * in the constructor. Handlers therefore run on the synchronization context that was current when
 * the object was built.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

namespace dict
{
    class KeyIntercept
    {
        const int k1 = 17;
        const int k2 = 67;
        /// <summary>
        /// This is the pattern to match: k1 pressed, then k2 pressed, released, pressed and
        /// released. k1 must stay down throughout, because releasing both keys resets Sequence
        /// before the check.
        /// </summary>
        int[] keys = { k1, k2, -k2, k2, -k2 };

        System.EventHandler intercepted;

        public event System.EventHandler Intercepted
        {
            // Synchronized accessors lock on this instance while handlers are added or removed.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.intercepted += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.intercepted -= value; }
        }
        
        protected void OnIntercepted(System.EventArgs e)
        {
            SendOrPostCallback callback = delegate(object state)
            {
                EventArgs events = (EventArgs)state;
                EventHandler temp = this.intercepted;
                if (temp != null)
                    temp(this, events);
            };
            AsyncOperation.Post(callback, e);
        }

        System.ComponentModel.AsyncOperation AsyncOperation;
        List<int> Sequence;
        bool statek1;
        bool statek2;

        public KeyIntercept()
        {
            // This captures the current SynchronizationContext, so the object should be
            // constructed on the UI thread for handlers to run there.
            AsyncOperation = AsyncOperationManager.CreateOperation(null);
            Sequence = new List<int>(10);
            statek1 = false;
            statek2 = false;
        }

        public void TryIntercept()
        {
            int n;
            bool b;
            n = this.Sequence.Count;
            // Only changes between calls are seen: a press and release that both fall inside one
            // polling interval leave no entry.
            b = winapi.GetAsyncKeyState(k1) != 0;
            if (this.statek1 != b)
            {
                if (b) Sequence.Add(KeyIntercept.k1); else Sequence.Add(-KeyIntercept.k1);
                this.statek1 = b;
            }
            b = winapi.GetAsyncKeyState(k2) != 0;
            if (this.statek2 != b)
            {
                if (b) Sequence.Add(KeyIntercept.k2); else Sequence.Add(-KeyIntercept.k2);
                this.statek2 = b;
            }
            
            // n is the count before this call, so the reset runs only once something was recorded
            // and both keys are now up.
            if ((n > 0)&& !(this.statek1 || this.statek2 ))
                { Sequence.Clear(); return; }

            // Check for Key sequence
            if (Sequence.Count >= keys.Length)
            {
                bool ok = true;

                for (int k = 0; k < keys.Length; k++)
                {
                    // This compares the last keys.Length entries with the pattern. Older entries
                    // before the tail are ignored.
                    if (Sequence[Sequence.Count - keys.Length + k] != keys[k])
                    {
                        ok = false;
                        break;
                    }
                }

                if (ok)
                {
                    Sequence.Clear();
                    OnIntercepted(System.EventArgs.Empty);
                }
            }
        }
    }
}
