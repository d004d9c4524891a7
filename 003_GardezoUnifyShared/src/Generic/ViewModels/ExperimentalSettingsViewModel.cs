using GalaSoft.MvvmLight;

namespace Gardezo.UnifyShared.Generic.ViewModels
{
    /// <summary>
    /// The experimental measurement switches, kept in AppState.
    /// </summary>
    public class ExperimentalSettingsViewModel : ViewModelBase
    {
        private readonly AppState m_appState = AppResources.ConfigurationManager.AppState;

        public ExperimentalSettingsViewModel()
        {
            m_appState.PropertyChanged += (s, e) => RaisePropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Averages each level of a sweep with its neighbours.
        /// </summary>
        public bool IsTraceSmoothingEnabled
        {
            get => m_appState.IsTraceSmoothingEnabled;
            set => m_appState.IsTraceSmoothingEnabled = value;
        }

        /// <summary>
        /// Sweeps with twice the points, less one.
        /// </summary>
        public bool IsHighResolutionSweepEnabled
        {
            get => m_appState.IsHighResolutionSweepEnabled;
            set => m_appState.IsHighResolutionSweepEnabled = value;
        }
    }
}
