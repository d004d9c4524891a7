/*
 * Runs one measurement test on one instrument. It builds a channel whose range comes from the
 * current state's template band when one matches, and sweeps the instrument into that channel
 * again and again while IsRunning is true. IsRunning starts a single loop task, Run, which checks
 * the flag before each sweep, so clearing it stops the loop after the sweep in progress. The
 * configuration commands only raise events for the page to open dialogs. AddToReport stores a
 * snapshot of the channel in the user state, and Dispose stops the loop and releases the
 * instrument unless another open test uses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Gardezo.CaaCore;
using Gardezo.UnifyShared.Enums;
using Gardezo.UnifyShared.Models;

namespace Gardezo.UnifyShared.ViewModels
{
    /// <summary>
    /// A test on one instrument: sweeps it into the channel while running, and asks the page for
    /// the configuration dialogs.
    /// </summary>
    public class ModeViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Read by the Run loop before each sweep.
        /// </summary>
        private bool m_isRunning;
        /// <summary>
        /// Set by Dispose; it keeps IsRunning false from then on and silences error notifications.
        /// </summary>
        private bool m_isDisposed;
        /// <summary>
        /// The running sweep loop, or the last one, so toggling cannot start a second loop beside
        /// it.
        /// </summary>
        private Task m_loop;

        public ModeViewModel(InstrumentConnection instrument, InstrumentType testType)
        {
            Instrument = instrument;

            // The localized name comes from a key built from the test type and is used in both the
            // title and the Y axis title.
            string measurement = Strings.T("Measurement_" + testType);
            Title = $"{measurement} - {instrument.Name}";

            var model = new ChannelModel { Title = Title, YAxisTitle = measurement + " (dB)" };
            var band = TemplateBand();
            // With no matching template band, the channel keeps ChannelModel's own default range.
            if (band != null)
            {
                model.StartHz = band.StartHz;
                model.StopHz = band.StopHz;
            }

            SelectedChannel = new ChannelViewModel(model);
            TagsViewModel = new TestTagsViewModel();

            ChannelsConfigurationCommand = new RelayCommand(() => ChannelsConfigurationRequest?.Invoke(this, EventArgs.Empty));
            TracesConfigurationCommand = new RelayCommand(() => TracesConfigurationRequest?.Invoke(this, EventArgs.Empty));
            ExperimentalSettingsCommand = new RelayCommand(() => ExperimentalSettingsRequest?.Invoke(this, EventArgs.Empty));
            TraceHoldConfigurationCommand = new RelayCommand(() => TraceHoldConfigurationRequest?.Invoke(this, EventArgs.Empty));
            MarkersConfigurationCommand = new RelayCommand(() => MarkersConfigurationRequest?.Invoke(this, EventArgs.Empty));
            LimitsConfigurationCommand = new RelayCommand(() => LimitsConfigurationRequest?.Invoke(this, EventArgs.Empty));
            RunCommand = new RelayCommand(() => IsRunning = !IsRunning);
            AddToReportCommand = new RelayCommand(() => AddToReport().ReportFailure());
        }

        public string Title { get; }

        public InstrumentConnection Instrument { get; }

        public ChannelViewModel SelectedChannel { get; }

        public TestTagsViewModel TagsViewModel { get; }

        public event EventHandler ChannelsConfigurationRequest;

        public event EventHandler TracesConfigurationRequest;

        public event EventHandler ExperimentalSettingsRequest;

        public event EventHandler TraceHoldConfigurationRequest;

        public event EventHandler MarkersConfigurationRequest;

        public event EventHandler LimitsConfigurationRequest;

        public RelayCommand ChannelsConfigurationCommand { get; }

        public RelayCommand TracesConfigurationCommand { get; }

        public RelayCommand ExperimentalSettingsCommand { get; }

        public RelayCommand TraceHoldConfigurationCommand { get; }

        public RelayCommand MarkersConfigurationCommand { get; }

        public RelayCommand LimitsConfigurationCommand { get; }

        /// <summary>
        /// Starts and stops sweeping.
        /// </summary>
        public RelayCommand RunCommand { get; }

        public RelayCommand AddToReportCommand { get; }

        /// <summary>
        /// True while the test sweeps again and again.
        /// </summary>
        public bool IsRunning
        {
            get => m_isRunning;
            set
            {
                // A new loop starts only when the flag really changes to true and no loop is
                // running. Turning it off and back on during a sweep lets the old loop carry on,
                // because its next check sees true.
                if (Set(ref m_isRunning, value && !m_isDisposed) && m_isRunning && (m_loop == null || m_loop.IsCompleted))
                {
                    m_loop = Run();
                }
            }
        }

        /// <summary>
        /// Sweeps the instrument once over the channel's range and hands the levels to the channel.
        /// </summary>
        public async Task Sweep()
        {
            // The channel and its range are read before the await, so the levels are stored with
            // the range they were swept over, even if settings change meanwhile.
            var channel = SelectedChannel;
            double start = channel.StartFrequency;
            double stop = channel.StopFrequency;

            channel.AddSweep(start, stop, await Instrument.Sweep(start, stop, channel.Points));
        }

        /// <summary>
        /// Stores a snapshot of the selected channel, with the test's tags and where and when it
        /// was taken, as an item of the current state's report.
        /// </summary>
        public async Task AddToReport()
        {
            // Without the location permission the item has no location, as without a fix.
            var location = await AppResources.Permitter.CheckAndRequestLocationPermission() ? await AppResources.Locator.GetLastKnownLocation() : null;
            // Subtitle lists every marker's FullText, separated by "; ", or is null when there are
            // no markers.
            var channel = SelectedChannel;
            var item = new ReportItemModel
            {
                Title = channel.Title,
                Subtitle = channel.Markers.Count == 0 ? null : string.Join("; ", channel.Markers.Select(m => m.FullText)),
                Measurer = $"{Instrument.Model} {Instrument.Serial}",
                Time = DateTime.Now,
                Tags = TagsViewModel.Tags.ToList(),
                Latitude = location?.Latitude,
                Longitude = location?.Longitude,
                Channel = channel.Model,
            };

            // The item is stored in serialized form in the current user state's report.
            AppResources.ConfigurationManager.UserState.AddReportItem(item.Serialize());
        }

        public void RefreshAxes()
        {
            SelectedChannel.RefreshAxes();
        }

        /// <summary>
        /// Stops sweeping and disconnects the instrument, unless another open test uses it.
        /// </summary>
        public void Dispose()
        {
            // Set first, so the IsRunning assignment below cannot be undone and Run will not
            // report the error that the disconnect may cause.
            m_isDisposed = true;
            IsRunning = false;
            // The instrument is shared by reference: another test page with the same
            // InstrumentConnection keeps it connected.
            if (!AppResources.NavigationViewModel.PageShortcuts.Any(s => s.Mode != null && s.Mode != this && s.Mode.Instrument == Instrument))
            {
                Instrument.Disconnect();
            }
        }

        private async Task Run()
        {
            while (IsRunning)
            {
                try
                {
                    await Sweep();
                }
                catch (Exception ex)
                {
                    // A failed sweep ends the loop, because the while condition then reads false.
                    IsRunning = false;
                    if (!m_isDisposed)
                    {
                        AppResources.NotificationManager.AddSystemExceptonNotification(ex);
                    }
                }
            }
        }

        /// <summary>
        /// The band of the IPA template the current state was made from, if any.
        /// </summary>
        private static UnifyShared.Instrument.Band TemplateBand()
        {
            var state = AppResources.ConfigurationManager.UserState;
            // A state with no instrument model, or no state at all, means no template band.
            if (state?.InstrumentModel == null)
            {
                return null;
            }

            string model = state.InstrumentModel;
            string bandName = state.BandName;
            // Null when the model is not in the catalogue or has no band with that name.
            return UnifyShared.Instrument.IPACatalogue.FirstOrDefault(i => i.Model == model)?.Bands.FirstOrDefault(b => b.Name == bandName);
        }
    }
}
