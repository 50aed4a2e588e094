// Stand-in for Android's main looper and MAUI's Android dispatcher: the app's one UI thread. It runs
// queued work (Dispatch, awaited continuations) and due timers (Device.StartTimer, dispatcher timers)
// in order, on the thread that created it.
using Microsoft.Maui.Dispatching;

namespace Cyrodor.Stubs;

public sealed class UiThread : SynchronizationContext, IDispatcherProvider, IDispatcher
{
    readonly Thread thread = Thread.CurrentThread;
    readonly Queue<Action> work = new();
    readonly List<(DateTime Due, Action Action)> delayed = new();
    readonly AutoResetEvent wake = new(false);
    int handlers;

    /// <summary>
    /// When queued work last ran (timers aside).
    /// </summary>
    public DateTime LastWork { get; private set; }

    /// <summary>
    /// Makes the calling thread the app's UI thread.
    /// </summary>
    public static UiThread Start()
    {
        var ui = new UiThread();
        SetSynchronizationContext(ui);
        DispatcherProvider.SetCurrent(ui);
        return ui;
    }

    public IDispatcher GetForCurrentThread() => this;

    public bool IsDispatchRequired => Thread.CurrentThread != thread;

    public bool Dispatch(Action action)
    {
        lock (work)
        {
            work.Enqueue(action);
        }
        wake.Set();
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        lock (work)
        {
            delayed.Add((DateTime.Now + delay, action));
        }
        wake.Set();
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    public override void Post(SendOrPostCallback callback, object state) => Dispatch(() => callback(state));

    /// <summary>
    /// Runs queued work and due timers until <paramref name="done"/> holds, waiting for more between
    /// them; <paramref name="wakeUp"/> lets another thread end a wait early.
    /// </summary>
    public void RunUntil(Func<bool> done, WaitHandle wakeUp = null)
    {
        while (!done())
        {
            if (!RunOne())
            {
                WaitHandle.WaitAny(wakeUp == null ? new[] { wake } : new[] { wake, wakeUp }, NextDue());
            }
        }
    }

    /// <summary>
    /// Runs the work until what a command started has come to rest: the app's async handlers (async
    /// void) have finished, unless <paramref name="waiting"/> says the app waits for the person, or ten
    /// seconds have passed; and no work has been queued for half a second (timers aside).
    /// </summary>
    public void Settle(Func<bool> waiting)
    {
        var start = LastWork = DateTime.Now;
        RunUntil(() => DateTime.Now - LastWork > TimeSpan.FromMilliseconds(500)
            && (handlers == 0 || waiting() || DateTime.Now - start > TimeSpan.FromSeconds(10)));
    }

    /// <summary>
    /// The app's async handlers that have not finished.
    /// </summary>
    public int Pending => handlers;

    public override void OperationStarted() => Interlocked.Increment(ref handlers);

    public override void OperationCompleted() => Interlocked.Decrement(ref handlers);

    bool RunOne()
    {
        Action action = null;
        var queued = false;
        lock (work)
        {
            if (work.Count > 0)
            {
                action = work.Dequeue();
                queued = true;
            }
            else
            {
                var due = delayed.FindIndex(d => d.Due <= DateTime.Now);
                if (due >= 0)
                {
                    action = delayed[due].Action;
                    delayed.RemoveAt(due);
                }
            }
        }
        if (action == null)
        {
            return false;
        }
        try
        {
            action();
        }
        catch (Exception e)
        {
            // Android ends the app on an unhandled exception on the UI thread; the device reports it.
            Console.WriteLine($"!! unhandled on the UI thread: {e}");
        }
        if (queued)
        {
            LastWork = DateTime.Now;
        }
        return true;
    }

    TimeSpan NextDue()
    {
        lock (work)
        {
            var next = delayed.Count == 0 ? DateTime.Now.AddMilliseconds(100) : delayed.Min(d => d.Due);
            var wait = next - DateTime.Now;
            return wait < TimeSpan.Zero ? TimeSpan.Zero : wait > TimeSpan.FromMilliseconds(100) ? TimeSpan.FromMilliseconds(100) : wait;
        }
    }

    sealed class Timer(UiThread ui) : IDispatcherTimer
    {
        // Counts starts and stops, so that the pending tick of a stopped timer does nothing.
        int started;

        public TimeSpan Interval { get; set; }

        public bool IsRepeating { get; set; } = true;

        public bool IsRunning { get; private set; }

        public event EventHandler Tick;

        public void Start()
        {
            if (!IsRunning)
            {
                IsRunning = true;
                Schedule(++started);
            }
        }

        public void Stop()
        {
            IsRunning = false;
            started++;
        }

        void Schedule(int start) => ui.DispatchDelayed(Interval, () =>
        {
            if (start != started)
            {
                return;
            }
            if (IsRepeating)
            {
                Schedule(start);
            }
            else
            {
                IsRunning = false;
            }
            Tick?.Invoke(this, EventArgs.Empty);
        });
    }
}
