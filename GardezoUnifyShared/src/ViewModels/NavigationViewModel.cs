/*
 * Holds the app's navigation: the list of menu shortcuts, the page being shown, whether the menu
 * is visible, and whether it is pinned, read from the saved app state. The five fixed pages come
 * first, in a set order, and each test added later gets its own shortcut after them, carrying its
 * ModeViewModel. Dialog requests and notifications leave as events for the platform to handle.
 * Closing a test removes its shortcut and, if it was on screen, moves the display back to the
 * first fixed page.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Gardezo.Platform;
using Gardezo.UnifyShared.Notifications;

namespace Gardezo.UnifyShared.ViewModels
{
    /// <summary>
    /// App navigation: the page shortcuts (the fixed pages, then one per added test), the page
    /// shown, and the menu's state.
    /// </summary>
    public class NavigationViewModel : ViewModelBase
    {
        /// <summary>
        /// Mode marks a test page. The other values name the fixed pages.
        /// </summary>
        public enum PageType
        {
            Devices,
            Calibration,
            Report,
            Notifications,
            Settings,
            Mode,
        }

        /// <summary>
        /// One entry of the navigation menu.
        /// </summary>
        public class PageShortcut
        {
            public PageShortcut(PageType type, string title, ModeViewModel mode = null)
            {
                Type = type;
                Title = title;
                Mode = mode;
            }

            public PageType Type { get; }

            public string Title { get; }

            /// <summary>
            /// The test shown by a test page; null for the fixed pages.
            /// </summary>
            public ModeViewModel Mode { get; }
        }

        /// <summary>
        /// Kept so NavPinned can read the current app state each time it is asked.
        /// </summary>
        private readonly ConfigurationManager m_configurationManager;
        private PageShortcut m_displayedPage;
        /// <summary>
        /// The menu starts visible.
        /// </summary>
        private bool m_navVisible = true;

        public NavigationViewModel(ConfigurationManager configurationManager, NotificationManager notificationManager)
        {
            m_configurationManager = configurationManager;

            // The order here is the menu's order, and Devices, being first, is where CloseTest
            // falls back to.
            PageShortcuts = new ObservableCollection<PageShortcut>
            {
                new PageShortcut(PageType.Devices, Strings.T("Page_Devices")),
                new PageShortcut(PageType.Calibration, Strings.T("Page_Calibration")),
                new PageShortcut(PageType.Report, Strings.T("Page_Report")),
                new PageShortcut(PageType.Notifications, Strings.T("Page_Notifications")),
                new PageShortcut(PageType.Settings, Strings.T("Page_Settings")),
            };

            // NavPinned has no field of its own, so this handler raises its change whenever the
            // app state's IsNavPinned changes.
            m_configurationManager.AppState.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(AppState.IsNavPinned))
                {
                    RaisePropertyChanged(nameof(NavPinned));
                }
            };

            // Re-raises each added notification with this view model as the sender.
            notificationManager.NotificationAdded += (s, e) => NotificationAlert?.Invoke(this, e);

            AddTestCommand = new RelayCommand(() => AddTestDialogRequest?.Invoke(this, EventArgs.Empty));
            ManageStatesCommand = new RelayCommand(() => StateManagerRequest?.Invoke(this, EventArgs.Empty));
            // Enabled only for shortcuts that carry a test, so the fixed pages cannot be closed.
            CloseTestCommand = new RelayCommand<PageShortcut>(CloseTest, shortcut => shortcut?.Mode != null);
        }

        public ObservableCollection<PageShortcut> PageShortcuts { get; }

        public PageShortcut DisplayedPage
        {
            get => m_displayedPage;
            set => Set(ref m_displayedPage, value);
        }

        public bool NavVisible
        {
            get => m_navVisible;
            set => Set(ref m_navVisible, value);
        }

        /// <summary>
        /// Read-only here. Changing it means changing AppState.IsNavPinned.
        /// </summary>
        public bool NavPinned => m_configurationManager.AppState.IsNavPinned;

        public event EventHandler<EventArgs<Notification>> NotificationAlert;

        public event EventHandler AddTestDialogRequest;

        /// <summary>
        /// Asks the platform to show the state manager.
        /// </summary>
        public event EventHandler StateManagerRequest;

        public RelayCommand AddTestCommand { get; }

        public RelayCommand ManageStatesCommand { get; }

        public RelayCommand<PageShortcut> CloseTestCommand { get; }

        /// <summary>
        /// Adds a page for the test and shows it.
        /// </summary>
        public PageShortcut AddTest(ModeViewModel mode)
        {
            // The shortcut is titled with the test's title and goes after every existing shortcut.
            var shortcut = new PageShortcut(PageType.Mode, mode.Title, mode);
            PageShortcuts.Add(shortcut);
            DisplayedPage = shortcut;
            return shortcut;
        }

        private void CloseTest(PageShortcut shortcut)
        {
            // The display moves away before the removal, so DisplayedPage never points at a
            // shortcut that is no longer in the list.
            if (DisplayedPage == shortcut)
            {
                DisplayedPage = PageShortcuts.First();
            }

            PageShortcuts.Remove(shortcut);
        }
    }
}
