/*
 * Lists the calibration collections of every connected instrument and lets the user make one
 * instrument identify itself. A refresh runs at construction, on the refresh command and on each
 * CaaManager connection change. Overlapping refreshes are sorted out by a version counter: only
 * the refresh that started last may fill Collections or clear IsRefreshing. All changes to bound
 * state go through UiTasks.OnMainThread.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Gardezo.CaaCore;
using Gardezo.UnifyShared.Models.Calibration;

namespace Gardezo.UnifyShared.ViewModels.Calibration
{
    /// <summary>
    /// The calibration collections of the connected instruments; listed again whenever an
    /// instrument connects or disconnects.
    /// </summary>
    public class CalibrationViewModel : ViewModelBase
    {
        /// <summary>
        /// Goes up once for each refresh started; a refresh holds on to its own number and compares
        /// it with this one.
        /// </summary>
        private int m_version;
        private bool m_isRefreshing;

        public CalibrationViewModel()
        {
            RefreshCommand = new RelayCommand(() => Refresh().ReportFailure());
            IdentifyCommand = new RelayCommand<CalCollection>(c => Identify(c).ReportFailure(), c => c != null);
            // Any connect or disconnect starts a fresh refresh, which makes any refresh still
            // running out of date.
            CaaManager.ConnectionChanged += (s, e) => Refresh().ReportFailure();

            Refresh().ReportFailure();
        }

        public ObservableCollection<CalCollection> Collections { get; } = new ObservableCollection<CalCollection>();

        /// <summary>
        /// True while the latest refresh runs.
        /// </summary>
        public bool IsRefreshing
        {
            get => m_isRefreshing;
            private set => Set(ref m_isRefreshing, value);
        }

        public RelayCommand RefreshCommand { get; }

        public RelayCommand<CalCollection> IdentifyCommand { get; }

        /// <summary>
        /// Asks each connected instrument for its collections and their status; only the latest
        /// refresh fills the list.
        /// </summary>
        public async Task Refresh()
        {
            // Taken atomically. For example, refresh A gets 1 and refresh B gets 2; when A
            // finishes after B, its results are dropped.
            int version = System.Threading.Interlocked.Increment(ref m_version);
            IsRefreshing = true;
            try
            {
                var collections = new System.Collections.Generic.List<CalCollection>();
                foreach (var instrument in CaaManager.ConnectedInstruments)
                {
                    // Instruments and collections are queried one at a time, each status awaited
                    // before the next.
                    foreach (string name in await instrument.GetCalCollections())
                    {
                        collections.Add(new CalCollection(instrument, name, await instrument.GetCalStatus(name)));
                    }
                }

                await UiTasks.OnMainThread(() =>
                {
                    // The version check and the fill happen together under the lock, so an
                    // out-of-date refresh can never partly replace the list.
                    lock (Collections)
                    {
                        if (version != m_version)
                        {
                            return;
                        }

                        Collections.Clear();
                        foreach (var collection in collections)
                        {
                            Collections.Add(collection);
                        }
                    }
                });
            }
            finally
            {
                // Runs after failures too. Only the latest refresh clears the flag, so an older
                // one finishing cannot hide a newer one's progress.
                if (version == m_version)
                {
                    IsRefreshing = false;
                }
            }
        }

        /// <summary>
        /// Makes the collection's instrument signal itself and reads the collection's status again.
        /// </summary>
        public async Task Identify(CalCollection collection)
        {
            await collection.Instrument.Identify();
            var status = await collection.Instrument.GetCalStatus(collection.Name);
            // The status is bound, so it is set on the main thread.
            await UiTasks.OnMainThread(() => collection.Status = status);
        }
    }
}
