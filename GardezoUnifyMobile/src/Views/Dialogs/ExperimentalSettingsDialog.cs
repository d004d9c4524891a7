/*
 * Titles a dialog bound to the experimental settings view model; it sets no body and keeps
 * nothing, so Cancel puts nothing back.
 */
using Gardezo.Platform;
using Gardezo.UnifyMobile.Views.Controls;
using Gardezo.UnifyShared.Generic.ViewModels;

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
        }
    }
}
