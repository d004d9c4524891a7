/*
 * Holds one named calibration collection of a connected instrument; only Status can change, and
 * its setter raises PropertyChanged so bound views update.
 */
using GalaSoft.MvvmLight;
using Gardezo.CaaCommon;
using Gardezo.CaaCore;

namespace Gardezo.UnifyShared.Models.Calibration
{
    /// <summary>
    /// A calibration collection of a connected instrument and its status.
    /// </summary>
    public class CalCollection : ObservableObject
    {
        private CalStatus m_status;

        public CalCollection(InstrumentConnection instrument, string name, CalStatus status)
        {
            Instrument = instrument;
            Name = name;
            // The field is set directly, so constructing the object raises no change notification.
            m_status = status;
        }

        public InstrumentConnection Instrument { get; }

        public string Name { get; }

        public CalStatus Status
        {
            get => m_status;
            set => Set(ref m_status, value);
        }
    }
}
