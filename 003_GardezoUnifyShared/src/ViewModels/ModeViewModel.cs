using System;
using GalaSoft.MvvmLight;

namespace Gardezo.UnifyShared.ViewModels
{
    /// <summary>
    /// A test on one instrument.
    /// </summary>
    public partial class ModeViewModel : ViewModelBase, IDisposable
    {
        public string Title { get; protected set; }

        public void Dispose()
        {
        }
    }
}
