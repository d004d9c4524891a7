/*
 * Keeps an observable list of reachable instruments in step with what a discovery scan finds, and
 * lets the view connect and disconnect them. Refresh is the single entry point: it reuses a scan
 * that is still running, and RefreshInstruments does the work in order, checking permission,
 * scanning off the UI thread, reading identities, then merging on the main thread. IsRefreshing is
 * true for exactly the life of a scan. The constructor starts the first scan at once.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Gardezo.CaaCore;

namespace Gardezo.UnifyShared.ViewModels
{
    /// <summary>
    /// The reachable instruments with their identity and connection state.
    /// </summary>
    public class DevicesViewModel : ViewModelBase
    {
        /// <summary>
        /// The scan in flight, or the last one; Refresh shares it with callers while it runs.
        /// </summary>
        private Task m_refresh;
        private bool m_isRefreshing;

        public DevicesViewModel()
        {
            // The command's result is not awaited; the task goes to ReportFailure.
            RefreshCommand = new RelayCommand(() => Refresh().ReportFailure());
            // The second lambda disables the command for a null parameter, so Connect never sees
            // null.
            ConnectCommand = new RelayCommand<InstrumentConnection>(i => Connect(i).ReportFailure(), i => i != null);
            DisconnectCommand = new RelayCommand<InstrumentConnection>(i => i.Disconnect(), i => i != null);

            // The list starts filling as soon as the view model exists, without waiting for a
            // command.
            Refresh().ReportFailure();
        }

        public ObservableCollection<InstrumentConnection> Instruments { get; } = new ObservableCollection<InstrumentConnection>();

        public bool IsRefreshing
        {
            get => m_isRefreshing;
            private set => Set(ref m_isRefreshing, value);
        }

        public RelayCommand RefreshCommand { get; }

        public RelayCommand<InstrumentConnection> ConnectCommand { get; }

        public RelayCommand<InstrumentConnection> DisconnectCommand { get; }

        /// <summary>
        /// Lists the reachable instruments, asking each new one for its identity; while a refresh
        /// runs, gives that one.
        /// </summary>
        public Task Refresh()
        {
            // The lock on Instruments makes the check and the replacement of m_refresh one step,
            // so two callers at once cannot start two scans.
            lock (Instruments)
            {
                if (m_refresh == null || m_refresh.IsCompleted)
                {
                    m_refresh = RefreshInstruments();
                }

                return m_refresh;
            }
        }

        /// <summary>
        /// Connects the instrument once the connection permission is granted; a refusal connects
        /// nothing.
        /// </summary>
        private static async Task Connect(InstrumentConnection instrument)
        {
            if (await AppResources.Permitter.CheckAndRequestBluetoothConnectionPermission())
            {
                await instrument.Connect();
            }
        }

        private async Task RefreshInstruments()
        {
            IsRefreshing = true;
            try
            {
                // A refusal lists nothing and offers the app's settings.
                if (!await AppResources.Permitter.CheckAndRequestBluetoothDiscoveryPermission())
                {
                    await AppResources.Permitter.RequestBluetoothPermissionChange();
                    return;
                }

                // The scan runs on a pool thread so the caller's thread is not held while it
                // searches.
                var found = await Task.Run(() => CaaManager.FindInstruments());
                // Only instruments whose Model is still null are asked; one that already has an
                // identity is not read again.
                foreach (var instrument in found.Where(i => i.Model == null))
                {
                    try
                    {
                        await instrument.ReadIdentity();
                    }
                    catch (System.Exception ex)
                    {
                        // A failed identity read is reported and the loop moves on; that
                        // instrument stays in the list of found ones.
                        AppResources.NotificationManager.AddSystemExceptonNotification(ex);
                    }
                }

                // Instruments is bound to the UI, so it is changed only on the main thread.
                await UiTasks.OnMainThread(() =>
                {
                    // ToList takes a snapshot first, because removing from Instruments while
                    // Except enumerates it would break the enumeration.
                    foreach (var gone in Instruments.Except(found).ToList())
                    {
                        Instruments.Remove(gone);
                    }

                    // Adding only what is missing keeps instruments that were already listed as
                    // the same objects.
                    foreach (var instrument in found.Except(Instruments).ToList())
                    {
                        Instruments.Add(instrument);
                    }
                });
            }
            finally
            {
                // Reset in finally, so a refused permission or a failed scan also ends the
                // refreshing state.
                IsRefreshing = false;
            }
        }
    }
}
