using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using Gardezo.Report;
using Gardezo.Report.Version2;
using Gardezo.UnifyShared.Data;
using Gardezo.UnifyShared.Models;

namespace Gardezo.UnifyShared.ViewModels
{
    /// <summary>
    /// One item of the report list.
    /// </summary>
    public class ReportItemViewModel
    {
        /// <summary>
        /// What the list shows under an item's title.
        /// </summary>
        public class ItemDetails
        {
            public string Measurer { get; set; }
            public string DateTimeString { get; set; }
        }

        private readonly ReportViewModel m_report;
        private string m_imagePath;

        public ReportItemViewModel(ReportViewModel report, ReportItemModel model)
        {
            m_report = report;
            Model = model;
            Details = new ItemDetails { Measurer = model.Measurer, DateTimeString = model.Time.ToString("g") };
            TagsViewModel = new ReportItemTagsViewModel(model.Tags);

            EditCommand = new RelayCommand(() => m_report.Edit(this));
            DuplicateCommand = new RelayCommand(() => m_report.Duplicate(this));
            RemoveCommand = new RelayCommand(() => m_report.Remove(this));
        }

        public ReportItemModel Model { get; }

        public PlotFormFactor FormatOptions => Model.FormFactor;

        public string Title => Model.Title;

        public string Subtitle => Model.Subtitle;

        public ItemDetails Details { get; }

        public ReportItemTagsViewModel TagsViewModel { get; }

        public bool ShowImage => Model.Image != null;

        /// <summary>
        /// The path of the item's photo, written out of the stored base-64 text on first use.
        /// </summary>
        public string ImageSource
        {
            get
            {
                if (m_imagePath == null && ShowImage)
                {
                    m_imagePath = Path.Combine(Path.GetTempPath(), $"report-item-{Model.Id}-{Model.Image.GetHashCode():X8}.jpg");
                    File.WriteAllBytes(m_imagePath, Base64File.Decode(Model.Image).Data);
                }

                return m_imagePath;
            }
        }

        public RelayCommand EditCommand { get; }

        public RelayCommand DuplicateCommand { get; }

        public RelayCommand RemoveCommand { get; }

        /// <summary>
        /// The item for the report writer: its plot rebuilt from the snapshot, and one data line per
        /// point of the live trace (frequency, then each trace that has as many points).
        /// </summary>
        internal BundleItem ToBundleItem()
        {
            var channel = Model.Copy().Channel;
            var plot = new ChannelViewModel(channel).Model.Plot;
            int count = channel.Traces[0].Values.Count;
            var traces = channel.Traces.Where(t => t.Values.Count == count).ToList();
            double step = count > 1 ? (channel.StopHz - channel.StartHz) / (count - 1) : 0;

            return new BundleItem
            {
                Title = Title,
                Subtitle = Subtitle,
                DateTimeString = Details.DateTimeString,
                Location = Model.Latitude == null ? null : new Platform.Location(Model.Latitude.Value, Model.Longitude.Value, 0, 0).ToString(),
                Tags = Model.Tags,
                Plot = plot,
                FormFactor = Model.FormFactor,
                ColumnNames = new[] { Strings.T("Axis_Frequency") }.Concat(traces.Select(t => t.Title)).ToList(),
                Rows = Enumerable.Range(0, count).Select(i => new[] { (channel.StartHz + i * step) / 1e6 }.Concat(traces.Select(t => t.Values[i])).ToArray()).ToList(),
            };
        }
    }
}
