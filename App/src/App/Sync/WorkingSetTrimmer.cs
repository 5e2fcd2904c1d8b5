/*
 * Runs a background loop that forces a full garbage collection and then sets the process working
 * set limits to 1 MB minimum and 2 MB maximum. The constructor creates the thread and Start begins
 * it. Stop, which Dispose also calls, aborts the thread and drops the reference. Between passes
 * the loop sleeps for the interval in milliseconds.
 */
using System;
using static Kiss.Events.SyncDataBroker;
using Kiss.Plugin;
using Kiss.Utils;
using Kiss;

namespace App.Sync {
    class WorkingSetTrimmer : IDisposable {
        private System.Threading.Thread thread;
        private int _timeinterval = 1000;

        public WorkingSetTrimmer(int timeinterval) {
            SetTimeInterval(timeinterval);
            _timeinterval = timeinterval;
            thread = new System.Threading.Thread(Work);
        }

        private static void SetTimeInterval(int value) {

        }

        public void Dispose() {
            Stop();
        }

        private void Work() {
            try {
                System.Diagnostics.Process process = System.Diagnostics.Process.GetCurrentProcess();
                while (true) {
                    GC.GetTotalMemory(true);    // to force garbage collection.
                    try {
                        // Errors from setting the limits are ignored so the loop keeps running;
                        // 1024 * 1024 is 1,048,576 bytes and twice that is 2,097,152.
                        process.MinWorkingSet = new IntPtr(1024 * 1024);
                        process.MaxWorkingSet = new IntPtr(1024 * 1024 * 2);
                    } catch (System.Threading.ThreadAbortException) {
                        System.Threading.Thread.ResetAbort();
                        return;
                    } catch (Exception) {
                    }
                    // The interval is read on every pass, so SetInterval takes effect after the
                    // current sleep ends.
                    System.Threading.Thread.Sleep(_timeinterval);
                }
            } catch (System.Threading.ThreadAbortException) {
                System.Threading.Thread.ResetAbort();
            } catch (Exception) {
            }
        }

        public void Start() {
            thread.Start();
        }

        public void Stop() {
            // After the first Stop the field is null, so a second Stop or Dispose does nothing.
            if (thread != null) {
                thread.Abort();
                thread = null;
            }
        }

        public int GetInterval() {
            return _timeinterval;
        }

        public void SetInterval(int value) {
            SetTimeInterval(value);
            _timeinterval = value;
        }

    }
}
