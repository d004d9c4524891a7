// Stand-in for Android.OS: the main looper (one thread with a message loop), handlers, messages and binders.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        [ThreadStatic]
        private static Looper t_looper;
        private static readonly Stopwatch s_clock = Stopwatch.StartNew();
        private readonly List<(long due, Action action)> m_queue = new List<(long, Action)>();
        private readonly System.Threading.Thread m_thread = System.Threading.Thread.CurrentThread;
        private bool m_quit;
        private bool m_busy;

        public static Looper MainLooper { get; private set; }

        public bool IsCurrentThread => System.Threading.Thread.CurrentThread == m_thread;

        internal static long Now => s_clock.ElapsedMilliseconds;

        public static Looper MyLooper() => t_looper;

        public static void Prepare()
        {
            if (t_looper != null)
            {
                throw new InvalidOperationException("Only one Looper may be created per thread");
            }
            t_looper = new Looper();
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(t_looper));
        }

        public static void PrepareMainLooper()
        {
            if (MainLooper != null)
            {
                throw new InvalidOperationException("The main Looper has already been prepared.");
            }
            Prepare();
            MainLooper = t_looper;
        }

        public static void Loop()
        {
            (t_looper ?? throw new InvalidOperationException("No Looper; Looper.Prepare() wasn't called on this thread.")).Run();
        }

        public void Quit()
        {
            lock (m_queue)
            {
                m_quit = true;
                Monitor.PulseAll(m_queue);
            }
        }

        /// <summary>True while no message runs and none is due now (delayed ones may wait).</summary>
        public bool IsIdle
        {
            get
            {
                lock (m_queue)
                {
                    return !m_busy && (m_queue.Count == 0 || m_queue[0].due > Now);
                }
            }
        }

        internal void Enqueue(Action action, long delayMillis)
        {
            long due = Now + Math.Max(0, delayMillis);
            lock (m_queue)
            {
                int i = m_queue.Count;
                while (i > 0 && m_queue[i - 1].due > due)
                {
                    i--;
                }
                m_queue.Insert(i, (due, action));
                Monitor.PulseAll(m_queue);
            }
        }

        private void Run()
        {
            while (true)
            {
                Action action;
                lock (m_queue)
                {
                    while (true)
                    {
                        if (m_quit)
                        {
                            return;
                        }
                        if (m_queue.Count > 0)
                        {
                            long wait = m_queue[0].due - Now;
                            if (wait <= 0)
                            {
                                break;
                            }
                            Monitor.Wait(m_queue, (int)Math.Min(wait, int.MaxValue));
                        }
                        else
                        {
                            Monitor.Wait(m_queue);
                        }
                    }
                    action = m_queue[0].action;
                    m_queue.RemoveAt(0);
                    m_busy = true;
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // The exception is recorded and the loop goes on with the next message, unlike
                    // Android, where an uncaught exception ends the thread and the app.
                    Android.Runtime.StandIn.ReportUncaught(e);
                }
                lock (m_queue)
                {
                    m_busy = false;
                }
            }
        }
    }

    internal sealed class LooperSynchronizationContext : SynchronizationContext
    {
        private readonly Looper m_looper;

        public LooperSynchronizationContext(Looper looper)
        {
            m_looper = looper;
        }

        public override void Post(SendOrPostCallback d, object state) => m_looper.Enqueue(() => d(state), 0);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (m_looper.IsCurrentThread)
            {
                d(state);
                return;
            }
            using var done = new ManualResetEventSlim();
            Exception error = null;
            m_looper.Enqueue(() =>
            {
                try { d(state); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            }, 0);
            done.Wait();
            if (error != null)
            {
                throw new System.Reflection.TargetInvocationException(error);
            }
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    public class Handler : Java.Lang.Object
    {
        public Handler() : this(Looper.MyLooper() ?? throw new InvalidOperationException("Can't create handler inside thread that has not called Looper.Prepare()"))
        {
        }

        public Handler(Looper looper)
        {
            Looper = looper;
        }

        public Looper Looper { get; }

        public virtual void HandleMessage(Message msg)
        {
        }

        public void DispatchMessage(Message msg)
        {
            if (msg.Callback != null)
            {
                msg.Callback();
            }
            else
            {
                HandleMessage(msg);
            }
        }

        public bool Post(Action action) => PostDelayed(action, 0);

        public bool PostDelayed(Action action, long delayMillis)
        {
            Looper.Enqueue(action, delayMillis);
            // Always returns true, and the action is still queued after Quit, unlike Android,
            // which returns false once the looper is quitting.
            return true;
        }

        public bool SendMessage(Message msg) => SendMessageDelayed(msg, 0);

        public bool SendMessageDelayed(Message msg, long delayMillis)
        {
            // A message can be sent again while it is still queued here, whereas Android throws
            // when a message already in use is sent.
            msg.Target = this;
            return PostDelayed(() => DispatchMessage(msg), delayMillis);
        }
    }

    public sealed class Message : Java.Lang.Object
    {
        public int What { get; set; }
        public int Arg1 { get; set; }
        public int Arg2 { get; set; }
        public Messenger ReplyTo { get; set; }
        public Handler Target { get; set; }
        public Action Callback { get; set; }

        /// <summary>
        /// Each call makes a new Message, where Android takes one from a recycled pool.
        /// </summary>
        public static Message Obtain() => new Message();

        public static Message Obtain(Handler h, int what) => new Message { Target = h, What = what };

        public static Message Obtain(Handler h, int what, int arg1, int arg2) => new Message { Target = h, What = what, Arg1 = arg1, Arg2 = arg2 };
    }

    public interface IBinder
    {
    }

    public interface IParcelable
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
        internal Handler Target { get; set; }
    }

    public sealed class Messenger : Java.Lang.Object
    {
        private readonly Handler m_target;

        public Messenger(Handler target)
        {
            m_target = target;
            Binder = new Binder { Target = target };
        }

        public Messenger(IBinder target)
        {
            Binder = target;
            // Only a Binder made by this stub's Messenger is accepted and any other IBinder
            // throws, where Android wraps it as a remote messenger.
            m_target = (target as Binder)?.Target ?? throw new ArgumentException("Not a messenger binder", nameof(target));
        }

        public IBinder Binder { get; }

        public void Send(Message message) => m_target.SendMessage(message);
    }

    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        Tiramisu = 33,
    }

    public static class Build
    {
        public static string Brand { get; set; } = "StandIn";
        public static string Model { get; set; } = "Headless";

        public static class VERSION
        {
            /// <summary>
            /// A fixed, settable level rather than the device's; Brand and Model above are fixed
            /// values in the same way.
            /// </summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
        }
    }
}
