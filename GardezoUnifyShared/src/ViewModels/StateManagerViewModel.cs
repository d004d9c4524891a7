/*
 * Prepares a new user-state file in the states folder from a chosen quick-start option. The page
 * binds the title, option, instrument, band and import path. Validate checks the title first and
 * then the fields that the chosen option needs. AddStateFromOptions runs Validate again and
 * returns null without creating anything when a check fails. Choosing an instrument rebuilds the
 * band list and clears the band. RefreshStateFileList separately takes a name-sorted snapshot of
 * the existing state files into States.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight;

namespace Gardezo.UnifyShared.ViewModels
{
    /// <summary>
    /// Creates, lists and validates the user states, the .ivs files of the states folder.
    /// </summary>
    public class StateManagerViewModel : ViewModelBase
    {
        public enum StateTemplateType
        {
            Blank,
            IPAPIMTesting,
            File,
        }

        /// <summary>
        /// One quick-start template.
        /// </summary>
        public class StateCreationOption
        {
            public StateCreationOption(StateTemplateType type)
            {
                Type = type;
                Title = Strings.T($"StateManager_Option_{type}_Title");
                Description = Strings.T($"StateManager_Option_{type}_Description");
            }

            public string Title { get; }
            public string Description { get; }
            public StateTemplateType Type { get; }
        }

        /// <summary>
        /// Joins the fixed reserved set with the current platform's invalid file-name characters,
        /// so a title is checked against both.
        /// </summary>
        private static readonly char[] m_invalidTitleCharacters = "\\/:*?\"<>|".ToCharArray().Concat(Path.GetInvalidFileNameChars()).ToArray();

        private string m_stateTitle;
        private Instrument m_selectedIPAInstrument;
        private IList<string> m_bandNames;
        private string m_selectedBandName;

        public StateManagerViewModel()
        {
            // Creates one option per template type in declaration order, each with a localized
            // title and description looked up by key.
            QuickstartOptions = Enum.GetValues(typeof(StateTemplateType)).Cast<StateTemplateType>().Select(type => new StateCreationOption(type)).ToList();
            IPAInstruments = Instrument.IPACatalogue;
            States = new List<FileInfo>();
        }

        private static string StatesFolder => AppResources.ConfigurationManager.StatesFolder;

        public string StateTitle
        {
            get => m_stateTitle;
            set => Set(ref m_stateTitle, value);
        }

        public IList<StateCreationOption> QuickstartOptions { get; }

        public StateCreationOption SelectedOption { get; set; }

        public string ImportFilePath { get; set; }

        public IList<Instrument> IPAInstruments { get; }

        /// <summary>
        /// Choosing an instrument offers its bands; they are in place when the change is raised.
        /// </summary>
        public Instrument SelectedIPAInstrument
        {
            get => m_selectedIPAInstrument;
            set
            {
                // Only a different instrument resets the band. The bands are built before Set
                // raises its change, so listeners see the new list. A null instrument leaves
                // BandNames null.
                if (m_selectedIPAInstrument != value)
                {
                    m_bandNames = value?.Bands.Select(band => band.Name).ToList();
                    m_selectedBandName = null;
                    Set(ref m_selectedIPAInstrument, value);
                    RaisePropertyChanged(nameof(BandNames));
                    RaisePropertyChanged(nameof(SelectedBandName));
                }
            }
        }

        public IList<string> BandNames
        {
            get => m_bandNames;
            private set => Set(ref m_bandNames, value);
        }

        public string SelectedBandName
        {
            get => m_selectedBandName;
            set => Set(ref m_selectedBandName, value);
        }

        public IList<FileInfo> States { get; private set; }

        public void RefreshStateFileList()
        {
            // Lists the files ending in the state extension, ordered by name.
            // DirectoryInfo.GetFiles throws when the folder does not exist.
            States = new DirectoryInfo(StatesFolder).GetFiles("*" + ConfigurationManager.UserStateExtension).OrderBy(file => file.Name).ToList();
        }

        /// <summary>
        /// Null for a title that can name a new state, else what is wrong with it.
        /// </summary>
        public string ValidateStateTitle(string title)
        {
            // A title made only of whitespace counts as empty.
            if (String.IsNullOrWhiteSpace(title))
            {
                return Strings.T("StateManager_TitleEmpty");
            }

            // Trim('.') rejects titles made only of dots, such as "." or "..", which would name
            // folder entries rather than files.
            if (title.IndexOfAny(m_invalidTitleCharacters) >= 0 || title.Trim('.').Length == 0)
            {
                return Strings.T("StateManager_TitleInvalidCharacters");
            }

            // The check uses the full file name with the extension, which is the same path
            // AddStateFromOptions builds.
            if (File.Exists(Path.Combine(StatesFolder, title + ConfigurationManager.UserStateExtension)))
            {
                return Strings.T("StateManager_TitleExists");
            }

            return null;
        }

        /// <summary>
        /// Null when the title and the chosen option's settings are complete, else what is missing.
        /// </summary>
        public string Validate()
        {
            string titleWarning = ValidateStateTitle(StateTitle);
            if (titleWarning != null)
            {
                return titleWarning;
            }

            // A null option and the Blank option both fall to default, so only the title is
            // required for them.
            switch (SelectedOption?.Type)
            {
                case StateTemplateType.IPAPIMTesting:
                    if (SelectedIPAInstrument == null)
                    {
                        return Strings.T("StateManager_ModelMissing");
                    }

                    return SelectedBandName == null ? Strings.T("StateManager_BandMissing") : null;
                case StateTemplateType.File:
                    // File.Exists returns false for a null or empty path, so an unset import path
                    // also gives this message.
                    return File.Exists(ImportFilePath) ? null : Strings.T("StateManager_ImportFileMissing");
                default:
                    return null;
            }
        }

        /// <summary>
        /// Creates the state file for the chosen option, named after suggestedName when it can
        /// name a new state, else after StateTitle. Returns its path, or null when the options
        /// are not valid.
        /// </summary>
        public string AddStateFromOptions(string suggestedName = null)
        {
            if (Validate() != null)
            {
                return null;
            }

            // suggestedName is used only when it passes the title checks by itself; otherwise
            // StateTitle is used, which Validate has already checked. For example, a suggested
            // "a/b" falls back to StateTitle.
            string title = suggestedName != null && ValidateStateTitle(suggestedName) == null ? suggestedName : StateTitle;
            string path = Path.Combine(StatesFolder, title + ConfigurationManager.UserStateExtension);

            if (SelectedOption?.Type == StateTemplateType.File)
            {
                // File.Copy without the overwrite flag throws IOException if the path already
                // exists.
                File.Copy(ImportFilePath, path);
            }
            else
            {
                // For the blank and instrument options, the state comes from constructing a
                // UserState at the path. The instrument option also sets the model and band, both
                // of which Validate made sure are chosen.
                var state = new UserState(path);

                if (SelectedOption?.Type == StateTemplateType.IPAPIMTesting)
                {
                    state.InstrumentModel = SelectedIPAInstrument.Model;
                    state.BandName = SelectedBandName;
                }
            }

            return path;
        }
    }
}
