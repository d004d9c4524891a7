using Gardezo.Platform;
using Gardezo.UnifyMobile.Views.Controls;
using Gardezo.UnifyShared.Generic.ViewModels;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Dialogs
{
    /// <summary>
    /// The experimental settings.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ExperimentalSettingsDialog : Dialog
    {
        public ExperimentalSettingsDialog(ExperimentalSettingsViewModel vm, DialogLayout layout) : base(layout, vm)
        {
            Title = Strings.T("Experimental");
            Keep(vm, nameof(ExperimentalSettingsViewModel.IsTraceSmoothingEnabled), nameof(ExperimentalSettingsViewModel.IsHighResolutionSweepEnabled));
            Body = new StackLayout
            {
                Children =
                {
                    Check("TraceSmoothing", nameof(ExperimentalSettingsViewModel.IsTraceSmoothingEnabled)),
                    Check("HighResolutionSweep", nameof(ExperimentalSettingsViewModel.IsHighResolutionSweepEnabled)),
                },
            };
        }
    }
}
