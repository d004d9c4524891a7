namespace Gardezo.UnifyShared.ViewModels
{
    public enum SettingsPanelType
    {
        AboutPanel,
        GeneralPanel,
        UnitsPanel,
        ReportsPanel,
    }

    public enum ConfigurationState
    {
        Configured,
        NotApplicable,
        EnvironmentConfigurationFailure,
        NotLicensed,
        ConfigurationFailure,
    }

    /// <summary>
    /// The settings pages: a category list, each opening its panel.
    /// </summary>
    public class SettingsViewModel
    {
        public class CategoryShortcut
        {
            public CategoryShortcut(SettingsPanelType panelType)
            {
                PanelType = panelType;
            }

            public SettingsPanelType PanelType { get; }
        }
    }
}
