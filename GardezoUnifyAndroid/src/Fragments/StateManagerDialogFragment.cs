/*
 * Shows a centred dialog that hosts StateManagerFragment with the same view model. It replaces the
 * container's content on each OnStart and sizes the window from the popup dimensions on each
 * resume. Unlike StartupDialogFragment, it keeps the default cancel and back-key behaviour.
 */
using System;
using Android.OS;
using Android.Views;
using Gardezo.UnifyShared.ViewModels;

namespace Gardezo.UnifyAndroid.Fragments {
    public class StateManagerDialogFragment : AndroidX.Fragment.App.DialogFragment {

        public StateManagerViewModel ViewModel { get; set; }

        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState) {
            // The title feature is requested before the content view is inflated and returned.
            this.Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            return inflater.Inflate(Resource.Layout.FragmentContainer, container, false);
        }

        public override void OnStart() {
            // The child gets this dialog's ViewModel, so ViewModel must be set before OnStart
            // runs.
            var manageStatesFragment = new StateManagerFragment {
                ViewModel = ViewModel
            };

            var ft = ChildFragmentManager.BeginTransaction();
            ft.Replace(Resource.Id.FragmentContainer, manageStatesFragment);
            ft.Commit();

            base.OnStart();
        }

        public override void OnResume() {
            this.Dialog.Window.SetLayout(Resources.GetDimensionPixelSize(Resource.Dimension.popup_width), Resources.GetDimensionPixelSize(Resource.Dimension.popup_height));
            this.Dialog.Window.SetGravity(GravityFlags.Center);
            base.OnResume();
        }
    }
}
