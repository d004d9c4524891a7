/*
 * Maps a settings category shortcut to the panel view shown for it, building each panel type once
 * and reusing it afterwards. Known panel types get their concrete panel; others get a placeholder
 * label naming the type. The cache belongs to the converter instance, so separate instances build
 * separate panels.
 */
using System;
using System.Collections.Generic;
using Gardezo.Platform;
using Gardezo.UnifyMobile.Views.SettingsPanels;
using Gardezo.UnifyShared.ViewModels;
using System.Globalization;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Converters
{
    public class SettingsCategoryShortcutConverter : IValueConverter
    {
        [Preserve]
        public SettingsCategoryShortcutConverter() {
            // Entries are only ever added, never removed, so a panel lives as long as this
            // converter.
            m_viewCache = new Dictionary<SettingsPanelType, View>();
		}

		[Preserve]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value == null) {
                return null;
            }

            // A non-null value of another type becomes null here and throws at the PanelType
            // access below.
            var shortcut = value as SettingsViewModel.CategoryShortcut;

            // Returning the cached view keeps a panel's state when the user switches categories
            // and back.
            if (!m_viewCache.TryGetValue(shortcut.PanelType, out View view)) {
                view = CreatePanelView(shortcut.PanelType);
                m_viewCache.Add(shortcut.PanelType, view);
            }

            return view;
        }

        private View CreatePanelView(SettingsPanelType panelType) {
            switch (panelType) {
                case SettingsPanelType.AboutPanel: return new AboutSettingsPanel();
                case SettingsPanelType.GeneralPanel: return new GeneralSettingsPanel();
                case SettingsPanelType.UnitsPanel: return new UnitsSettingsPanel();
                case SettingsPanelType.ReportsPanel: return new ReportsSettingsPanel();
                default:
                    return new ContentView() {
                        Content = new Label() {
                            Text = string.Format("Empty {0} Settings Panel", panelType.ToString())
                        }
                    };
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }

        private Dictionary<SettingsPanelType, View> m_viewCache;
    }
}
