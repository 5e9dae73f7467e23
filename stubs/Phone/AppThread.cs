// Part of the phone stand-in: the one thread that runs the app. Posted continuations, Forms'
// BeginInvokeOnMainThread, timer ticks and the console's commands all queue here.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace DriverApp.Stubs
{
    /// <summary>
    /// The base SynchronizationContext's Post hands work to the thread pool and its Send runs the
    /// work at once on the caller. Here Post queues work, in order, for this one background thread.
    /// Send makes the caller wait until that thread has run the work, and runs it inline when the
    /// caller is already on that thread.
    /// </summary>
    public class AppThread : SynchronizationContext, IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>, IDisposable
    {
        readonly List<IDisposable> mSubscriptions = new List<IDisposable>();
        readonly BlockingCollection<Action> mQueue = new BlockingCollection<Action>();
        readonly Thread mThread;
        int mRunning;
        int mHttpInFlight;
        long mLastWork = Stopwatch.GetTimestamp();

        public event Action<Exception> Failed;

        public AppThread()
        {
            mSubscriptions.Add(DiagnosticListener.AllListeners.Subscribe(this));
            mThread = new Thread(Loop) { IsBackground = true, Name = "app" };
            mThread.Start();
        }

        public bool IsAppThread => Thread.CurrentThread == mThread;

        public override void Post(SendOrPostCallback Callback, object State) => Enqueue(() => Callback(State));

        public override void Send(SendOrPostCallback Callback, object State) => Invoke(() => { Callback(State); return true; });

        /// <summary>
        /// After Dispose has completed adding, work is dropped without an error and never runs,
        /// where the base context would still run a later Post.
        /// </summary>
        public void Enqueue(Action Work)
        {
            lock (mQueue)
            {
                if (!mQueue.IsAddingCompleted)
                {
                    Interlocked.Increment(ref mRunning);
                    mQueue.Add(Work);
                }
            }
        }

        /// <summary>The app's process ends: nothing more runs on this thread.</summary>
        public void Dispose()
        {
            lock (mQueue)
            {
                mQueue.CompleteAdding();
            }
            lock (mSubscriptions)
            {
                mSubscriptions.ForEach(x => x.Dispose());
            }
        }

        /// <summary>Runs Work on the app thread and waits for its result.</summary>
        public T Invoke<T>(Func<T> Work)
        {
            if (IsAppThread)
            {
                return Work();
            }
            var lDone = new TaskCompletionSource<T>();
            Enqueue(() =>
            {
                try { lDone.SetResult(Work()); }
                catch (Exception lEx) { lDone.SetException(lEx); }
            });
            return lDone.Task.GetAwaiter().GetResult();
        }

        public void StartTimer(TimeSpan Interval, Func<bool> Callback)
        {
            Timer lTimer = null;
            lTimer = new Timer(_ => Enqueue(() =>
            {
                if (Callback())
                {
                    lTimer.Change(Interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    lTimer.Dispose();
                }
            }), null, Interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>Waits until nothing is queued or running (here or on its way from the pool) and no web request is out, for a moment.</summary>
        public void WaitIdle(int QuietMilliseconds = 150, int TimeoutSeconds = 30)
        {
            var lLimit = Stopwatch.StartNew();
            while (lLimit.Elapsed.TotalSeconds < TimeoutSeconds)
            {
                bool lQuiet = Volatile.Read(ref mRunning) == 0 && Volatile.Read(ref mHttpInFlight) == 0 && ThreadPool.PendingWorkItemCount == 0 &&
                    Stopwatch.GetElapsedTime(Interlocked.Read(ref mLastWork)).TotalMilliseconds >= QuietMilliseconds;
                if (lQuiet)
                {
                    return;
                }
                Thread.Sleep(20);
            }
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (Action lWork in mQueue.GetConsumingEnumerable())
            {
                if (mQueue.IsAddingCompleted)
                {
                    break;
                }
                try
                {
                    lWork();
                }
                catch (Exception lEx)
                {
                    Failed?.Invoke(lEx);
                }
                finally
                {
                    Interlocked.Exchange(ref mLastWork, Stopwatch.GetTimestamp());
                    Interlocked.Decrement(ref mRunning);
                }
            }
        }

        // Web requests in flight, counted from the framework's own HTTP diagnostics.
        public void OnNext(DiagnosticListener Listener)
        {
            if (Listener.Name == "HttpHandlerDiagnosticListener")
            {
                lock (mSubscriptions)
                {
                    mSubscriptions.Add(Listener.Subscribe(this, (Name, _, _) => Name.StartsWith("System.Net.Http.HttpRequestOut")));
                }
            }
        }

        public void OnNext(KeyValuePair<string, object> Event)
        {
            if (Event.Key == "System.Net.Http.HttpRequestOut.Start")
            {
                Interlocked.Increment(ref mHttpInFlight);
            }
            else if (Event.Key == "System.Net.Http.HttpRequestOut.Stop")
            {
                Interlocked.Decrement(ref mHttpInFlight);
                Interlocked.Exchange(ref mLastWork, Stopwatch.GetTimestamp());
            }
        }

        public void OnCompleted() { }

        public void OnError(Exception Error) { }
    }
}
