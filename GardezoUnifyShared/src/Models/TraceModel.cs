using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace Gardezo.UnifyShared.Models
{
    public enum TraceKind
    {
        Live,
        MaxHold,
        MinHold,
    }

    /// <summary>
    /// One trace: its levels in dB, evenly spaced over the channel's sweep range.
    /// </summary>
    public class TraceModel : ObservableObject
    {
        private bool m_isVisible = true;

        public TraceKind Kind { get; set; }

        public string Title => Strings.T("Trace_" + Kind);

        public bool IsVisible
        {
            get => m_isVisible;
            set => Set(ref m_isVisible, value);
        }

        public List<double> Values { get; set; } = new List<double>();
    }
}
