// Part of the Android stand-in: the phone's main (UI) thread, a looper with a queue of work.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Android.StandIn
{
    /// <summary>
    /// One thread runs every piece of UI work in the order it was posted; it is also the
    /// SynchronizationContext there, so awaits in UI code come back to it.
    /// </summary>
    sealed class MainThread : SynchronizationContext
    {
        readonly object gate = new object();
        readonly Queue<Action> queue = new Queue<Action>();
        readonly Action<Exception> crash;
        readonly Thread thread;
        bool working;
        bool stopped;

        public MainThread(Action<Exception> crash)
        {
            this.crash = crash;
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        /// <summary>True when nothing runs and nothing waits in the queue.</summary>
        public bool IsIdle
        {
            get { lock (gate) return stopped || (!working && queue.Count == 0); }
        }

        public bool IsStopped
        {
            get { lock (gate) return stopped; }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Enqueue(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            Invoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        /// <summary>Queues the work; after the thread stopped it is dropped, as in a dead process.</summary>
        public void Enqueue(Action action)
        {
            lock (gate)
            {
                if (stopped)
                    return;
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs the function on the main thread and waits for it; its exception comes back here.</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrent)
                return func();
            T result = default;
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(() =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                while (!done.Wait(50))
                {
                    if (IsStopped)
                        throw new InvalidOperationException("The app is not running.");
                }
            }
            error?.Throw();
            return result;
        }

        public void Invoke(Action action)
        {
            Invoke(() => { action(); return true; });
        }

        /// <summary>Ends the loop after the work that runs now; what is queued is dropped.</summary>
        public void Stop()
        {
            lock (gate)
            {
                stopped = true;
                queue.Clear();
                Monitor.PulseAll(gate);
            }
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action action;
                lock (gate)
                {
                    working = false;
                    while (queue.Count == 0 && !stopped)
                        Monitor.Wait(gate);
                    if (stopped)
                        return;
                    action = queue.Dequeue();
                    working = true;
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    crash(e);
                }
            }
        }
    }
}
