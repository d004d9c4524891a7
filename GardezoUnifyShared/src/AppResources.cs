using System;
using System.IO;
using Gardezo.Platform;
using Gardezo.UnifyApi;
using Gardezo.UnifyShared.Interfaces;
using Gardezo.UnifyShared.Notifications;
using Gardezo.UnifyShared.ViewModels;

namespace Gardezo.UnifyShared
{
    /// <summary>
    /// The app-wide service locator: the shared model, built once by InitModel, and the platform
    /// services handed to it.
    /// </summary>
    public static class AppResources
    {
        /// <summary>
        /// The trace palette, as hex colours.
        /// </summary>
        public static readonly string[] TraceColors = { "#FFD700", "#1E90FF", "#FF4500", "#32CD32", "#DA70D6", "#00CED1" };

        public static bool IsModelInitialised { get; private set; }

        /// <summary>
        /// Tells this run of the app apart; there before the model is built.
        /// </summary>
        public static Guid ClientID { get; } = Guid.NewGuid();

        public static string Version { get; private set; }

        public static string DeviceName { get; private set; }

        public static ILocator Locator { get; private set; }

        public static IMemoryManager MemoryManager { get; private set; }

        public static IFileBrowser FileBrowser { get; private set; }

        public static ConfigurationManager ConfigurationManager { get; private set; }

        public static NotificationManager NotificationManager { get; private set; }

        public static NavigationViewModel NavigationViewModel { get; private set; }

        public static WhatsNewManager WhatsNewManager { get; private set; }

        public static UnifyApiServer UnifyApiServer { get; private set; }

        // Set by the UI side once it is up.
        public static IPopupper Popupper { get; set; }

        public static IDispatcher MainThreadDispatcher { get; set; }

        public static ICamera Camera { get; set; }

        public static IPermitter Permitter { get; set; }

        /// <summary>
        /// Builds the shared model; later calls change nothing.
        /// </summary>
        public static void InitModel(ILocator locator, IMemoryManager memoryManager, IAuthenticator authenticator, IAppCenter appCenter, IAudio audio, IFileBrowser fileBrowser, string version, string deviceName)
        {
            if (IsModelInitialised)
            {
                return;
            }

            Locator = locator;
            MemoryManager = memoryManager;
            FileBrowser = fileBrowser;
            Version = version;
            DeviceName = deviceName;

            ConfigurationManager = new ConfigurationManager(fileBrowser.AppDataFolder);
            NotificationManager = new NotificationManager(appCenter);
            NavigationViewModel = new NavigationViewModel(ConfigurationManager, NotificationManager);
            WhatsNewManager = new WhatsNewManager(ConfigurationManager, version);
            UnifyApiServer = new UnifyApiServer();

            IsModelInitialised = true;
        }
    }
}
