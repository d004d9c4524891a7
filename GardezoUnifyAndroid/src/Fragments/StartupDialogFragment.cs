/*
 * Shows a centred dialog that can't be cancelled, hosting CreateStateFragment with its back arrow
 * hidden and sharing this dialog's view model with it. Touches outside the dialog are ignored and
 * the back key's release is consumed. OnDestroyCallback runs once the fragment is destroyed.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using static Gardezo.UnifyShared.AppResources;
using Gardezo.UnifyShared.ViewModels;
using Java.Interop;
using Android.Runtime;

namespace Gardezo.UnifyAndroid.Fragments {
    public class StartupDialogFragment : AndroidX.Fragment.App.DialogFragment, IDialogInterfaceOnKeyListener {
        public StateManagerViewModel ViewModel { get; set; }

        /// <summary>
        /// Invoked after base OnDestroy; it may be left null.
        /// </summary>
        public Action OnDestroyCallback { get; set; }

        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState) {
            this.Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            this.Dialog.SetCanceledOnTouchOutside(false);
            this.Dialog.SetOnKeyListener(this);

            return inflater.Inflate(Resource.Layout.FragmentContainer, container, false);
        }

        public override void OnStart() {
            // Each OnStart places a new CreateStateFragment in the container, replacing whatever
            // is there.
            var newFragment = new CreateStateFragment {
                IsNavigationIconHidden = true,
                ViewModel = ViewModel
            };

            var ft = ChildFragmentManager.BeginTransaction();
            ft.Replace(Resource.Id.FragmentContainer, newFragment);
            ft.Commit();

            base.OnStart();
        }

        public override void OnResume() {
            // The window size comes from the popup dimension resources and is applied again on
            // every resume.
            this.Dialog.Window.SetLayout(Resources.GetDimensionPixelSize(Resource.Dimension.popup_width), Resources.GetDimensionPixelSize(Resource.Dimension.popup_height));
            this.Dialog.Window.SetGravity(GravityFlags.Center);
            base.OnResume();
        }

        public override void OnDestroy() {
            base.OnDestroy();
            OnDestroyCallback?.Invoke();
        }

        bool IDialogInterfaceOnKeyListener.OnKey(IDialogInterface dialog, [GeneratedEnum] Keycode keyCode, KeyEvent e) {
            // Returning true for the back key's up event marks it handled, so the dialog's own
            // back handling never receives it. All other keys pass through.
            return keyCode == Keycode.Back && e.Action == KeyEventActions.Up;
        }
    }
}
