using System;
using System.IO;
using System.Xml.Serialization;
using GalaSoft.MvvmLight;

namespace Gardezo.UnifyShared
{
    /// <summary>
    /// Owns the app settings (AppState) and the current user state, a SQLite .ivs file in the
    /// states folder.
    /// </summary>
    public class ConfigurationManager : ObservableObject
    {
        public const string UserStateExtension = ".ivs";

        private static readonly XmlSerializer m_serializer = new XmlSerializer(typeof(AppState));

        private readonly string m_settingsPath;
        private UserState m_userState;

        public ConfigurationManager(string dataFolder)
        {
            m_settingsPath = Path.Combine(dataFolder, "settings.xml");
            StatesFolder = Directory.CreateDirectory(Path.Combine(dataFolder, "States")).FullName;
            ReportsFolder = Directory.CreateDirectory(Path.Combine(dataFolder, "Reports")).FullName;

            if (File.Exists(m_settingsPath))
            {
                using (var stream = File.OpenRead(m_settingsPath))
                {
                    AppState = (AppState)m_serializer.Deserialize(stream);
                }
            }
            else
            {
                AppState = new AppState();
                SaveAppState();
            }

            AppState.PropertyChanged += (s, e) => SaveAppState();

            string current = AppState.UserStateDatabaseFileName;
            if (!String.IsNullOrEmpty(current) && File.Exists(Path.Combine(StatesFolder, current)))
            {
                m_userState = new UserState(Path.Combine(StatesFolder, current));
            }
        }

        public AppState AppState { get; }

        public string StatesFolder { get; }

        public string ReportsFolder { get; }

        /// <summary>
        /// The current user state; null until a state has been created or chosen.
        /// </summary>
        public UserState UserState
        {
            get => m_userState;
            private set => Set(ref m_userState, value);
        }

        public void SaveAppState()
        {
            lock (m_serializer)
            {
                using (var stream = File.Create(m_settingsPath))
                {
                    m_serializer.Serialize(stream, AppState);
                }
            }
        }

        /// <summary>
        /// Makes another state file of the states folder current; takes its file name or full path.
        /// </summary>
        public void ChangeUserStateDatabasePath(string pathOrName)
        {
            string name = Path.GetFileName(pathOrName);
            UserState = new UserState(Path.Combine(StatesFolder, name));
            AppState.UserStateDatabaseFileName = name;
        }

        /// <summary>
        /// Renames the current state file to the title; the extension is kept.
        /// </summary>
        public void RenameCurrentUserStateDatabasePath(string newTitle)
        {
            string oldPath = UserState.Path;
            string name = newTitle + Path.GetExtension(oldPath);
            string newPath = Path.Combine(StatesFolder, name);

            File.Move(oldPath, newPath);
            UserState = new UserState(newPath);
            AppState.UserStateDatabaseFileName = name;
        }
    }
}
