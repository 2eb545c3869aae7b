// Stand-in for Android: the main (UI) thread's looper. One thread runs the queue; everything that
// touches Xamarin.Forms objects runs there (BeginInvokeOnMainThread, timers, the animation ticker,
// the text screen's commands), and awaits made on it come back to it through its
// SynchronizationContext, as on Android's UI thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace AndroidStandIn
{
    public sealed class MainLooper
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly List<Timer> _timers = new List<Timer>();
        private readonly Thread _thread;
        private volatile bool _stopped;

        /// <summary>The looper of the app started last.</summary>
        public static MainLooper Current { get; private set; }

        /// <summary>Called with each exception that escapes work on the main thread (on Android, a crash).</summary>
        public event Action<Exception> UnhandledException;

        public MainLooper()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            Current = this;
            _thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == _thread;

        public bool IsStopped => _stopped;

        public void Post(Action action)
        {
            if (_stopped) return;
            try { _queue.Add(action); }
            catch (InvalidOperationException) { }
        }

        /// <summary>Runs the function on the main thread and waits for its result.</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsMainThread) return func();
            if (_stopped) throw new InvalidOperationException("The app has stopped.");
            var done = new ManualResetEventSlim();
            T result = default;
            Exception error = null;
            Post(() =>
            {
                try { result = func(); }
                catch (Exception ex) { error = ex; }
                finally { done.Set(); }
            });
            while (!done.Wait(100))
            {
                if (_stopped) throw new InvalidOperationException("The app has stopped.");
            }
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public void Invoke(Action action) => Invoke(() => { action(); return true; });

        /// <summary>Device.StartTimer: calls back on the main thread every interval while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(() =>
            {
                bool again;
                try { again = callback(); }
                catch { Forget(timer); throw; }
                if (again && !_stopped) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else Forget(timer);
            }));
            lock (_timers) _timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        private void Forget(Timer timer)
        {
            lock (_timers) _timers.Remove(timer);
            timer.Dispose();
        }

        public void Stop()
        {
            _stopped = true;
            lock (_timers)
            {
                foreach (var t in _timers) t.Dispose();
                _timers.Clear();
            }
            _queue.CompleteAdding();
        }

        private void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperContext(this));
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                if (_stopped) break;
                try { action(); }
                catch (Exception ex) { UnhandledException?.Invoke(ex); }
            }
        }

        private sealed class LooperContext : SynchronizationContext
        {
            private readonly MainLooper _looper;
            public LooperContext(MainLooper looper) => _looper = looper;
            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => _looper.Invoke(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
