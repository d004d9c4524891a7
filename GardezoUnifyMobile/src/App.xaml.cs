/*
 * Holds the app-wide theme colors in the application resource dictionary and offers helpers to
 * reach the app, its resources and the visible page. The constructor applies the current theme,
 * subscribes to AppState changes and only then builds MainWindow, whose own theme handler reads
 * the colors written here. Each IsLightTheme change rewrites the same set of resource keys.
 * Anything that looks a key up again then gets the new theme's color.
 */
using Gardezo.UnifyMobile.Views;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Gardezo.UnifyShared;

namespace Gardezo.UnifyMobile
{
    public partial class App : Application
    {
        public static int ScreenWidth { get; set; }
        public static int ScreenHeight { get; set; }

        /// <summary>
        /// Returns null when the main page is not a MainWindow or its Detail is not a
        /// NavigationPage; otherwise it returns the top page of that navigation stack.
        /// </summary>
        public static Page GetVisiblePage()
        {
            return ((Application.Current?.MainPage as MainWindow)?.Detail as NavigationPage)?.CurrentPage;
        }

        /// <summary>
        /// A missing key yields default(T), such as null for a reference type; a present key
        /// holding another type makes the cast throw InvalidCastException.
        /// </summary>
        public T GetResource<T>(string resourceIdentifier)
        {
            return Resources.ContainsKey(resourceIdentifier)
                ? (T)Resources[resourceIdentifier]
                : default(T);
        }

        /// <summary>
        /// Hides Application.Current with a typed version; the cast throws if the running
        /// application is not an App.
        /// </summary>
        public new static App Current
        {
            get { return (App)Application.Current; }
        }

        public App()
        {
            InitializeComponent();
            // Runs the theme handler once before MainPage is built, so MainWindow's constructor
            // can read ThemeBackgroundColor and ThemeTextColor from Resources; moving this after
            // the MainPage assignment would make those lookups fail.
            OnAppStatePropertyChanged(null, new PropertyChangedEventArgs(null));
            // Because this subscribes before MainWindow exists, an ordinary multicast event runs
            // this handler ahead of MainWindow's, so the colors are already updated when
            // MainWindow reads them.
            AppResources.ConfigurationManager.AppState.PropertyChanged += OnAppStatePropertyChanged;
            MainPage = new MainWindow();
        }

        private void OnAppStatePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null or empty property name means every property changed, which is how the
            // constructor forces the first full apply.
            if (String.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "IsLightTheme")
            {
                // Both branches write the same ten keys, so switching themes leaves no color from
                // the other theme behind.
                if (AppResources.ConfigurationManager.AppState.IsLightTheme)
                {
                    // Light Theme

                    Resources["ThemeTranslucentOverlayColor"] = Color.FromHex("6000");

                    Resources["ThemeBackgroundColor"] = Color.FromHex("EFEFF4");
                    Resources["ThemeTextColor"] = Color.FromHex("222");
                    Resources["ThemeDisabledTextColor"] = Color.FromHex("444");
                    Resources["ThemeDeviceBorderColor"] = Color.FromHex("888");
                    Resources["ThemeDeviceBackgroundColor"] = Color.FromHex("DDD");

                    Resources["NavBarBackgroundColor"] = Color.FromHex("DFDFE4");

                    Resources["InsetListViewBackgroundColor"] = Color.FromHex("FFDEDEDE");
                    Resources["ThemeTranslucentBackgroundColor"] = Color.FromHex("6FFF");

                    Resources["PageWatermarkColor"] = Color.FromHex("AAA");
                }
                else
                {
                    // Dark theme

                    Resources["ThemeBackgroundColor"] = Color.FromHex("222");
                    Resources["ThemeTranslucentOverlayColor"] = Color.FromHex("6FFF");
                    Resources["ThemeTextColor"] = Color.FromHex("CCC");
                    Resources["ThemeDisabledTextColor"] = Color.FromHex("AAA");
                    Resources["ThemeDeviceBorderColor"] = Color.FromHex("AAA");
                    Resources["ThemeDeviceBackgroundColor"] = Color.FromHex("222");

                    Resources["NavBarBackgroundColor"] = Color.FromHex("333");

                    Resources["InsetListViewBackgroundColor"] = Color.FromHex("FF3D3D3D");
                    Resources["ThemeTranslucentBackgroundColor"] = Color.FromHex("6000");

                    Resources["PageWatermarkColor"] = Color.FromHex("444");
                }

                Resources["ThemeDialogTitleColor"] = Color.FromHex("6CB042");

                Resources["GardezoGreen"] = Color.FromRgb(74, 168, 56);
            }
        }
    }
}
