/*
 * Starts the Forms app: it initializes the platform libraries, installs the Android services into
 * AppResources, subscribes to state-manager requests and loads App. After loading, it keeps
 * showing a startup dialog while no user state exists, checking again each time that dialog is
 * destroyed. A state-manager request opens its own dialog, and the subscription is removed in
 * OnDestroy.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Gardezo.UnifyAndroid.Fragments;
using Gardezo.UnifyMobile;
using Gardezo.UnifyShared;
using Gardezo.UnifyShared.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Gardezo.UnifyAndroid
{
    /// <summary>
    /// Hosts the Forms app; asks for a first state while none exists and opens the state manager
    /// when the navigation menu asks for it.
    /// </summary>
    [Activity(Label = "Unify", Theme = "@style/IVATheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Forms.Init(this, savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            OxyPlot.Xamarin.Forms.Platform.Android.PlotViewRenderer.Init();

            // OnCreate runs on the UI thread, so the id recorded here is the main thread's id,
            // which the dispatcher uses.
            AppResources.MainThreadDispatcher = new MainThreadDispatcher(Environment.CurrentManagedThreadId);
            AppResources.Popupper = new Popupper();
            AppResources.Camera = new Camera();
            AppResources.Permitter = new Permitter();
            // NavigationViewModel is shared through AppResources and outlives this activity, so
            // the handler is removed again in OnDestroy.
            AppResources.NavigationViewModel.StateManagerRequest += OnStateManagerRequest;

            LoadApplication(new App());
            ShowStartupDialogWhileNoState();
        }

        protected override void OnDestroy()
        {
            AppResources.NavigationViewModel.StateManagerRequest -= OnStateManagerRequest;
            base.OnDestroy();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Passes the results to Xamarin.Essentials so its pending permission requests can
            // complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        private void ShowStartupDialogWhileNoState()
        {
            // IsDestroyed ends the loop once the activity is gone; otherwise each startup dialog
            // closed with no state chosen opens another.
            if (AppResources.ConfigurationManager.UserState == null && !IsDestroyed)
            {
                // When this dialog is destroyed it calls this method again, so the dialog comes
                // back until a state exists.
                new StartupDialogFragment
                {
                    ViewModel = new StateManagerViewModel(),
                    OnDestroyCallback = ShowStartupDialogWhileNoState,
                }.Show(SupportFragmentManager, nameof(StartupDialogFragment));
            }
        }

        private void OnStateManagerRequest(object sender, EventArgs e)
        {
            new StateManagerDialogFragment { ViewModel = new StateManagerViewModel() }.Show(SupportFragmentManager, nameof(StateManagerDialogFragment));
        }
    }
}
