using GalaSoft.MvvmLight;

namespace Gardezo.UnifyShared.Generic.ViewModels
{
    /// <summary>
    /// The context of the experimental settings dialog; no experimental setting is offered yet.
    /// </summary>
    public class ExperimentalSettingsViewModel : ViewModelBase
    {
    }
}
