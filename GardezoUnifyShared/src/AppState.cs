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
        /// The what's-new images the user has already seen.
        /// </summary>
        public List<string> SeenWhatsNewImages { get; set; } = new List<string>();
    }
}
