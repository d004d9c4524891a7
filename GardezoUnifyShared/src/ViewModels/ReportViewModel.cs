/*
 * Mirrors the current user state's report into bindable details, options and items, and writes the
 * report from them. Load rereads the details and options only when the state object has changed,
 * but it rebuilds the item list on every call. Load runs at construction, on RefreshCommand, and
 * on the main thread whenever the configuration manager's UserState changes or the subscribed
 * state raises ReportChanged. The item commands call Edit, Duplicate and Remove. Items is rebuilt
 * only by Load, so changes to the state show up in the list once Load runs again. Save writes the
 * details and options back under "Report.*" keys, and Generate calls Save before it builds and
 * writes the Bundle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Gardezo.Report;
using Gardezo.Report.Version2;
using Gardezo.UnifyShared.Models;

namespace Gardezo.UnifyShared.ViewModels
{
    /// <summary>
    /// The report of the current user state: its details, options and items.
    /// </summary>
    public class ReportViewModel : ViewModelBase
    {
        /// <summary>
        /// This is the state whose ReportChanged event is subscribed. Load compares it with the
        /// configuration manager's current state to decide whether to move the subscription and
        /// reread the properties.
        /// </summary>
        private UserState m_userState;
        private bool m_isLoading;
        private bool m_refreshIsBusy;
        private string m_assetKey;
        private string m_comment;
        private int m_reportLinesCount;
        private ReportTheme m_reportTheme;
        private ReportOutputType m_outputType;

        public ReportViewModel()
        {
            Details = new ReportDetails();
            Items = new ObservableCollection<ReportItemViewModel>();
            ReportThemes = (ReportTheme[])Enum.GetValues(typeof(ReportTheme));
            OutputTypes = (ReportOutputType[])Enum.GetValues(typeof(ReportOutputType));

            RefreshCommand = new RelayCommand(() =>
            {
                // Load is synchronous, so the busy flag is set and cleared within this one call on
                // the calling thread.
                RefreshIsBusy = true;
                Load();
                RefreshIsBusy = false;
            });
            // Rejects null arguments and indices outside Items, so Items.Move in Reorder always
            // gets valid positions. For example, with 3 items, From 2 To 0 passes, but To 3 fails.
            ReorderCommand = new RelayCommand<ReorderArgs>(Reorder, args => args != null && args.From >= 0 && args.From < Items.Count && args.To >= 0 && args.To < Items.Count);
            // Items is not watched by the command, so Load raises CanExecuteChanged after
            // refilling the list.
            GenerateCommand = new RelayCommand(() => Generate(), () => Items.Count > 0);

            AppResources.ConfigurationManager.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(ConfigurationManager.UserState))
                {
                    // Load changes Items and bound properties, so it is posted to the main thread.
                    UiTasks.OnMainThread(Load);
                }
            };

            Load();
        }

        public event EventHandler<ReportItemViewModel> EditItemRequest;

        /// <summary>
        /// The file name of the state without its extension, so a state at "…/Site A.ivs" gives
        /// "Site A". It is null while no state is loaded.
        /// </summary>
        public string Title => m_userState == null ? null : Path.GetFileNameWithoutExtension(m_userState.Path);

        /// <summary>
        /// Shows the newest item time as a short date in the current culture, or null when there
        /// are no items.
        /// </summary>
        public string Description => Items.Count == 0 ? null : $"{Strings.T("Date")}: {Items.Max(item => item.Model.Time).ToString("d", CultureInfo.CurrentCulture)}";

        public ReportDetails Details { get; }

        public ObservableCollection<ReportItemViewModel> Items { get; }

        public bool IsLoading
        {
            get => m_isLoading;
            private set => Set(ref m_isLoading, value);
        }

        public bool RefreshIsBusy
        {
            get => m_refreshIsBusy;
            set => Set(ref m_refreshIsBusy, value);
        }

        public string AssetKey
        {
            get => m_assetKey;
            set => Set(ref m_assetKey, value);
        }

        public string Comment
        {
            get => m_comment;
            set => Set(ref m_comment, value);
        }

        /// <summary>
        /// The most data lines written for one item.
        /// </summary>
        public int ReportLinesCount
        {
            get => m_reportLinesCount;
            set => Set(ref m_reportLinesCount, value);
        }

        public ReportTheme ReportTheme
        {
            get => m_reportTheme;
            set => Set(ref m_reportTheme, value);
        }

        public IList<ReportTheme> ReportThemes { get; }

        public ReportOutputType OutputType
        {
            get => m_outputType;
            set => Set(ref m_outputType, value);
        }

        public IList<ReportOutputType> OutputTypes { get; }

        public RelayCommand RefreshCommand { get; }

        public RelayCommand<ReorderArgs> ReorderCommand { get; }

        public RelayCommand GenerateCommand { get; }

        /// <summary>
        /// Stores the details and options in the user state.
        /// </summary>
        public void Save()
        {
            // Everything is stored as text and read back by Load. With no state loaded, the first
            // call throws because m_userState is null.
            m_userState.SetProperty("Report.SiteLocation", Details.SiteLocation);
            m_userState.SetProperty("Report.Operator", Details.Operator);
            m_userState.SetProperty("Report.LocationDescription", Details.LocationDescription);
            m_userState.SetProperty("Report.AssetKey", AssetKey);
            m_userState.SetProperty("Report.Comment", Comment);
            // Invariant formatting keeps the stored count as plain digits for int.TryParse in
            // Load.
            m_userState.SetProperty("Report.LinesCount", ReportLinesCount.ToString(CultureInfo.InvariantCulture));
            // Enums are stored by name, which Enum.TryParse in Load accepts.
            m_userState.SetProperty("Report.Theme", ReportTheme.ToString());
            m_userState.SetProperty("Report.OutputType", OutputType.ToString());
        }

        /// <summary>
        /// Writes the report into the reports folder, hands it to the file browser and returns its path.
        /// </summary>
        public string Generate()
        {
            // Saving first keeps the stored options equal to the ones used for this report.
            Save();

            // The four detail pairs get localized labels. Items are converted in their current
            // list order, so an order set by Reorder is the order in the report.
            var bundle = new Bundle
            {
                Title = Title,
                Details = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(Strings.T("Report_SiteLocation"), Details.SiteLocation),
                    new KeyValuePair<string, string>(Strings.T("Report_Operator"), Details.Operator),
                    new KeyValuePair<string, string>(Strings.T("Report_LocationDescription"), Details.LocationDescription),
                    new KeyValuePair<string, string>(Strings.T("Report_AssetKey"), AssetKey),
                },
                Comment = Comment,
                Theme = ReportTheme,
                LinesCount = ReportLinesCount,
                Items = Items.Select(item => item.ToBundleItem()).ToList(),
            };

            // The returned path is shared through the file browser and then given back to the
            // caller.
            string path = bundle.Write(AppResources.ConfigurationManager.ReportsFolder, OutputType);
            AppResources.FileBrowser.ShareFile(path);
            return path;
        }

        internal void Edit(ReportItemViewModel item)
        {
            // Only raises EditItemRequest for the page to handle, and does nothing when no one
            // subscribes.
            EditItemRequest?.Invoke(this, item);
        }

        internal void Duplicate(ReportItemViewModel item)
        {
            // Stores a serialized copy of the model as a new report item. Items itself is not
            // touched here.
            m_userState.AddReportItem(item.Model.Serialize());
        }

        internal void Remove(ReportItemViewModel item)
        {
            // Removes by the item's Id, which Load set from the key the state holds the item
            // under.
            m_userState.RemoveReportItem(item.Model.Id);
        }

        private void Reorder(ReorderArgs args)
        {
            // Moves the item in place, then stores the complete new id order in the state.
            Items.Move(args.From, args.To);
            m_userState.SetReportItemOrder(Items.Select(item => item.Model.Id).ToList());
        }

        private void Load()
        {
            IsLoading = true;

            // This is true on a state change and also when no state is loaded, so a missing state
            // is checked again on each Load.
            if (m_userState != AppResources.ConfigurationManager.UserState || m_userState == null)
            {
                if (m_userState != null)
                {
                    // Unsubscribes from the old state so its changes no longer reload this view.
                    m_userState.ReportChanged -= OnReportChanged;
                }

                m_userState = AppResources.ConfigurationManager.UserState;
                // With no state, the list is emptied and the method returns before the Title,
                // Description and GenerateCommand notifications at the end.
                if (m_userState == null)
                {
                    Items.Clear();
                    IsLoading = false;
                    return;
                }

                // Subscribes once per state object, because this branch runs only when the state
                // changes.
                m_userState.ReportChanged += OnReportChanged;

                Details.SiteLocation = m_userState.GetProperty("Report.SiteLocation");
                Details.Operator = m_userState.GetProperty("Report.Operator");
                Details.LocationDescription = m_userState.GetProperty("Report.LocationDescription");
                AssetKey = m_userState.GetProperty("Report.AssetKey");
                Comment = m_userState.GetProperty("Report.Comment");
                // Missing or unparsable values fall back to 100 lines, the Light theme and Html
                // output.
                ReportLinesCount = int.TryParse(m_userState.GetProperty("Report.LinesCount"), out int lines) ? lines : 100;
                ReportTheme = Enum.TryParse(m_userState.GetProperty("Report.Theme"), out ReportTheme theme) ? theme : ReportTheme.Light;
                OutputType = Enum.TryParse(m_userState.GetProperty("Report.OutputType"), out ReportOutputType outputType) ? outputType : ReportOutputType.Html;
            }

            // Every Load builds new item view models, so anything held on the old ones is dropped.
            Items.Clear();
            foreach (var item in m_userState.LoadReportItems())
            {
                var model = ReportItemModel.Deserialize(item.Value);
                // The deserialized model gets its Id from the storage key, which Remove and
                // Reorder use.
                model.Id = item.Key;
                Items.Add(new ReportItemViewModel(this, model));
            }

            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(Description));
            GenerateCommand.RaiseCanExecuteChanged();
            IsLoading = false;
        }

        private void OnReportChanged(object sender, EventArgs e)
        {
            // Uses the same main-thread posting as the configuration change, so both reload paths
            // run Load in the same way.
            UiTasks.OnMainThread(Load);
        }
    }
}
