using Gardezo.Platform;
using Gardezo.UnifyMobile.Views.Controls;
using Gardezo.UnifyShared.ViewModels;

namespace Gardezo.UnifyMobile.Views.Dialogs
{
    /// <summary>
    /// Chooses the channel the test shows.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ChannelsConfigurationDialog : Dialog
    {
        public ChannelsConfigurationDialog(ModeViewModel vm, DialogLayout layout) : base(layout, vm, nameof(ModeViewModel.SelectedChannel))
        {
            Title = Strings.T("Channels");
            Body = Choice("Channels", nameof(ModeViewModel.Channels), nameof(ModeViewModel.SelectedChannel));
        }
    }
}
