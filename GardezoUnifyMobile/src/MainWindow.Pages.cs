/*
 * Maps a navigation shortcut to a new page view backed by a fresh view model. Every view is given
 * m_contentPage, and any shortcut that carries a Mode becomes a ModeView whatever its Type.
 */
using Gardezo.UnifyMobile.Views;
using Gardezo.UnifyMobile.Views.Controls;
using Gardezo.UnifyShared.ViewModels;
using Gardezo.UnifyShared.ViewModels.Calibration;

namespace Gardezo.UnifyMobile
{
    public partial class MainWindow
    {
        /// <summary>
        /// Builds the page view of a shortcut: a test's ModeView, else the fixed page of its type;
        /// the view takes the shortcut's title.
        /// </summary>
        private PageView CreatePageView(NavigationViewModel.PageShortcut shortcut)
        {
            PageView view;
            // A non-null Mode overrides Type, so a shortcut of type Settings that has a Mode still
            // yields a ModeView.
            switch (shortcut.Mode != null ? NavigationViewModel.PageType.Mode : shortcut.Type)
            {
                case NavigationViewModel.PageType.Devices:
                    // Each call creates a new view model, so no state carries over from an earlier
                    // page of the same type.
                    view = new DevicesView(m_contentPage, new DevicesViewModel());
                    break;
                case NavigationViewModel.PageType.Calibration:
                    view = new CalibrationView(m_contentPage, new CalibrationViewModel());
                    break;
                case NavigationViewModel.PageType.Report:
                    view = new ReportView(m_contentPage, new ReportViewModel());
                    break;
                case NavigationViewModel.PageType.Notifications:
                    view = new NotificationsView(m_contentPage, new NotificationsViewModel());
                    break;
                case NavigationViewModel.PageType.Settings:
                    view = new SettingsView(m_contentPage, new SettingsViewModel());
                    break;
                // Also reached for any type not listed above; ModeView then receives the
                // shortcut's Mode as it is, which may be null.
                default:
                    view = new ModeView(m_contentPage, m_dialogLayout, shortcut.Mode);
                    break;
            }

            view.Title = shortcut.Title;
            return view;
        }
    }
}
