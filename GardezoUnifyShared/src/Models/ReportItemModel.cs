using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Gardezo.Report;

namespace Gardezo.UnifyShared.Models
{
    /// <summary>
    /// A report item: the snapshot of a channel with where and when it was taken, stored as XML.
    /// </summary>
    public class ReportItemModel
    {
        private static readonly XmlSerializer m_serializer = new XmlSerializer(typeof(ReportItemModel));

        /// <summary>
        /// The item's row in the user state.
        /// </summary>
        [XmlIgnore]
        public long Id { get; set; }

        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Measurer { get; set; }
        public DateTime Time { get; set; }
        public List<string> Tags { get; set; } = new List<string>();
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }

        /// <summary>
        /// The item's photo as base-64 text, or null.
        /// </summary>
        public string Image { get; set; }

        public ChannelModel Channel { get; set; }

        /// <summary>
        /// The shape of the item's plot in the report.
        /// </summary>
        public PlotFormFactor FormFactor { get; set; }

        public string Serialize()
        {
            using (var writer = new StringWriter())
            {
                m_serializer.Serialize(writer, this);
                return writer.ToString();
            }
        }

        public static ReportItemModel Deserialize(string data)
        {
            using (var reader = new StringReader(data))
            {
                return (ReportItemModel)m_serializer.Deserialize(reader);
            }
        }

        public ReportItemModel Copy()
        {
            var copy = Deserialize(Serialize());
            copy.Id = Id;
            return copy;
        }
    }

    /// <summary>
    /// The report's details, shown at its top.
    /// </summary>
    public class ReportDetails : GalaSoft.MvvmLight.ObservableObject
    {
        private string m_siteLocation;
        private string m_operator;
        private string m_locationDescription;

        public string SiteLocation
        {
            get => m_siteLocation;
            set => Set(ref m_siteLocation, value);
        }

        public string Operator
        {
            get => m_operator;
            set => Set(ref m_operator, value);
        }

        public string LocationDescription
        {
            get => m_locationDescription;
            set => Set(ref m_locationDescription, value);
        }
    }
}
