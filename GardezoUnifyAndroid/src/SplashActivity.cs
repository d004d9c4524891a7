/*
 * Launcher activity that binds to an API service in another package and opens MainActivity once
 * the connection is made; NoHistory keeps the splash screen off the back stack.
 */
using Android.App;
using Android.Content;
using Android.OS;

namespace Gardezo.UnifyAndroid
{
    [Activity(Theme = "@style/IVATheme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : Activity, IServiceConnection
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        protected override void OnStart()
        {
            base.OnStart();

            var serviceToStart = new Intent("com.gardezo.api.ApiService");
            serviceToStart.SetPackage("com.gardezo.IVAApp");
            // AutoCreate creates the service if it is not already running.
            ApplicationContext.BindService(serviceToStart, this, Bind.AutoCreate);
        }

        public void OnServiceConnected(global::Android.Content.ComponentName name, global::Android.OS.IBinder service)
        {
            StartActivity(typeof(MainActivity));
        }

        public void OnServiceDisconnected(global::Android.Content.ComponentName name)
        {
        }
    }
}
