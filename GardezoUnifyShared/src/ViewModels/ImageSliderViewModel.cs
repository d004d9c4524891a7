using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Gardezo.UnifyShared.ViewModels
{
    /// <summary>
    /// The what's-new images, shown one after another; closing marks them seen.
    /// </summary>
    public class ImageSliderViewModel : ViewModelBase
    {
        private string m_title;
        private bool m_isClosed;

        public ImageSliderViewModel(List<string> images)
        {
            Images = images;
            CloseCommand = new RelayCommand(Close);
        }

        /// <summary>
        /// The images' resource names; WhatsNewManager.OpenImage reads one.
        /// </summary>
        public List<string> Images { get; }

        public string Title
        {
            get => m_title;
            set => Set(ref m_title, value);
        }

        public RelayCommand CloseCommand { get; }

        public event EventHandler CloseRequest;

        /// <summary>
        /// Asks to close once; a later Done finds the slider closing already.
        /// </summary>
        private void Close()
        {
            if (m_isClosed)
            {
                return;
            }

            m_isClosed = true;
            AppResources.WhatsNewManager.WhatsNewAndUnseen.MarkSeen();
            CloseRequest?.Invoke(this, EventArgs.Empty);
        }
    }
}
