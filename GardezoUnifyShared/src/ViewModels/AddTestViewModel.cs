/*
 * Drives the page for adding a test. Refresh fills Instruments from discovery once the Bluetooth
 * discovery permission is granted and keeps SelectedInstrument pointing at a listed entry. Add
 * checks the connection permission, connects the selected instrument and builds a ModeViewModel
 * for it with the chosen test type. It then hands that model to navigation on the main thread.
 * Both commands start their task through ReportFailure, so an exception becomes a notification
 * rather than reaching the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Gardezo.CaaCore;
using Gardezo.UnifyShared.Enums;

namespace Gardezo.UnifyShared.ViewModels
{
    /// <summary>
    /// Picks a reachable instrument and a test type, and adds that test.
    /// </summary>
    public class AddTestViewModel : ViewModelBase
    {
        private InstrumentConnection m_selectedInstrument;
        private InstrumentType m_selectedTestType = InstrumentType.CableAntennaAnalyzer;

        public AddTestViewModel()
        {
            RefreshCommand = new RelayCommand(() => Refresh().ReportFailure());
            // Add can run only while an instrument is selected.
            AddCommand = new RelayCommand(() => Add().ReportFailure(), () => SelectedInstrument != null);
        }

        public ObservableCollection<InstrumentConnection> Instruments { get; } = new ObservableCollection<InstrumentConnection>();

        /// <summary>
        /// Every InstrumentType value except Unknown, in the enum's own order.
        /// </summary>
        public IList<InstrumentType> TestTypes { get; } = Enum.GetValues(typeof(InstrumentType)).Cast<InstrumentType>().Where(t => t != InstrumentType.Unknown).ToList();

        public InstrumentConnection SelectedInstrument
        {
            get => m_selectedInstrument;
            set
            {
                if (Set(ref m_selectedInstrument, value))
                {
                    // Makes bound controls check Add's availability again after the selection
                    // changes.
                    AddCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public InstrumentType SelectedTestType
        {
            get => m_selectedTestType;
            set => Set(ref m_selectedTestType, value);
        }

        public RelayCommand RefreshCommand { get; }

        public RelayCommand AddCommand { get; }

        /// <summary>
        /// Lists the reachable instruments again; without the discovery permission, none, and
        /// offers the app's settings.
        /// </summary>
        public async Task Refresh()
        {
            // Cleared first, so a refused permission leaves the list empty.
            Instruments.Clear();
            if (!await AppResources.Permitter.CheckAndRequestBluetoothDiscoveryPermission())
            {
                await AppResources.Permitter.RequestBluetoothPermissionChange();
                return;
            }

            foreach (var instrument in CaaManager.FindInstruments())
            {
                Instruments.Add(instrument);
            }

            // Keeps the selection while the new list holds it. Otherwise it moves to the first
            // entry, or to null when nothing was found, which disables Add.
            if (!Instruments.Contains(SelectedInstrument))
            {
                SelectedInstrument = Instruments.FirstOrDefault();
            }
        }

        /// <summary>
        /// Connects the selected instrument, creates the test and shows its page; without the
        /// connection permission, adds nothing (null).
        /// </summary>
        public async Task<ModeViewModel> Add()
        {
            // Taken before the permission prompt is awaited, so changing the selection during the
            // prompt does not change which instrument is used.
            var instrument = SelectedInstrument;
            if (!await AppResources.Permitter.CheckAndRequestBluetoothConnectionPermission())
            {
                return null;
            }

            // The instrument is connected before the test's view model is built for it.
            await instrument.Connect();

            var mode = new ModeViewModel(instrument, SelectedTestType);
            // Navigation changes UI-bound state, so it runs on the main thread. Add finishes only
            // after AddTest has run there.
            await UiTasks.OnMainThread(() => AppResources.NavigationViewModel.AddTest(mode));
            return mode;
        }
    }
}
