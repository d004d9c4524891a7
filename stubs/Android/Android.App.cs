// Stand-in for Android.App: activities, services, the application, dialogs and notifications, run by StandIn on the main looper.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Exported { get; set; }
        public ForegroundService ForegroundServiceType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }

    public class Application : Context
    {
        private static Application s_context;
        internal readonly List<IActivityLifecycleCallbacks> m_callbacks = new List<IActivityLifecycleCallbacks>();

        public static Context Context => s_context ??= new Application();

        public override Context ApplicationContext => this;

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => m_callbacks.Add(callback);

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityDestroyed(Activity activity);
        }
    }

    public class Activity : Context
    {
        private Window m_window;
        private View m_contentView;

        public Intent Intent { get; set; }
        public bool IsFinishing { get; internal set; }
        public bool IsDestroyed { get; private set; }
        internal bool IsStarted { get; private set; }
        internal bool IsResumed { get; private set; }

        public Application Application => (Application)Application.Context;

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public Window Window => m_window ??= new Window();

        public void SetContentView(int layoutResId) => SetContentView(LayoutInflater.Inflate(layoutResId, null, false));

        public void SetContentView(View view) => Window.DecorView = m_contentView = view;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnBackPressed() => Finish();

        public void Finish() => StandIn.Finish(this);

        /// <summary>Moves the activity through its lifecycle: 1 created, 2 started, 3 resumed, -3 paused, -2 stopped, -1 destroyed.</summary>
        internal void MoveTo(int step)
        {
            switch (step)
            {
                case 1:
                    // Creation always passes a null savedInstanceState here, as on a first launch.
                    // Android passes the saved bundle when it recreates an activity.
                    OnCreate(null);
                    break;
                case 2:
                    OnStart();
                    IsStarted = true;
                    break;
                case 3:
                    OnResume();
                    IsResumed = true;
                    break;
                case -3:
                    IsResumed = false;
                    OnPause();
                    break;
                case -2:
                    IsStarted = false;
                    OnStop();
                    break;
                case -1:
                    IsDestroyed = true;
                    OnDestroy();
                    break;
            }
            OnLifecycle(step);
            // The save-instance-state callback never fires in this stub, unlike Android, which
            // calls it when an activity's state is saved.
            foreach (var callback in Application.m_callbacks.ToArray())
            {
                switch (step)
                {
                    case 1: callback.OnActivityCreated(this, null); break;
                    case 2: callback.OnActivityStarted(this); break;
                    case 3: callback.OnActivityResumed(this); break;
                    case -3: callback.OnActivityPaused(this); break;
                    case -2: callback.OnActivityStopped(this); break;
                    case -1: callback.OnActivityDestroyed(this); break;
                }
            }
        }

        private protected virtual void OnLifecycle(int step)
        {
        }
    }

    public abstract class Service : Context
    {
        public virtual void OnCreate()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public abstract IBinder OnBind(Intent intent);

        public virtual void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
        }

        /// <summary>The id of the foreground notification, or 0 while the service runs in the background.</summary>
        public int ForegroundId { get; private set; }

        public void StartForeground(int id, Notification notification)
        {
            ForegroundId = id;
            ((NotificationManager)GetSystemService(NotificationService)).Notify(id, notification);
        }

        public void StopForeground(bool removeNotification)
        {
            if (removeNotification && ForegroundId != 0)
            {
                ((NotificationManager)GetSystemService(NotificationService)).Cancel(ForegroundId);
            }
            ForegroundId = 0;
        }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private IDialogInterfaceOnKeyListener m_keyListener;

        /// <summary>
        /// The context is ignored here, while Android uses it to theme the dialog and its window.
        /// </summary>
        public Dialog(Context context)
        {
        }

        public Window Window { get; } = new Window();
        public bool IsShowing { get; private set; }
        public bool CanceledOnTouchOutside { get; private set; } = true;
        internal Action Dismissed { get; set; }

        public void SetCanceledOnTouchOutside(bool cancel) => CanceledOnTouchOutside = cancel;

        public void SetOnKeyListener(IDialogInterfaceOnKeyListener onKeyListener) => m_keyListener = onKeyListener;

        public void SetContentView(View view) => Window.DecorView = view;

        public void Show()
        {
            if (!IsShowing)
            {
                IsShowing = true;
                StandIn.s_dialogs.Add(this);
            }
        }

        public void Dismiss()
        {
            if (IsShowing)
            {
                IsShowing = false;
                StandIn.s_dialogs.Remove(this);
                Dismissed?.Invoke();
            }
        }

        /// <summary>
        /// Cancel only dismisses here. Android also notifies a cancel listener before dismissing.
        /// </summary>
        public void Cancel() => Dismiss();

        /// <summary>The key listener sees the key first; an unconsumed Back key-up cancels the dialog.</summary>
        public bool DispatchKeyEvent(KeyEvent e)
        {
            if (m_keyListener != null && m_keyListener.OnKey(this, e.KeyCode, e))
            {
                return true;
            }
            if (e.KeyCode == Keycode.Back && e.Action == KeyEventActions.Up)
            {
                Cancel();
                return true;
            }
            return false;
        }
    }

    /// <summary>A dialog with a title, a message and buttons: clicking a button runs its handler and dismisses the dialog.</summary>
    public class AlertDialog : Dialog
    {
        private readonly Dictionary<int, Button> m_buttons = new Dictionary<int, Button>();

        private AlertDialog(Context context) : base(context)
        {
        }

        public string Title { get; private set; }
        public string Message { get; private set; }

        public Button GetButton(int whichButton) => m_buttons.GetValueOrDefault(whichButton);

        public class Builder : Java.Lang.Object
        {
            private readonly Context m_context;
            private readonly AlertDialog m_dialog;

            public Builder(Context context)
            {
                m_context = context;
                m_dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title) => Set(d => d.Title = title);

            public Builder SetMessage(string message) => Set(d => d.Message = message);

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Positive, text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Negative, text, handler);

            public AlertDialog Show()
            {
                m_dialog.Show();
                return m_dialog;
            }

            private Builder SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                var button = new Button(m_context) { Text = text };
                button.SetOnClickListener(new ButtonClick(() =>
                {
                    handler(m_dialog, new DialogClickEventArgs());
                    m_dialog.Dismiss();
                }));
                return Set(d => d.m_buttons[(int)which] = button);
            }

            private Builder Set(Action<AlertDialog> set)
            {
                set(m_dialog);
                return this;
            }
        }

        private sealed class ButtonClick : Java.Lang.Object, View.IOnClickListener
        {
            private readonly Action m_click;

            public ButtonClick(Action click) => m_click = click;

            public void OnClick(View v) => m_click();
        }
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// The name and importance are dropped here, while Android keeps both on the channel.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
        }

        public string Id { get; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public Dictionary<string, NotificationChannel> Channels { get; } = new Dictionary<string, NotificationChannel>();

        /// <summary>The posted notifications by id.</summary>
        public Dictionary<int, Notification> Active { get; } = new Dictionary<int, Notification>();

        public void CreateNotificationChannel(NotificationChannel channel) => Channels[channel.Id] = channel;

        public void Notify(int id, Notification notification) => Active[id] = notification;

        public void Cancel(int id) => Active.Remove(id);
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; private set; }
        public int SmallIcon { get; private set; }
        public string ContentTitle { get; private set; }
        public string ContentText { get; private set; }
        public PendingIntent ContentIntent { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly Notification m_notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder(Context context, string channelId)
            {
                m_notification.ChannelId = channelId;
            }

            public Builder SetSmallIcon(int icon) => Set(n => n.SmallIcon = icon);

            public Builder SetContentTitle(string title) => Set(n => n.ContentTitle = title);

            public Builder SetContentText(string text) => Set(n => n.ContentText = text);

            public Builder SetContentIntent(PendingIntent intent) => Set(n => n.ContentIntent = intent);

            /// <summary>
            /// Build hands out the one Notification that the builder fills, so later setter calls
            /// change notifications already built. Android builds a new one on each call.
            /// </summary>
            public Notification Build() => m_notification;

            private Builder Set(Action<Notification> set)
            {
                set(m_notification);
                return this;
            }
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 134217728,
        Immutable = 67108864,
    }

    /// <summary>Sending it starts its intent as an activity.</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(Context context, Intent intent)
        {
            Context = context;
            Intent = intent;
        }

        public Context Context { get; }
        public Intent Intent { get; }

        /// <summary>
        /// The request code and flags are ignored, and each call returns a new object. Android
        /// applies the flags and can return an existing matching PendingIntent.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent);

        public void Send() => Context.StartActivity(Intent);
    }
}
