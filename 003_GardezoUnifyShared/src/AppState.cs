using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace Gardezo.UnifyShared
{
    /// <summary>
    /// The app's settings; ConfigurationManager saves them whenever one changes.
    /// </summary>
    public class AppState : ObservableObject
    {
        private bool m_isLightTheme;
        private bool m_isNavPinned;
        private string m_userStateDatabaseFileName;
        private bool m_isTraceSmoothingEnabled;
        private bool m_isHighResolutionSweepEnabled;

        public bool IsLightTheme
        {
            get => m_isLightTheme;
            set => Set(ref m_isLightTheme, value);
        }

        public bool IsNavPinned
        {
            get => m_isNavPinned;
            set => Set(ref m_isNavPinned, value);
        }

        /// <summary>
        /// The file name of the current user state in the states folder.
        /// </summary>
        public string UserStateDatabaseFileName
        {
            get => m_userStateDatabaseFileName;
            set => Set(ref m_userStateDatabaseFileName, value);
        }

        /// <summary>
        /// Experimental: sweeps are smoothed.
        /// </summary>
        public bool IsTraceSmoothingEnabled
        {
            get => m_isTraceSmoothingEnabled;
            set => Set(ref m_isTraceSmoothingEnabled, value);
        }

        /// <summary>
        /// Experimental: sweeps take twice the points.
        /// </summary>
        public bool IsHighResolutionSweepEnabled
        {
            get => m_isHighResolutionSweepEnabled;
            set => Set(ref m_isHighResolutionSweepEnabled, value);
        }

        /// <summary>
        /// The what's-new images the user has already seen.
        /// </summary>
        public List<string> SeenWhatsNewImages { get; set; } = new List<string>();
    }
}
