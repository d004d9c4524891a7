/*
 * Shows one checkbox per non-live trace of a channel, which here are the hold traces, and a button
 * for the channel's reset-hold command. Cancel restores each trace's visibility.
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
    /// The max hold and min hold traces of a channel, and their reset.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class TraceHoldConfigurationDialog : Dialog
    {
        public TraceHoldConfigurationDialog(ChannelViewModel vm, DialogLayout layout) : base(layout, vm)
        {
            Title = Strings.T("TraceHold");
            var body = new StackLayout();
            // Traces are chosen once, at construction. Each checkbox binds to its trace as an
            // explicit source rather than to the dialog's channel context.
            foreach (var trace in vm.Traces.Where(t => t.Kind != TraceKind.Live))
            {
                Keep(trace, nameof(TraceModel.IsVisible));
                body.Children.Add(Check(trace.Title, nameof(TraceModel.IsVisible), trace));
            }

            body.Children.Add(CommandButton("ResetHold", nameof(ChannelViewModel.ResetHoldCommand)));
            Body = body;
        }
    }
}
