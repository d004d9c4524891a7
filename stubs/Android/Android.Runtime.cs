// Stand-in for Android.Runtime, plus StandIn: the switch-board of the stand-in Android runtime (main thread, data folder, app resources).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Intent = Android.Content.Intent;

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
                    var candidate = Path.Combine(dir.FullName, "GardezoUnifyAndroid", "src");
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
            while (!Looper.MainLooper.IsIdle);
        }

        private static readonly List<Activity> s_activities = new List<Activity>();
        internal static readonly List<Dialog> s_dialogs = new List<Dialog>();
        private static readonly Dictionary<Type, (Service service, IBinder binder)> s_services = new Dictionary<Type, (Service, IBinder)>();
        private static readonly Dictionary<(string, string), string> s_values = new Dictionary<(string, string), string>();
        private static readonly Dictionary<string, int> s_generatedIds = new Dictionary<string, int>();
        private static Type s_resource;

        /// <summary>The app's assembly (set by Launch); null means every loaded assembly.</summary>
        public static Assembly AppAssembly { get; set; }

        /// <summary>The live activities, the foreground one last.</summary>
        public static IReadOnlyList<Activity> Activities => s_activities;

        public static Activity CurrentActivity => s_activities.Count > 0 ? s_activities[s_activities.Count - 1] : null;

        /// <summary>The running services by type.</summary>
        public static IReadOnlyDictionary<Type, Service> Services => s_services.ToDictionary(p => p.Key, p => p.Value.service);

        /// <summary>The dialogs showing now, the latest last.</summary>
        public static IReadOnlyList<Dialog> Dialogs => s_dialogs;

        /// <summary>Intents that no component of the app answers (system screens, pickers): a test may answer them with SetResult.</summary>
        public static ConcurrentQueue<Intent> StartedIntents { get; } = new ConcurrentQueue<Intent>();

        public static XDocument Manifest => AppSourceDir != null && File.Exists(Path.Combine(AppSourceDir, "AndroidManifest.xml"))
            ? XDocument.Load(Path.Combine(AppSourceDir, "AndroidManifest.xml"))
            : null;

        private static IEnumerable<Type> AppTypes => (AppAssembly != null ? new[] { AppAssembly } : AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            .SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
            });

        /// <summary>Starts the app: creates the [Activity(MainLauncher = true)] of the assembly and runs it to resumed on the main thread.</summary>
        public static Activity Launch(Assembly app)
        {
            AppAssembly = app;
            var type = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            return RunOnMain(() => StartNow(new Intent(Application.Context, type) { Action = Intent.ActionMain }));
        }

        /// <summary>Sends the result of a started intent (see StartedIntents) back to the activity or fragment that asked for it.</summary>
        public static void SetResult(Intent started, Result resultCode, Intent data) => RunOnMain(() => started.ResultTarget?.Invoke((int)resultCode, data));

        private static Type FindComponent(Type baseType, Intent intent)
        {
            if (intent.ComponentType != null)
            {
                return intent.ComponentType;
            }
            if (intent.Package != null && intent.Package != Application.Context.PackageName)
            {
                return null;
            }
            return AppTypes.FirstOrDefault(t => baseType.IsAssignableFrom(t) && !t.IsAbstract
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)));
        }

        internal static void StartActivity(Intent intent, Action<int, Intent> resultTarget)
        {
            var type = FindComponent(typeof(Activity), intent);
            if (type == null)
            {
                intent.ResultTarget = resultTarget;
                StartedIntents.Enqueue(intent);
                return;
            }
            if (!typeof(Activity).IsAssignableFrom(type))
            {
                throw new ActivityNotFoundException("Unable to find explicit activity class " + type.FullName);
            }
            new Handler(StartMainThread()).Post(() => StartNow(intent));
        }

        private static Activity StartNow(Intent intent)
        {
            var previous = CurrentActivity;
            previous?.MoveTo(-3);
            var activity = (Activity)Activator.CreateInstance(intent.ComponentType ?? FindComponent(typeof(Activity), intent));
            activity.Intent = intent;
            s_activities.Add(activity);
            activity.MoveTo(1);
            activity.MoveTo(2);
            activity.MoveTo(3);
            if (previous != null)
            {
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                {
                    previous.IsFinishing = true;
                    s_activities.Remove(previous);
                    previous.MoveTo(-2);
                    previous.MoveTo(-1);
                }
                else
                {
                    previous.MoveTo(-2);
                }
            }
            return activity;
        }

        internal static void Finish(Activity activity)
        {
            activity.IsFinishing = true;
            new Handler(StartMainThread()).Post(() =>
            {
                if (!s_activities.Remove(activity))
                {
                    return;
                }
                if (activity.IsResumed)
                {
                    activity.MoveTo(-3);
                }
                var next = CurrentActivity;
                if (next != null && !next.IsResumed)
                {
                    if (!next.IsStarted)
                    {
                        next.MoveTo(2);
                    }
                    next.MoveTo(3);
                }
                if (activity.IsStarted)
                {
                    activity.MoveTo(-2);
                }
                activity.MoveTo(-1);
            });
        }

        internal static bool BindService(Intent intent, IServiceConnection connection, Bind flags)
        {
            var type = FindComponent(typeof(Service), intent);
            if (type == null || !typeof(Service).IsAssignableFrom(type) || (!flags.HasFlag(Bind.AutoCreate) && !s_services.ContainsKey(type)))
            {
                return false;
            }
            new Handler(StartMainThread()).Post(() =>
            {
                if (!s_services.TryGetValue(type, out var running))
                {
                    var service = (Service)Activator.CreateInstance(type);
                    service.OnCreate();
                    s_services[type] = running = (service, service.OnBind(intent));
                }
                connection.OnServiceConnected(new ComponentName(), running.binder);
            });
            return true;
        }

        /// <summary>The app's generated Resource class (the one with a nested Id class).</summary>
        public static Type ResourceClass => s_resource ??= AppTypes.FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Id") != null)
            ?? throw new InvalidOperationException("No Resource class with an Id class in the app.");

        /// <summary>The name of the constant of Resource.kind (Layout, Id, Menu, Color, Dimension, ...) with this value.</summary>
        public static string ResourceName(string kind, int id) => ResourceClass.GetNestedType(kind)?.GetFields(BindingFlags.Public | BindingFlags.Static)
            .FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id)?.Name
            ?? s_generatedIds.FirstOrDefault(p => p.Value == id && p.Key.StartsWith(kind + "/")).Key?.Substring(kind.Length + 1)
            ?? throw new InvalidOperationException($"No Resource.{kind} constant has the value {id}.");

        /// <summary>The value of Resource.kind.name; a name without constant gets an id of its own (as aapt would give).</summary>
        public static int ResourceId(string kind, string name)
        {
            var field = ResourceClass.GetNestedType(kind)?.GetField(name, BindingFlags.Public | BindingFlags.Static);
            if (field != null)
            {
                return (int)field.GetRawConstantValue();
            }
            lock (s_generatedIds)
            {
                var key = kind + "/" + name;
                if (!s_generatedIds.TryGetValue(key, out var id))
                {
                    s_generatedIds[key] = id = 0x7f7f0000 + s_generatedIds.Count;
                }
                return id;
            }
        }

        /// <summary>Loads Resources/folder/name.xml of the app (the name's case may differ).</summary>
        public static XDocument ResourceXml(string folder, string name)
        {
            var dir = Path.Combine(AppSourceDir ?? throw new InvalidOperationException("The app's sources (GardezoUnifyAndroid/src) were not found; set StandIn.AppSourceDir."), "Resources", folder);
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.xml").FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) : null;
            return XDocument.Load(file ?? throw new FileNotFoundException($"No resource file {folder}/{name}.xml in {dir}."));
        }

        /// <summary>The value of a resource in Resources/values/*.xml (type: dimen, color, string), references followed.</summary>
        public static string ResourceValue(string type, string name)
        {
            lock (s_values)
            {
                if (s_values.Count == 0 && AppSourceDir != null && Directory.Exists(Path.Combine(AppSourceDir, "Resources", "values")))
                {
                    foreach (var file in Directory.GetFiles(Path.Combine(AppSourceDir, "Resources", "values"), "*.xml"))
                    {
                        foreach (var e in XDocument.Load(file).Root.Elements().Where(e => e.Attribute("name") != null))
                        {
                            s_values[(e.Name.LocalName, e.Attribute("name").Value)] = e.Value.Trim();
                        }
                    }
                }
                if (!s_values.TryGetValue((type, name), out var value))
                {
                    throw new KeyNotFoundException($"No {type} named {name} in Resources/values.");
                }
                return value.StartsWith("@") && value.Contains('/') ? ResourceValue(value.Substring(1, value.IndexOf('/') - 1), value.Substring(value.IndexOf('/') + 1)) : value;
            }
        }

        /// <summary>The runtime permissions the user has answered (true: granted); clearing it takes them all back, as the app's settings screen can.</summary>
        public static ConcurrentDictionary<string, bool> PermissionAnswers { get; } = new ConcurrentDictionary<string, bool>();

        /// <summary>How the user answers a permission request: grants it, unless GARDEZO_PERMISSIONS=denied.</summary>
        public static bool UserGrantsPermissions { get; set; } = Environment.GetEnvironmentVariable("GARDEZO_PERMISSIONS") != "denied";

        /// <summary>The device's location fix, if it has one: GARDEZO_LOCATION="lat,lon[,accuracy]".</summary>
        public static double[] LocationFix { get; set; } = Environment.GetEnvironmentVariable("GARDEZO_LOCATION")?.Split(',').Select(p => double.Parse(p, System.Globalization.CultureInfo.InvariantCulture)).ToArray();

        /// <summary>The photo files the user shoots or picks next, in turn; with none, the user cancels.</summary>
        public static ConcurrentQueue<string> Photos { get; } = new ConcurrentQueue<string>();

        /// <summary>The simulated instrument bonded with the phone under that name; pairs a new one when there is none.</summary>
        public static Gardezo.Simulation.SimulatedInstrument BluetoothInstrument(string name) => Android.Bluetooth.BluetoothAdapter.DefaultAdapter.Bond(name);

        internal static void ReportUncaught(Exception e)
        {
            UncaughtErrors.Enqueue(e);
            Console.Error.WriteLine("[StandIn] uncaught on " + System.Threading.Thread.CurrentThread.Name + ": " + e);
            Java.Lang.Thread.DefaultUncaughtExceptionHandler?.UncaughtException(Java.Lang.Thread.CurrentThread(), Java.Lang.Throwable.FromException(e));
        }
    }
}
