/*
 * Runs the mode screen. It binds a ModeViewModel and shows a dialog on a shared DialogLayout when
 * the view model raises one of its configuration-request events. Each handler builds its dialog
 * once on a background task, keeps it in a field and shows that same dialog on later requests.
 * Errors from building or showing a dialog are reported through NotificationManager. Size changes
 * refresh the view model's axes, the back button asks the layout to close its dialog, and Dispose
 * removes the kept dialogs from the layout. The tag dialog also gets a validator and a closing
 * callback that passes the edited tag back through the request's message action.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Gardezo.Platform;
using Gardezo.UnifyMobile.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Gardezo.UnifyMobile.Views.Dialogs;
using static Gardezo.UnifyShared.AppResources;
using Gardezo.UnifyShared.Generic.ViewModels;
using Gardezo.UnifyShared.ViewModels;


namespace Gardezo.UnifyMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class ModeView : PageView
    {
        private DialogLayout m_dialogLayout;
        private ModeViewModel m_vm;

        /// <summary>
        /// Bindable property behind CommandTextIsVisible. It starts false, binds one-way, and
        /// ToggleCommandTextVisiblity flips it.
        /// </summary>
        public Xamarin.Forms.BindableProperty CommandTextIsVisibleProperty = Xamarin.Forms.BindableProperty.Create(nameof(CommandTextIsVisible), typeof(bool), typeof(ModeView), false, Xamarin.Forms.BindingMode.OneWay);

        public bool CommandTextIsVisible
        {
            get => (bool)base.GetValue(CommandTextIsVisibleProperty);
            set => base.SetValue(CommandTextIsVisibleProperty, value);
        }

        private RelayCommand m_toggleCommandTextVisibility;

        /// <summary>
        /// Created on first access and reused after that. Running it inverts CommandTextIsVisible,
        /// so false becomes true and the next run sets it back to false.
        /// </summary>
        public RelayCommand ToggleCommandTextVisiblity => m_toggleCommandTextVisibility ?? (m_toggleCommandTextVisibility = new RelayCommand(
            () => { CommandTextIsVisible = !CommandTextIsVisible; },
            false
        ));


        /// <summary>
        /// The page goes to the base PageView. The DialogLayout is the shared host for every dialog
        /// opened from this view.
        /// </summary>
        public ModeView(Page page, DialogLayout dialogLayout, ModeViewModel vm) : base(page)
        {
            this.InitializeComponent();

            m_dialogLayout = dialogLayout;
            m_vm = vm;

            BindingContext = m_vm;

            // Each request event is routed to one handler below. The tag edit request comes from
            // the nested TagsViewModel, not from the mode view model itself.
            m_vm.ChannelsConfigurationRequest += OnChannelsConfigurationRequest;
            m_vm.TracesConfigurationRequest += OnTracesConfigurationRequest;
            m_vm.ExperimentalSettingsRequest += OnExperimentalSettingsRequest;
            m_vm.TraceHoldConfigurationRequest += OnTraceHoldConfigurationRequest;
            m_vm.MarkersConfigurationRequest += OnMarkersConfigurationRequest;
            m_vm.LimitsConfigurationRequest += OnLimitsConfigurationRequest;
            m_vm.TagsViewModel.EditTagRequest += OnEditTagRequest;
        }

        /// <summary>
        /// Takes each of the seven dialog fields off the shared layout, because the layout outlives
        /// this view.
        /// </summary>
        public override void Dispose()
        {
            m_dialogLayout.Remove(m_channelsConfigurationDialog);
            m_dialogLayout.Remove(m_tracesConfigurationDialog);
            m_dialogLayout.Remove(m_experimentalSettingsDialog);
            m_dialogLayout.Remove(m_traceHoldConfigurationDialog);
            m_dialogLayout.Remove(m_markersConfigurationDialog);
            m_dialogLayout.Remove(m_limitsConfigurationDialog);
            m_dialogLayout.Remove(m_editTagDialog);
        }

        /// <summary>
        /// Last size for which axes were refreshed. Both start at 0, so the first non-zero
        /// allocation always triggers a refresh.
        /// </summary>
        double m_width, m_height;

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Axes are refreshed when the width or the height differs from the last refreshed
            // size. For example, going from 400x800 to 400x600 changes only the height and
            // refreshes. A null view model means the constructor has not finished.
            if (m_vm != null && (width != m_width || height != m_height))
            {
                m_vm.RefreshAxes();
                m_width = width;
                m_height = height;
            }
        }

        /// <summary>
        /// Unlike the channel dialogs further down, this one receives the whole mode view model
        /// rather than SelectedChannel.
        /// </summary>
        private ChannelsConfigurationDialog m_channelsConfigurationDialog;
        private async void OnChannelsConfigurationRequest(object sender, EventArgs e)
        {
            try
            {
                if (m_channelsConfigurationDialog == null)
                {
                    // The dialog is constructed on a thread-pool task and awaited, so the cache
                    // field is filled before Show runs.
                    await Task.Run(() =>
                    {
                        return m_channelsConfigurationDialog = new ChannelsConfigurationDialog(m_vm, m_dialogLayout);
                    });
                }

                // Runs on every request, whether the dialog was just built or taken from the
                // field.
                await m_dialogLayout.Show(m_channelsConfigurationDialog);
            }
            catch (Exception ex)
            {
                // An async void handler has no caller to pass an exception to, so failures become
                // system notifications instead.
                NotificationManager.AddSystemExceptonNotification(ex);
            }
        }

        private TracesConfigurationDialog m_tracesConfigurationDialog;
        private async void OnTracesConfigurationRequest(object sender, EventArgs e)
        {
            try
            {
                if (m_tracesConfigurationDialog == null)
                {
                    await Task.Run(() =>
                    {
                        // SelectedChannel is read only when the dialog is first built. Later
                        // requests reuse the dialog created with the channel selected at that
                        // first request.
                        return m_tracesConfigurationDialog = new TracesConfigurationDialog(m_vm.SelectedChannel, m_dialogLayout);
                    });
                }

                await m_dialogLayout.Show(m_tracesConfigurationDialog);
            }
            catch (Exception ex)
            {
                NotificationManager.AddSystemExceptonNotification(ex);
            }
        }

        private ExperimentalSettingsDialog m_experimentalSettingsDialog;
        private async void OnExperimentalSettingsRequest(object sender, EventArgs e)
        {
            try
            {
                if (m_experimentalSettingsDialog == null)
                {
                    await Task.Run(() =>
                    {
                        // The settings view model is created once, together with the dialog, and
                        // is kept for as long as the dialog is.
                        return m_experimentalSettingsDialog = new ExperimentalSettingsDialog(new ExperimentalSettingsViewModel(), m_dialogLayout);
                    });
                }

                await m_dialogLayout.Show(m_experimentalSettingsDialog);
            }
            catch (Exception ex)
            {
                NotificationManager.AddSystemExceptonNotification(ex);
            }
        }

        private TraceHoldConfigurationDialog m_traceHoldConfigurationDialog;
        private async void OnTraceHoldConfigurationRequest(object sender, EventArgs e)
        {
            try
            {
                if (m_traceHoldConfigurationDialog == null)
                {
                    await Task.Run(() =>
                    {
                        return m_traceHoldConfigurationDialog = new TraceHoldConfigurationDialog(m_vm.SelectedChannel, m_dialogLayout);
                    });
                }

                await m_dialogLayout.Show(m_traceHoldConfigurationDialog);
            }
            catch (Exception ex)
            {
                NotificationManager.AddSystemExceptonNotification(ex);
            }
        }

        private MarkersConfigurationDialog m_markersConfigurationDialog;
        private async void OnMarkersConfigurationRequest(object sender, EventArgs e)
        {
            try
            {
                if (m_markersConfigurationDialog == null)
                {
                    await Task.Run(() =>
                    {
                        return m_markersConfigurationDialog = new MarkersConfigurationDialog(m_vm.SelectedChannel, m_dialogLayout);
                    });
                }

                await m_dialogLayout.Show(m_markersConfigurationDialog);
            }
            catch (Exception ex)
            {
                NotificationManager.AddSystemExceptonNotification(ex);
            }
        }

        private LimitsConfigurationDialog m_limitsConfigurationDialog;
        private async void OnLimitsConfigurationRequest(object sender, EventArgs e)
        {
            try
            {
                if (m_limitsConfigurationDialog == null)
                {
                    await Task.Run(() =>
                    {
                        return m_limitsConfigurationDialog = new LimitsConfigurationDialog(m_vm.SelectedChannel, m_dialogLayout);
                    });
                }

                await m_dialogLayout.Show(m_limitsConfigurationDialog);
            }
            catch (Exception ex)
            {
                NotificationManager.AddSystemExceptonNotification(ex);
            }
        }

        /// <summary>
        /// The one dialog that is reconfigured on every request. Title and placeholder are set once
        /// after creation. Value, Validate and Closing are replaced each time so they refer to the
        /// current request e.
        /// </summary>
        private TagEditDialog m_editTagDialog;
        private async void OnEditTagRequest(object sender, NotificationMessageAction<Tuple<string, bool>> e)
        {
            try
            {
                if (m_editTagDialog == null)
                {
                    await Task.Run(() =>
                    {
                        return m_editTagDialog = new TagEditDialog(m_dialogLayout);
                    });

                    m_editTagDialog.Title = Gardezo.UnifyShared.Strings.T("EditTag");
                    m_editTagDialog.Placeholder = "Enter tag";
                }

                // e.Notification is the tag being edited. It is both the initial text and the
                // original value used in the duplicate check.
                m_editTagDialog.Value = e.Notification;
                m_editTagDialog.Validate = () =>
                    {
                        bool isEmpty = string.IsNullOrWhiteSpace(m_editTagDialog.Value);
                        // Keeping the original value is allowed. Any other value is rejected if
                        // the user's tagset already contains it: editing "A" to "A" passes, but
                        // editing it to an existing "B" fails.
                        bool isDuplicate = m_editTagDialog.Value != e.Notification && ConfigurationManager.UserState.Tagset.Any(s => s.Equals(m_editTagDialog.Value));

                        // Empty or whitespace-only text is rejected as well as duplicates.
                        return !isEmpty && !isDuplicate;
                    };

                m_editTagDialog.Closing = (s, confirmed) =>
                    {
                        if (confirmed)
                        {
                            // Only a confirmed close runs the message action, with the new value
                            // and the dialog's UpdateReports flag. A cancelled close leaves e
                            // unexecuted.
                            e.Execute(new Tuple<string, bool>(m_editTagDialog.Value, m_editTagDialog.UpdateReports));
                        }
                    };

                await m_dialogLayout.Show(m_editTagDialog);
            }
            catch (Exception ex)
            {
                NotificationManager.AddSystemExceptonNotification(ex);
            }
        }

        /// <summary>
        /// Returning true marks the back press as handled here. The dialog close continues
        /// asynchronously after this method returns.
        /// </summary>
        public override bool OnBackButtonPressed()
        {
            CloseDialog();
            return true;
        }

        /// <summary>
        /// async void so that OnBackButtonPressed can return its result without waiting for the
        /// close.
        /// </summary>
        private async void CloseDialog()
        {
            await m_dialogLayout.Close();
        }
    }
}
