/*
 * Edits the start frequency, stop frequency and point count of the mode's selected channel through
 * numeric entries, and Cancel restores all three.
 */
using Gardezo.Platform;
using Gardezo.UnifyMobile.Views.Controls;
using Gardezo.UnifyShared.ViewModels;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Dialogs
{
    /// <summary>
    /// The sweep of the test's channel: start, stop and points.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ChannelsConfigurationDialog : Dialog
    {
        /// <summary>
        /// The channel selected at construction is both the binding context and the kept target, so
        /// a later change of selection does not move this dialog to another channel.
        /// </summary>
        public ChannelsConfigurationDialog(ModeViewModel vm, DialogLayout layout) : base(layout, vm.SelectedChannel)
        {
            Title = Strings.T("Channels");
            Keep(vm.SelectedChannel, nameof(ChannelViewModel.StartFrequency), nameof(ChannelViewModel.StopFrequency), nameof(ChannelViewModel.Points));
            Body = new StackLayout
            {
                Children =
                {
                    Number("StartFrequency", nameof(ChannelViewModel.StartFrequency)),
                    Number("StopFrequency", nameof(ChannelViewModel.StopFrequency)),
                    Number("Points", nameof(ChannelViewModel.Points), true),
                },
            };
        }
    }
}
