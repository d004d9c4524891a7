using Gardezo.Platform;
using Gardezo.UnifyMobile.Views.Controls;
using Gardezo.UnifyShared.ViewModels;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Dialogs
{
    /// <summary>
    /// The live trace and the Y scale of a channel.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class TracesConfigurationDialog : Dialog
    {
        public TracesConfigurationDialog(ChannelViewModel vm, DialogLayout layout) : base(layout, vm, nameof(ChannelViewModel.IsLiveTraceVisible), nameof(ChannelViewModel.IsLogY))
        {
            Title = Strings.T("Traces");
            Body = new StackLayout { Children = { Check("LiveTrace", nameof(ChannelViewModel.IsLiveTraceVisible)), Check("LogY", nameof(ChannelViewModel.IsLogY)) } };
        }
    }
}
