/*
 * Hosts a report item's edit view model in a modal page and turns the view model's requests into
 * UI actions. The constructor binds the view model, hooks its property-change, configuration,
 * tag-edit and close events, and mirrors the visible toolbar items of the embedded page view onto
 * the page's own toolbar. The save and close commands are blocked while the page is busy, and
 * close asks before discarding modified data, then pops the modal. Configuration and tag dialogs
 * are built on first use, cached in fields and shown through a shared dialog layout. When the page
 * disappears, its handlers are detached and the view model is disposed.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using Gardezo.Platform;
using Gardezo.Report;

using Gardezo.UnifyShared;
using static Gardezo.UnifyShared.AppResources;
using Gardezo.UnifyShared.ViewModels;

using Gardezo.UnifyMobile.Views.Controls;

using Gardezo.UnifyMobile.Views.Dialogs;

namespace Gardezo.UnifyMobile.Views
{
    [Preserve(AllMembers = true)]
    public partial class ReportItemEditPage : ContentPage
    {
        public ReportItemEditPage(ReportItemEditViewModel vm)
        {
            InitializeComponent();

            BindingContext = vm;
            // The image view's source is bound to the view model's Image property, and the
            // converter turns that Base64 text into an image source.
            m_imageView.SetBinding(Image.SourceProperty, nameof(ReportItemEditViewModel.Image), converter: new Converters.Base64ToImageSourceConverter());
            // Raised once the binding context is set, so controls bound to the close command
            // re-read its can-execute state.
            CloseCommand.RaiseCanExecuteChanged();

            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
            ViewModel.MarkersConfigurationRequest += OnMarkersConfigurationRequest;
            ViewModel.TracesConfigurationRequest += OnTracesConfigurationRequest;
            ViewModel.LimitsConfigurationRequest += OnLimitsConfigurationRequest;
            ViewModel.TagsViewModel.EditTagRequest += OnEditTagRequest;
            ViewModel.CloseRequest += OnCloseRequest;

            // A visibility change on any toolbar item triggers a rebuild of the page toolbar; the
            // call after the loop does the first rebuild with no sender.
            foreach (var t in m_pageView.ToolbarItems)
            {
                t.PropertyChanged += OnToolbarItemPropertyChanged;
            }

            OnToolbarItemPropertyChanged(null, new System.ComponentModel.PropertyChangedEventArgs(nameof(DynamicToolbarItem.IsVisible)));
        }

        /// <summary>
        /// Rebuilds the page's ToolbarItems from only the visible items of the page view, keeping
        /// their order, whenever an item's IsVisible changes. Other property names are ignored.
        /// </summary>
        void OnToolbarItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DynamicToolbarItem.IsVisible))
            {
                // While the binding context is being applied, many items may toggle visibility in
                // turn; skipping here avoids one rebuild per item, and OnBindingContextChanged
                // does a single rebuild afterwards.
                if (this.m_isChangingBindingContext)
                {
                    return;
                }

                ToolbarItems.Clear();
                // ToList snapshots the visible items before the page toolbar is changed.
                foreach (var t in m_pageView.ToolbarItems.Where(item => item.IsVisible).ToList())
                {
                    ToolbarItems.Add(t);
                }
            }
        }

        protected override void OnBindingContextChanged()
        {
            // The flag brackets only the base call, where bindings on the toolbar items are
            // refreshed.
            m_isChangingBindingContext = true;
            base.OnBindingContextChanged();
            m_isChangingBindingContext = false;

            OnToolbarItemPropertyChanged(null, new System.ComponentModel.PropertyChangedEventArgs(nameof(DynamicToolbarItem.IsVisible)));
        }

        /// <summary>
        /// Casts the current binding context; it is null until a context is set.
        /// </summary>
        ReportItemEditViewModel ViewModel => (ReportItemEditViewModel)BindingContext;

        RelayCommand m_saveCommand;
        /// <summary>
        /// Forwards to the view model's save command. It can run only when the page is not busy and
        /// the view model allows saving; with no view model yet, only the busy state decides.
        /// </summary>
        public RelayCommand SaveCommand
        {
            get
            {
                return m_saveCommand ?? (m_saveCommand = new RelayCommand(
                () =>
                {
                    if (ViewModel.SaveCommand.CanExecute(null))
                    {
                        ViewModel.SaveCommand.Execute(null);
                    }
                },
                () => !IsBusy && (ViewModel == null || ViewModel.SaveCommand.CanExecute(null))));
            }
        }

        RelayCommand m_closeCommand;
        /// <summary>
        /// Asks for confirmation only when the view model reports modifications; for example, with
        /// IsModified true and Cancel chosen, the page stays open. Otherwise the modal page is
        /// popped.
        /// </summary>
        public RelayCommand CloseCommand
        {
            get
            {
                return m_closeCommand ?? (m_closeCommand = new RelayCommand(
                async () =>
                {
                    if (ViewModel.IsModified)
                    {
                        if (!await DisplayAlert(Strings.T("UnsavedChanges"), 
                            Strings.T("Reports_ItemUnsavedChanges_DiscardConfirmation"), 
                            Strings.T("Discard"), Strings.T("Cancel")))
                        {
                            return;
                        }
                    }

                    // Any exception from popping is caught here, so it does not escape the async
                    // lambda.
                    try
                    {
                        await Navigation.PopModalAsync();
                    }
                    catch
                    {
                    }
                }, 
                () => !IsBusy));
            }
        }

        /// <summary>
        /// Detaches the same six handlers the constructor attached, then disposes the view model.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (ViewModel != null)
            {
                ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
                ViewModel.MarkersConfigurationRequest -= OnMarkersConfigurationRequest;
                ViewModel.LimitsConfigurationRequest -= OnLimitsConfigurationRequest;
                ViewModel.TracesConfigurationRequest -= OnTracesConfigurationRequest;
                ViewModel.TagsViewModel.EditTagRequest -= OnEditTagRequest;
                ViewModel.CloseRequest -= OnCloseRequest;

                ViewModel.Dispose();
            }
        }

        /// <summary>
        /// Shows one reused entry dialog for editing a tag. The dialog is created on a worker
        /// thread on first use, and its title and placeholder are set only then. The value,
        /// validation and closing callbacks are replaced on every request so that they capture the
        /// current notification.
        /// </summary>
        async void OnEditTagRequest(object sender, NotificationMessageAction<string> e)
        {
            if (m_editTagDialog == null)
            {
                await Task.Run(()=>m_editTagDialog = new EntryDialog<string>(m_dialogLayout));
                m_editTagDialog.Title = Strings.T("EditTag");
                m_editTagDialog.Placeholder = "Enter tag";
            }

            m_editTagDialog.Value = e.Notification;
            // Rejects blank values, and rejects a changed value that is already in the user's
            // tagset. For example, editing "north" into an existing "south" fails, while keeping
            // "north" passes because it equals the original.
            m_editTagDialog.Validate = () =>
            {
                bool hasError = string.IsNullOrWhiteSpace(m_editTagDialog.Value);
                hasError |= m_editTagDialog.Value != e.Notification && AppResources.ConfigurationManager.UserState.Tagset.Any(s => s.Equals(m_editTagDialog.Value));
                return !hasError;
            };

            m_editTagDialog.Closing = (s,confirmed) =>
            {
                if (confirmed)
                {
                    // On confirmation, the edited value goes back through the message's callback;
                    // cancelling does nothing.
                    e.Execute(m_editTagDialog.Value);
                }
            };

            m_dialogLayout.Show(m_editTagDialog);
        }

        /// <summary>
        /// Returning true marks the hardware back button as handled, so the page closes only
        /// through the close command.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Reacts to three view model properties. Each update is dispatched to the main thread
        /// because it touches controls and command state.
        /// </summary>
        void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                case nameof(ReportItemEditViewModel.EditingPlot):
                    AppResources.MainThreadDispatcher.Invoke(
                        () =>
                        {
                            // The channel view is rebound to the view model's current channel
                            // whenever the plot being edited changes.
                            m_channelView.BindingContext = ViewModel.Channel;
                            SaveCommand.RaiseCanExecuteChanged();
                            CloseCommand.RaiseCanExecuteChanged();
                        });
                    break;

                case nameof(ReportItemEditViewModel.IsLoading):
                    AppResources.MainThreadDispatcher.Invoke(
                        () =>
                        {
                            // Busy mirrors loading, which disables both commands through their
                            // can-execute checks.
                            IsBusy = ViewModel.IsLoading;
                            CloseCommand.RaiseCanExecuteChanged();
                        });
                    break;

                case nameof(ReportItemEditViewModel.IsModified):
                    AppResources.MainThreadDispatcher.Invoke(() => SaveCommand.RaiseCanExecuteChanged());
                    break;
            }
        }

        /// <summary>
        /// A close requested by the view model takes the same path as the user's close, including
        /// the discard confirmation.
        /// </summary>
        void OnCloseRequest(object sender, EventArgs e)
        {
            if (CloseCommand.CanExecute(null))
            {
                CloseCommand.Execute(null);
            }
        }

        /// <summary>
        /// Each configuration dialog is built on a worker thread the first time it is requested,
        /// using the Channel current at that moment. It is then cached and shown again on later
        /// requests.
        /// </summary>
        async void OnTracesConfigurationRequest(object sender, EventArgs e)
        {
            if (m_tracesConfigurationDialog == null)
            {
                await Task.Run(()=>m_tracesConfigurationDialog = new TracesConfigurationDialog(ViewModel.Channel, m_dialogLayout));
            }

            m_dialogLayout.Show(m_tracesConfigurationDialog);
        }         

        async void OnMarkersConfigurationRequest(object sender, EventArgs e)
        {
            if (m_markersConfigurationDialog == null)
            {
                await Task.Run(()=>m_markersConfigurationDialog = new MarkersConfigurationDialog(ViewModel.Channel, m_dialogLayout));
            }

            m_dialogLayout.Show(m_markersConfigurationDialog);
        }

        async void OnLimitsConfigurationRequest(object sender, EventArgs e)
        {
            if (m_limitsConfigurationDialog == null)
            {
                await Task.Run(()=>m_limitsConfigurationDialog = new LimitsConfigurationDialog(ViewModel.Channel, m_dialogLayout));
            }

            m_dialogLayout.Show(m_limitsConfigurationDialog);
        }

        /// <summary>
        /// Set only during the base binding-context change, so that toolbar rebuilds wait until it
        /// finishes.
        /// </summary>
        bool m_isChangingBindingContext;
        EntryDialog<string> m_editTagDialog;
        TracesConfigurationDialog m_tracesConfigurationDialog;
        MarkersConfigurationDialog m_markersConfigurationDialog;
        LimitsConfigurationDialog m_limitsConfigurationDialog;        
    }
}
