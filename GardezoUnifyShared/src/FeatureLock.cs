using GalaSoft.MvvmLight;

namespace Gardezo.UnifyShared
{
    /// <summary>
    /// A feature that a licence unlocks; Status tells whether it may be used.
    /// </summary>
    public class FeatureLock : ObservableObject
    {
        private string m_status;

        public string Status
        {
            get => m_status;
            set => Set(ref m_status, value);
        }
    }
}
