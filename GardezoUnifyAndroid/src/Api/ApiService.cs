/*
 * Hosts an exported Android service that sets up the shared app model once per process and starts
 * the API server on a TCP transport and a Unix socket transport. Bound clients ask for the TCP
 * port through a Messenger whose handler replies with the port stored in a static field. The
 * server's client-count changes move the service into or out of the foreground, with a
 * notification while any client is connected. Memory-trim callbacks and uncaught Java, task and
 * AppDomain exceptions are passed to the app model's managers, and the IAppCenter members forward
 * to App Center.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net.Wifi;
using Android.OS;
using Android.Runtime;
using Java.Lang;
using Java.Net;
using Gardezo.CaaCore;
using Gardezo.Platform;
using Gardezo.UnifyApi;
using Gardezo.UnifyApi.Android;
using Gardezo.Bluetooth.Android;
using Gardezo.UnifyMobile;
using Gardezo.UnifyShared;
using Gardezo.UnifyShared.Interfaces;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Debug = System.Diagnostics.Debug;
using Exception = System.Exception;
using LogLevel = Microsoft.AppCenter.LogLevel;

namespace Gardezo.UnifyAndroid.Api
{
    [Service(Name = "com.gardezo.api.ApiService", Exported = true, ForegroundServiceType = ForegroundService.TypeConnectedDevice)]
    [IntentFilter(new string[] { "com.gardezo.api.ApiService" })]
    public class ApiService : Service, Thread.IUncaughtExceptionHandler, IAppCenter
    {
        public const string GENERAL_NOTIFICATION_CHANNEL = "GENERAL_NOTIFICATION_CHANNEL";

        // Static, so the port outlives a single service instance in the process; it stays -1 until
        // the server has started, and a client that asks earlier gets -1.
        private static int m_tcpServerPort = -1;

        private class ApiHandler : Handler
        {
            private const int MSG_GET_TCP_SERVER_PORT = 1;

            public ApiHandler() : base(Looper.MainLooper)
            {
            }

            public override void HandleMessage(Message msg)
            {
                base.HandleMessage(msg);

                // Only message code 1 is answered; other codes are ignored after the base handler
                // runs.
                if (msg.What == MSG_GET_TCP_SERVER_PORT)
                {
                    Message reply = Message.Obtain(null, MSG_GET_TCP_SERVER_PORT, m_tcpServerPort, 0);
                    // The port goes back in the reply's first integer argument; a request with no
                    // ReplyTo messenger gets no answer.
                    msg.ReplyTo?.Send(reply);
                }
            }
        }

        public override void OnCreate()
        {
            Console.WriteLine("[Unify API] Service created.");

            // The model is process-wide, so channel creation, analytics, exception hooks and
            // server start run only for the first service instance in a process.
            if (!AppResources.IsModelInitialised)
            {
                //create channel for services that will fire notifications
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    // From Android 8 a notification needs a channel; the foreground notification
                    // built later uses this channel id.
                    NotificationChannel channel = new NotificationChannel(GENERAL_NOTIFICATION_CHANNEL, "General", NotificationImportance.Default);
                    NotificationManager notificationManager = (NotificationManager)GetSystemService(NotificationService);
                    notificationManager.CreateNotificationChannel(channel);
                }

                SoftwareInfo.Assembly = typeof(MainActivity).Assembly;

                //start analytics
                AppCenter.LogLevel = LogLevel.Verbose;
                AppCenter.Start(SoftwareInfo.IsBetaVersion ? "<APPCENTER_ANDROID_BETA_SECRET>" : "<APPCENTER_ANDROID_SECRET>",
                    typeof(Crashes), typeof(Analytics));
                AppCenter.SetUserId(AppResources.ClientID.ToString());

                Gardezo.Report.Version2.Bundle.Context = this;

                WifiManager wifiManager = (WifiManager)GetSystemService(WifiService);
                WifiManager.MulticastLock multicastLock = wifiManager.CreateMulticastLock("multicastLock");
                // Wi-Fi normally filters out multicast packets, and holding this lock lets the
                // device receive them.
                multicastLock.SetReferenceCounted(true);
                multicastLock.Acquire();

                // All three hooks lead to the notification manager, so Java thread crashes,
                // unobserved task faults and unhandled .NET exceptions are reported in one place.
                Thread.DefaultUncaughtExceptionHandler = this;
                TaskScheduler.UnobservedTaskException += OnTaskSchedulerUnobservedTaskException;
                AppDomain.CurrentDomain.UnhandledException += OnAppDomainUnhandledException;

                // The Bluetooth stream factory is registered with a regular-expression name
                // pattern before the model is initialised.
                CaaManager.AddStreamFactory(new BluetoothStreamFactory(ConnectionType.Bluetooth.ToString(), @"^(AN|DN|GS|IE|JT|LX|MD|PM|PV|SE|SU|TX)[1-9]\d{2}([0-4][0-9]|5[0-3])\d{5}$"));

                AppResources.InitModel(
                    new Locator(false),
                    new MemoryManager(),
                    new Authenticator(),
                    this,
                    new Audio(this),
                    new FileBrowser(),
                    SoftwareInfo.Version,
                    Build.Brand + " " + Build.Model);

                //enable location gathering whilst the app is in the foreground
                ForegroundTracker.Instance.RunningInForegroundChanged += (s, e) => ((Locator)AppResources.Locator).IsEnabled = ((ForegroundTracker)s).RunningInForeground;

                // Port 0 lets the operating system choose a free port, so the real port is only
                // known from BoundPort.
                TcpServerTransport tcpTransport = new TcpServerTransport(0);
                // Subscribing before Start means a client that connects straight away still
                // triggers the foreground switch.
                AppResources.UnifyApiServer.ClientsChanged += OnUnifyApiServerClientsChanged;
                AppResources.UnifyApiServer.Start(new List<ServerTransport>
                {
                    tcpTransport,
                    new UnixSocketServerTransport("com.gardezo.unify.api.socket")
                });

                // Read after Start, once the transport has been started, so ApiHandler replies
                // with the bound port.
                m_tcpServerPort = tcpTransport.BoundPort;
            }
            else
            {
                // A service created again in the same process takes over the client changes.
                AppResources.UnifyApiServer.ClientsChanged += OnUnifyApiServerClientsChanged;
            }
        }

        public override void OnDestroy()
        {
            Console.WriteLine("[Unify API] Service destroyed.");
            // Unsubscribing stops a destroyed instance from handling client changes; the server
            // keeps running because it belongs to the process-wide model.
            AppResources.UnifyApiServer.ClientsChanged -= OnUnifyApiServerClientsChanged;
            base.OnDestroy();
        }

        private void OnUnifyApiServerClientsChanged(object sender, EventArgs e)
        {
            // Foreground changes run on the main thread, and the event raiser waits until they
            // finish.
            AppResources.MainThreadDispatcher.Invoke(() =>
            {
                try
                {
                    // The shared ApiServiceInForeground flag makes this edge-triggered: clients
                    // going 0 to 1 promotes the service, 1 to 2 changes nothing, and 2 to 0
                    // demotes it.
                    if (AppResources.UnifyApiServer.Clients > 0)
                    {
                        if (!ForegroundTracker.Instance.ApiServiceInForeground)
                        {
                            Console.WriteLine("[Unify API] Service running in the foreground.");

                            Intent intent = new Intent(this, typeof(MainActivity));
                            // Tapping the notification opens MainActivity; newer Android versions
                            // require an explicit mutability flag on pending intents.
                            PendingIntent pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.Immutable);

                            var builder = (Build.VERSION.SdkInt >= BuildVersionCodes.O) ? new Notification.Builder(this, ApiService.GENERAL_NOTIFICATION_CHANNEL) : new Notification.Builder(this);

                            Notification notification = builder
                                    .SetSmallIcon(Resource.Drawable.icon)
                                    .SetContentTitle("Unify API is connected")
                                    .SetContentText("Unify is being used in the background by another application.")
                                    .SetContentIntent(pendingIntent)
                                    .Build();

                            StartForeground(1, notification);

                            ForegroundTracker.Instance.ApiServiceInForeground = true;
                        }
                    }

                    else
                    {
                        if (ForegroundTracker.Instance.ApiServiceInForeground)
                        {
                            Console.WriteLine("[Unify API] Service running in the background.");

                            ForegroundTracker.Instance.ApiServiceInForeground = false;
                            // Passing true also removes the notification shown by StartForeground.
                            StopForeground(true);
                        }
                    }
                }

                catch (Exception ex)
                {
                    // Errors are only logged, so a failed switch leaves the flag as it was and the
                    // next client change tries again.
                    Console.WriteLine($"[Unify API] Service error: {ex}");
                }
            }).GetAwaiter().GetResult();
        }

        public override IBinder OnBind(Intent intent)
        {
            // Each bind gets a new Messenger over a new handler on the main looper, and all of
            // them read the same static port.
            return new Messenger(new ApiHandler()).Binder;
        }

        public override void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
            // Only the three running-state trim levels fire the low-memory event; the other levels
            // only reach the base class.
            switch (level)
            {
                case TrimMemory.RunningCritical:
                case TrimMemory.RunningLow:
                case TrimMemory.RunningModerate:
                    AppResources.MemoryManager.FireLowMemory();
                    break;
            }

            base.OnTrimMemory(level);
        }

        public void UncaughtException(Thread thread, Throwable ex)
        {
            AppResources.NotificationManager.AddSystemExceptonNotification(ex, true);
        }

        private void OnTaskSchedulerUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            AppResources.NotificationManager.AddSystemExceptonNotification(e.Exception, isTerminating: false);
            // Marking the exception observed stops the runtime from treating it as unobserved
            // again once it has been reported as non-terminating.
            e.SetObserved();
        }

        private void OnAppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            AppResources.NotificationManager.AddSystemExceptonNotification(e.ExceptionObject, e.IsTerminating);
        }

        void IAppCenter.TrackEvent(string eventName)
        {
            Analytics.TrackEvent(eventName);
        }

        void IAppCenter.TrackError(Exception ex, IDictionary<string, string> props)
        {
            Crashes.TrackError(ex, props);
        }
    }
}
