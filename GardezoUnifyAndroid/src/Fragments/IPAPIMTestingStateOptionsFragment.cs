/*
 * Collects the instrument model and band for the IPAPIMTesting template through two spinners bound
 * to the shared StateManagerViewModel. Each spinner's adapter is also its selection listener and
 * writes the pick into the view model. While resumed, the fragment listens to the view model's
 * PropertyChanged and brings the spinners back in line, reloading the band list when the
 * instrument changes. The toolbar's Done item validates, creates the state, switches the user
 * state database path and dismisses the parent dialog. The back arrow pops the parent's child back
 * stack instead.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Android.Runtime;
using AndroidX.AppCompat.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Fragment.App;
using Gardezo.UnifyShared;
using static Gardezo.UnifyShared.AppResources;
using Gardezo.UnifyShared.ViewModels;
using Android.OS;
using Android.Views;
using Android.Widget;
using AView = Android.Views.View;

namespace Gardezo.UnifyAndroid.Fragments {
    public class IPAPIMTestingStateOptionsFragment : AndroidX.Fragment.App.Fragment, AndroidX.AppCompat.Widget.Toolbar.IOnMenuItemClickListener, AView.IOnClickListener {
        private AndroidX.CoordinatorLayout.Widget.CoordinatorLayout m_root;
        private AndroidX.AppCompat.Widget.Toolbar m_toolbar;
        private Android.Widget.TextView m_deviceModelLabel;
        private Android.Widget.Spinner m_deviceModelSpinner;
        private Android.Widget.TextView m_bandLabel;
        private Android.Widget.Spinner m_bandSpinner;
        private DeviceModelAdapter m_deviceModelAdapter;
        private BandAdapter m_bandAdapter;

        /// <summary>
        /// Must be set before the view is created, because both adapters read their lists from it.
        /// </summary>
        public StateManagerViewModel ViewModel { get; set; }

        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
        }

        public override AView OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            m_root = (AndroidX.CoordinatorLayout.Widget.CoordinatorLayout)inflater.Inflate(Resource.Layout.IPAPIMTestingStateFragment, container, false);
            m_toolbar = m_root.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.Toolbar);
            m_deviceModelLabel = m_root.FindViewById<TextView>(Resource.Id.DeviceModelLabel);
            m_deviceModelSpinner = m_root.FindViewById<Spinner>(Resource.Id.DeviceModelSpinner);
            m_bandLabel = m_root.FindViewById<TextView>(Resource.Id.DeviceBandLabel);
            m_bandSpinner = m_root.FindViewById<Spinner>(Resource.Id.DeviceBandSpinner);

            m_toolbar.Title = Strings.T("StateManager_IPAPIMTestingOptions_Title");
            m_toolbar.InflateMenu(Resource.Menu.select_device_model);
            m_toolbar.Menu.FindItem(Resource.Id.DoneMenuItem).SetTitle(Strings.T("Done"));
            m_toolbar.SetOnMenuItemClickListener(this);
            m_toolbar.SetNavigationIcon (Resource.Drawable.ic_arrow_back_24dp);
            m_toolbar.SetNavigationOnClickListener(this);

            m_deviceModelLabel.Text = Strings.T("StateManager_IpaModel");
            // One object serves as both the spinner's adapter and its item-selected listener, so a
            // user pick goes straight into the view model.
            m_deviceModelSpinner.Adapter = m_deviceModelAdapter = new DeviceModelAdapter(ViewModel, this);
            m_deviceModelSpinner.OnItemSelectedListener = m_deviceModelAdapter;

            m_bandLabel.Text = Strings.T("Band");
            m_bandSpinner.Adapter = m_bandAdapter = new BandAdapter(ViewModel, this);
            m_bandSpinner.OnItemSelectedListener = m_bandAdapter;

            return m_root;
        }

        public override void OnResume() {
            base.OnResume();
            // The handler is subscribed only between OnResume and OnPause, so view model changes
            // made while paused don't move the spinners.
            ViewModel.PropertyChanged += this.OnViewModelPropertyChanged;
        }

        public void OnClick(AView itemView) {
            (ParentFragment).ChildFragmentManager.PopBackStack();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
            switch (e.PropertyName) {
                // A new instrument reloads the band spinner from BandNames. If that list's first
                // entry is non-null, the band spinner moves to position 0.
                case nameof(StateManagerViewModel.SelectedIPAInstrument):
                    this.m_bandAdapter.NotifyDataSetChanged();
                    if (this.ViewModel.BandNames?.FirstOrDefault() != null) {
                        this.m_bandSpinner.SetSelection(0);
                    }
                    // The model spinner is moved only when the selected instrument is non-null and
                    // differs from the one at its current position. This way a change that came
                    // from the spinner itself doesn't set the selection again.
                    if (this.ViewModel.SelectedIPAInstrument != this.ViewModel.IPAInstruments?.ElementAtOrDefault(this.m_deviceModelSpinner.SelectedItemPosition) &&
                        this.ViewModel.SelectedIPAInstrument != null
                    ) {
                        this.m_deviceModelSpinner.SetSelection(this.ViewModel.IPAInstruments.IndexOf(this.ViewModel.SelectedIPAInstrument));
                    }
                    break;
                case nameof(StateManagerViewModel.SelectedBandName):
                    // Bands follow the same rule: the spinner moves only when the list exists, the
                    // selected name is non-null and it differs from the name at the current
                    // position.
                    if (this.ViewModel.SelectedBandName != this.ViewModel.BandNames?.ElementAtOrDefault(this.m_bandSpinner.SelectedItemPosition) &&
                        this.ViewModel.SelectedBandName != null &&
                        this.ViewModel.BandNames != null
                    ) {
                        this.m_bandSpinner.SetSelection(this.ViewModel.BandNames.IndexOf(this.ViewModel.SelectedBandName));
                    }
                    break;
                default: break;
            }
        }

        public override void OnPause() {
            // Pairs with the subscription in OnResume, so a paused fragment stops reacting to
            // changes.
            ViewModel.PropertyChanged -= this.OnViewModelPropertyChanged;
            base.OnPause();
        }


        /// <summary>
        /// Only the Done item is handled, returning true; any other item returns false. On a
        /// validation error the message is shown and the dialog stays open.
        /// </summary>
        public bool OnMenuItemClick(IMenuItem item) {
            if (item.ItemId == Resource.Id.DoneMenuItem) {
                string error = ViewModel.Validate();
                if (error == null) {
                    var newStatePath = this.ViewModel.AddStateFromOptions();
                    // A null path leaves the current database unchanged. The parent dialog is
                    // dismissed either way, so it must be a DialogFragment.
                    if (newStatePath != null) {
                        AppResources.ConfigurationManager.ChangeUserStateDatabasePath(newStatePath);
                    }
                    ((DialogFragment)(ParentFragment)).Dismiss();
                } else {
                    Popupper.Alert(Strings.T("StateManager_InvalidStateOptions"), error, Strings.T("Ok"));
                }
                return true;
            }
            return false;
        }

        #region "Nested classes"

        /// <summary>
        /// Spinner adapter over the view model's IPAInstruments list; if that list is null it
        /// reports a count of 0.
        /// </summary>
        public class DeviceModelAdapter : BaseAdapter<Instrument>, AdapterView.IOnItemSelectedListener {
            private readonly StateManagerViewModel m_viewModel;
            private readonly IPAPIMTestingStateOptionsFragment m_fragment;

            public DeviceModelAdapter(StateManagerViewModel viewModel, IPAPIMTestingStateOptionsFragment fragment) {
                this.m_fragment = fragment;
                this.m_viewModel = viewModel;
            }

            public override Instrument this[int position] => this.m_viewModel.IPAInstruments?[position];
            public override int Count => this.m_viewModel.IPAInstruments?.Count ?? 0;
            /// <summary>
            /// The item id is the instrument's hash code, or the position when the list or entry is
            /// null, so equal hash codes give equal ids.
            /// </summary>
            public override long GetItemId(int position) => this.m_viewModel.IPAInstruments?[position]?.GetHashCode() ?? position;

            public override AView GetView(int position, AView convertView, ViewGroup parent) {
                // Reuses convertView when one is given and only sets the label to the instrument's
                // Model.
                var view = convertView ?? this.m_fragment.Activity.LayoutInflater.Inflate(Resource.Layout.Choice_Item, parent, false);
                view.FindViewById<TextView>(Resource.Id.Label).Text = this.m_viewModel.IPAInstruments?[position]?.Model;
                return view;
            }

            public void OnItemSelected(AdapterView parent, AView view, int position, long id) {
                // Writes the picked instrument into the view model; any resulting
                // SelectedIPAInstrument notice reaches OnViewModelPropertyChanged. A null list
                // gives null.
                this.m_viewModel.SelectedIPAInstrument = this.m_viewModel.IPAInstruments?[position];
            }

            public void OnNothingSelected(AdapterView parent) {

            }
        }

        /// <summary>
        /// Follows the same pattern as DeviceModelAdapter, but over BandNames, which the fragment
        /// reloads after each instrument change.
        /// </summary>
        public class BandAdapter : BaseAdapter<String>, AdapterView.IOnItemSelectedListener {
            private readonly StateManagerViewModel m_viewModel;
            private readonly IPAPIMTestingStateOptionsFragment m_fragment;

            public BandAdapter(StateManagerViewModel viewModel, IPAPIMTestingStateOptionsFragment fragment) {
                this.m_fragment = fragment;
                this.m_viewModel = viewModel;
            }

            public override string this[int position] => this.m_viewModel.BandNames?[position];
            public override int Count => this.m_viewModel.BandNames?.Count ?? 0;
            /// <summary>
            /// The id is the band name's hash code, or the position when the list or name is null.
            /// </summary>
            public override long GetItemId(int position) => this.m_viewModel.BandNames?[position]?.GetHashCode() ?? position;

            public override AView GetView(int position, AView convertView, ViewGroup parent) {
                var view = convertView ?? this.m_fragment.Activity.LayoutInflater.Inflate(Resource.Layout.Choice_Item, parent, false);
                view.FindViewById<TextView>(Resource.Id.Label).Text = this.m_viewModel.BandNames?[position];
                return view;
            }

            public void OnItemSelected(AdapterView parent, AView view, int position, long id) {
                // The picked band goes into SelectedBandName; a null list gives null.
                this.m_viewModel.SelectedBandName = this.m_viewModel.BandNames?[position];
            }

            public void OnNothingSelected(AdapterView parent) {

            }
        }
        #endregion
    }
}
