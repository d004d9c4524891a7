// Stand-in for Android.Content (+ .Res, .PM): Context with the app's folders, services and resources; intents; service binding.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string WifiService = "wifi";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string BluetoothService = "bluetooth";
        private static string s_packageName;
        private static readonly Dictionary<string, Java.Lang.Object> s_services = new Dictionary<string, Java.Lang.Object>();

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual string PackageName => s_packageName ??= StandIn.Manifest?.Root?.Attribute("package")?.Value ?? "com.gardezo.IVAApp";

        public Java.IO.File FilesDir => Folder(StandIn.DataDir);

        public Java.IO.File CacheDir => Folder(Path.Combine(StandIn.DataDir, ".cache"));

        public Res.Resources Resources { get; } = new Res.Resources();

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        private static Java.IO.File Folder(string path)
        {
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            if (name == LayoutInflaterService)
            {
                return Android.Views.LayoutInflater.From(this);
            }
            lock (s_services)
            {
                if (!s_services.TryGetValue(name, out var service))
                {
                    service = name switch
                    {
                        NotificationService => new Android.App.NotificationManager(),
                        WifiService => new Android.Net.Wifi.WifiManager(),
                        InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
                        BluetoothService => new Android.Bluetooth.BluetoothManager(),
                        _ => null,
                    };
                    s_services[name] = service;
                }
                return service;
            }
        }

        public Res.TypedArray ObtainStyledAttributes(int[] attrs) => new Res.TypedArray(attrs);

        public void StartActivity(Type activityType) => StartActivity(new Intent(this, activityType));

        public virtual void StartActivity(Intent intent) => StandIn.StartActivity(intent, null);

        /// <summary>Binds to the app's [Service] whose [IntentFilter] has the intent's action (or the intent's class).</summary>
        public bool BindService(Intent service, IServiceConnection conn, Bind flags) => StandIn.BindService(service, conn, flags);
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";
        public Intent()
        {
        }

        public Intent(string action, Android.Net.Uri uri = null)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, System.Type type)
        {
            ComponentType = type;
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Package { get; private set; }
        public string Type { get; private set; }
        public Dictionary<string, object> Extras { get; } = new Dictionary<string, object>();
        public ActivityFlags Flags { get; private set; }
        internal System.Type ComponentType { get; }
        internal Action<int, Intent> ResultTarget { get; set; }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        /// <summary>
        /// The category is ignored here, unlike Android, which adds it to the intent's categories.
        /// </summary>
        public Intent AddCategory(string category) => this;

        /// <summary>
        /// Data is kept here, unlike Android, where SetType clears any data set before.
        /// </summary>
        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        /// <summary>The system's app chooser around the target intent.</summary>
        public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).Put(ExtraIntent, target);

        public Intent PutExtra(string name, string[] value) => Put(name, value);

        public Intent PutExtra(string name, bool value) => Put(name, value);

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, IParcelable value) => Put(name, value);

        private Intent Put(string name, object value)
        {
            Extras[name] = value;
            return this;
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
    }

    /// <summary>Names a component of an app (here, the bound service).</summary>
    public sealed class ComponentName : Java.Lang.Object
    {
    }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    [Flags]
    public enum Bind
    {
        None = 0,
        AutoCreate = 1,
    }

    public enum TrimMemory
    {
        RunningModerate = 5,
        RunningLow = 10,
        RunningCritical = 15,
        UiHidden = 20,
        Background = 40,
        Moderate = 60,
        Complete = 80,
    }

    public sealed class ClipData : Java.Lang.Object
    {
        public string Label { get; private set; }
        public string Text { get; private set; }

        public static ClipData NewPlainText(string label, string text) => new ClipData { Label = label, Text = text };
    }

    public interface IDialogInterface
    {
        void Cancel();
        void Dismiss();
    }

    public enum DialogButtonType
    {
        Negative = -2,
        Positive = -1,
    }

    public class DialogClickEventArgs : EventArgs
    {
    }

    public interface IDialogInterfaceOnKeyListener
    {
        bool OnKey(IDialogInterface dialog, Android.Views.Keycode keyCode, Android.Views.KeyEvent e);
    }

    /// <summary>Opens file:// uris, and content:// uris whose path is a local file path (a stand-in document provider).</summary>
    public class ContentResolver : Java.Lang.Object
    {
        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(uri.Scheme == "file" || uri.Scheme == "content" ? uri.Path : uri.ToString());

        /// <summary>One row with the file's display name and size (the openable columns).</summary>
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) =>
            new Android.Database.Cursor(new[] { Android.Provider.OpenableColumns.DisplayName, Android.Provider.OpenableColumns.Size },
                new[] { uri.LastPathSegment, File.Exists(uri.Path) ? new FileInfo(uri.Path).Length.ToString() : null });
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
        void Close();
    }

    /// <summary>A one-row cursor.</summary>
    internal sealed class Cursor : Java.Lang.Object, ICursor
    {
        private readonly string[] m_columns;
        private readonly string[] m_row;

        public Cursor(string[] columns, string[] row)
        {
            (m_columns, m_row) = (columns, row);
        }

        public bool MoveToFirst() => true;

        public int GetColumnIndex(string columnName) => Array.IndexOf(m_columns, columnName);

        public string GetString(int columnIndex) => m_row[columnIndex];

        public void Close()
        {
        }
    }
}

namespace Android.Content.Res
{
    public class TypedArray : Java.Lang.Object
    {
        private readonly int[] m_attrs;

        internal TypedArray(int[] attrs)
        {
            m_attrs = attrs;
        }

        /// <summary>The theme's list divider is a 2 px grey line; other attributes have no drawable.</summary>
        public Android.Graphics.Drawables.Drawable GetDrawable(int index) => m_attrs[index] == Android.Resource.Attribute.ListDivider
            ? new Android.Graphics.Drawables.ColorDrawable(new Android.Graphics.Color(unchecked((int)0x1F000000))) { IntrinsicHeight = 2, IntrinsicWidth = 2 }
            : null;

        public void Recycle()
        {
        }
    }

    /// <summary>Reads the app's values (dimens, colors, strings) from Resources/values/*.xml by the name of the Resource constant.</summary>
    public class Resources : Java.Lang.Object
    {
        /// <summary>
        /// Fixed at 2 in this stub, unlike Android, which reports the display's own density.
        /// </summary>
        public float Density => 2f;

        public int GetDimensionPixelSize(int id)
        {
            var value = StandIn.ResourceValue("dimen", StandIn.ResourceName("Dimension", id));
            var unit = new string(value.SkipWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            var number = float.Parse(value.Substring(0, value.Length - unit.Length), System.Globalization.CultureInfo.InvariantCulture);
            // Any unit other than px is scaled by Density here, so sp, pt, in and mm all count as
            // dp, unlike Android, which converts each unit by its own factor.
            return (int)Math.Round(unit == "px" ? number : number * Density);
        }

        public int GetColor(int id) => Android.Graphics.Color.ParseColor(StandIn.ResourceValue("color", StandIn.ResourceName("Color", id))).ToArgb();
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ForegroundService
    {
        TypeDataSync = 1,
        TypeMediaPlayback = 2,
        TypeLocation = 8,
        TypeConnectedDevice = 16,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenLayout = 256,
        UiMode = 512,
        ScreenSize = 1024,
        SmallestScreenSize = 2048,
    }
}

namespace Android.Content
{
    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }
}
