/*
 * Offers one category shortcut per SettingsPanelType value, in declaration order, and tracks which
 * shortcut's panel is shown; the first shortcut is selected at start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;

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
        NotApplicable,
        EnvironmentConfigurationFailure,
        NotLicensed,
        ConfigurationFailure,
    }

    /// <summary>
    /// The settings pages: a category list, each opening its panel.
    /// </summary>
    public class SettingsViewModel : ViewModelBase
    {
        private CategoryShortcut m_selectedCategory;

        public class CategoryShortcut
        {
            public CategoryShortcut(SettingsPanelType panelType)
            {
                PanelType = panelType;
            }

            public SettingsPanelType PanelType { get; }

            /// <summary>
            /// The localization key is "Settings_" plus the enum name; for example, UnitsPanel
            /// looks up "Settings_UnitsPanel".
            /// </summary>
            public string Title => Strings.T("Settings_" + PanelType);
        }

        public SettingsViewModel()
        {
            Categories = Enum.GetValues(typeof(SettingsPanelType)).Cast<SettingsPanelType>().Select(type => new CategoryShortcut(type)).ToList();
            // The field is assigned directly, so no change notification is raised during
            // construction.
            m_selectedCategory = Categories[0];
        }

        /// <summary>
        /// One shortcut per panel.
        /// </summary>
        public IList<CategoryShortcut> Categories { get; }

        /// <summary>
        /// The category whose panel is shown.
        /// </summary>
        public CategoryShortcut SelectedCategory
        {
            get => m_selectedCategory;
            set => Set(ref m_selectedCategory, value);
        }
    }
}
