using Gardezo.Platform;
using Gardezo.UnifyMobile.Views.Controls;
using Gardezo.UnifyShared.ViewModels;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Dialogs
{
    /// <summary>
    /// The max hold and min hold traces of a channel.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class TraceHoldConfigurationDialog : Dialog
    {
        public TraceHoldConfigurationDialog(ChannelViewModel vm, DialogLayout layout) : base(layout, vm, nameof(ChannelViewModel.IsMaxHoldEnabled), nameof(ChannelViewModel.IsMinHoldEnabled))
        {
            Title = Strings.T("TraceHold");
            Body = new StackLayout { Children = { Check("MaxHold", nameof(ChannelViewModel.IsMaxHoldEnabled)), Check("MinHold", nameof(ChannelViewModel.IsMinHoldEnabled)) } };
        }
    }
}
