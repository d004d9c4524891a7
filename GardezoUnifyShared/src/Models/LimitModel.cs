using GalaSoft.MvvmLight;
using Gardezo.Platform.Plots;

namespace Gardezo.UnifyShared.Models
{
    /// <summary>
    /// A limit on the live trace, in dB: Maximum and Minimum bound every level by Value,
    /// Tolerance keeps them within Value ± Tolerance, Bandwidth keeps their spread (ripple) within
    /// Value.
    /// </summary>
    public class LimitModel : ObservableObject
    {
        private LimitType m_type;
        private double m_value;
        private double m_tolerance = 3;

        public LimitType Type
        {
            get => m_type;
            set => Set(ref m_type, value);
        }

        public double Value
        {
            get => m_value;
            set => Set(ref m_value, value);
        }

        public double Tolerance
        {
            get => m_tolerance;
            set => Set(ref m_tolerance, value);
        }
    }
}
