/*
 * Shows a checkbox for each live trace of a channel and one for the logarithmic Y scale; Cancel
 * restores every visibility and the scale.
 */
using System.Linq;
using Gardezo.Platform;
using Gardezo.UnifyMobile.Views.Controls;
using Gardezo.UnifyShared.Models;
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
        public TracesConfigurationDialog(ChannelViewModel vm, DialogLayout layout) : base(layout, vm)
        {
            Title = Strings.T("Traces");
            var body = new StackLayout();
            foreach (var trace in vm.Traces.Where(t => t.Kind == TraceKind.Live))
            {
                Keep(trace, nameof(TraceModel.IsVisible));
                body.Children.Add(Check(trace.Title, nameof(TraceModel.IsVisible), trace));
            }

            // IsLogY is kept and bound on the channel itself, the dialog's context, so its
            // checkbox needs no explicit source.
            Keep(vm, nameof(ChannelViewModel.IsLogY));
            body.Children.Add(Check("LogY", nameof(ChannelViewModel.IsLogY)));
            Body = body;
        }
    }
}
