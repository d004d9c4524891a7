// Stand-in for Android.Runtime, plus StandIn: the switch-board of the stand-in Android runtime (main thread, data folder, app resources).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }

    /// <summary>
    /// Drives the stand-in runtime: starts the main looper thread, runs code on it and waits,
    /// and knows the app's data folder and its Android sources (manifest and Resources).
    /// </summary>
    public static class StandIn
    {
        private static readonly object s_lock = new object();
        private static string m_dataDir;
        private static string m_appSourceDir;

        /// <summary>How long RunOnMain waits for the main thread.</summary>
        public static TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

        /// <summary>Exceptions that escaped a message on a looper and were not handled.</summary>
        public static ConcurrentQueue<Exception> UncaughtErrors { get; } = new ConcurrentQueue<Exception>();

        /// <summary>The app's files folder: GARDEZO_DATA_DIR, else ~/.gardezo/files.</summary>
        public static string DataDir
        {
            get => m_dataDir ??= Environment.GetEnvironmentVariable("GARDEZO_DATA_DIR") is string d && d.Length > 0
                ? d
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".gardezo", "files");
            set => m_dataDir = value;
        }

        /// <summary>The Android app's source folder (with AndroidManifest.xml and Resources): GARDEZO_ANDROID_SRC, else found upwards from the working and base folders.</summary>
        public static string AppSourceDir
        {
            get => m_appSourceDir ??= Environment.GetEnvironmentVariable("GARDEZO_ANDROID_SRC") is string d && d.Length > 0 ? d : FindAppSourceDir();
            set => m_appSourceDir = value;
        }

        private static string FindAppSourceDir()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var candidate = Path.Combine(dir.FullName, "002_GardezoUnifyAndroid", "src");
                    if (Directory.Exists(Path.Combine(candidate, "Resources")))
                    {
                        return candidate;
                    }
                }
            }
            return null;
        }

        /// <summary>Starts the main thread with its looper, unless a main looper exists already.</summary>
        public static Looper StartMainThread()
        {
            lock (s_lock)
            {
                if (Looper.MainLooper == null)
                {
                    using var ready = new ManualResetEventSlim();
                    var thread = new System.Threading.Thread(() =>
                    {
                        Looper.PrepareMainLooper();
                        ready.Set();
                        Looper.Loop();
                    })
                    { IsBackground = true, Name = "main" };
                    thread.Start();
                    ready.Wait();
                }
                return Looper.MainLooper;
            }
        }

        public static void RunOnMain(Action action) => Call<object>(() =>
        {
            action();
            return null;
        });

        /// <summary>Runs func on the main thread and waits for it; its exception is rethrown here.</summary>
        public static T RunOnMain<T>(Func<T> func) => Call(func);

        private static T Call<T>(Func<T> func)
        {
            var looper = StartMainThread();
            if (looper.IsCurrentThread)
            {
                return func();
            }
            T result = default;
            ExceptionDispatchInfo error = null;
            using var done = new ManualResetEventSlim();
            looper.Enqueue(() =>
            {
                try { result = func(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                finally { done.Set(); }
            }, 0);
            if (!done.Wait(Timeout))
            {
                throw new TimeoutException("The main thread did not run the call in time.");
            }
            error?.Throw();
            return result;
        }

        public static void RunOnMain(Func<Task> func) => RunOnMain<object>(async () =>
        {
            await func();
            return null;
        });

        /// <summary>Starts func on the main thread (its awaits resume there) and waits here until its task ends.</summary>
        public static T RunOnMain<T>(Func<Task<T>> func)
        {
            if (StartMainThread().IsCurrentThread)
            {
                throw new InvalidOperationException("Waiting for a task on the main thread would block it.");
            }
            var task = Call(func);
            if (!((IAsyncResult)task).AsyncWaitHandle.WaitOne(Timeout))
            {
                throw new TimeoutException("The task on the main thread did not end in time.");
            }
            return task.GetAwaiter().GetResult();
        }

        /// <summary>Waits until the main looper has no message due (timers and delayed posts may remain).</summary>
        public static void Idle()
        {
            do
            {
                RunOnMain(() => { });
            }
            while (Looper.MainLooper.HasDueMessages);
        }

        internal static void ReportUncaught(Exception e)
        {
            UncaughtErrors.Enqueue(e);
            Console.Error.WriteLine("[StandIn] uncaught on " + System.Threading.Thread.CurrentThread.Name + ": " + e);
            Java.Lang.Thread.DefaultUncaughtExceptionHandler?.UncaughtException(Java.Lang.Thread.CurrentThread(), Java.Lang.Throwable.FromException(e));
        }
    }
}
