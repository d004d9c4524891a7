using GalaSoft.MvvmLight;
using Gardezo.Platform.Plots;

namespace Gardezo.UnifyShared.Models
{
    /// <summary>
    /// A marker's settings: Max and Min find their point on the live trace, Value reads the live
    /// trace at FrequencyHz, Absolute stands at FrequencyHz and Level.
    /// </summary>
    public class MarkerModel : ObservableObject
    {
        private MarkerType m_type;
        private double m_frequencyHz;
        private double m_level;

        public int Number { get; set; }

        public MarkerType Type
        {
            get => m_type;
            set => Set(ref m_type, value);
        }

        public double FrequencyHz
        {
            get => m_frequencyHz;
            set => Set(ref m_frequencyHz, value);
        }

        public double Level
        {
            get => m_level;
            set => Set(ref m_level, value);
        }
    }
}
