/*
 * Builds the settings panels as plain stack layouts. The about panel shows the version and device
 * name, the general panel binds two switches to the app state, and the units and reports panels
 * show only their heading.
 */
using Gardezo.Platform;
using Gardezo.UnifyShared;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.SettingsPanels
{
    /// <summary>
    /// The app's version and device.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class AboutSettingsPanel : StackLayout
    {
        public AboutSettingsPanel()
        {
            // Both values are read once, when the panel is built, so they are empty until
            // InitModel has run.
            Children.Add(new Label { Text = Strings.T("Version") + " " + AppResources.Version });
            Children.Add(new Label { Text = AppResources.DeviceName });
        }
    }

    /// <summary>
    /// Switches the theme and the pinned menu.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class GeneralSettingsPanel : StackLayout
    {
        public GeneralSettingsPanel()
        {
            // Binds to the shared AppState, so each switch writes its setting directly into it
            // through a two-way binding.
            BindingContext = AppResources.ConfigurationManager.AppState;
            Children.Add(Setting("LightTheme", nameof(AppState.IsLightTheme)));
            Children.Add(Setting("PinMenu", nameof(AppState.IsNavPinned)));
        }

        private static View Setting(string key, string path)
        {
            var toggle = new Switch();
            toggle.SetBinding(Switch.IsToggledProperty, path, BindingMode.TwoWay);
            return new StackLayout { Orientation = StackOrientation.Horizontal, Children = { new Label { Text = Strings.T(key) }, toggle } };
        }
    }

    /// <summary>
    /// Shows only a translated heading and no settings.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class UnitsSettingsPanel : StackLayout
    {
        public UnitsSettingsPanel()
        {
            Children.Add(new Label { Text = Strings.T("Units") });
        }
    }

    [Preserve(AllMembers = true)]
    public class ReportsSettingsPanel : StackLayout
    {
        public ReportsSettingsPanel()
        {
            Children.Add(new Label { Text = Strings.T("Reports") });
        }
    }
}
