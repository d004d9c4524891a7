/*
 * Lists a channel's limits as rows and adds a button for the channel's add-limit command. Each row
 * comes from a limit template selector and edits the limit's type and value; a tolerance limit's
 * row adds its tolerance, and every row has a remove button. No setting is kept, so Cancel does
 * not undo these edits.
 */
using System;
using Gardezo.Platform;
using Gardezo.Platform.Plots;
using Gardezo.UnifyMobile.Selectors;
using Gardezo.UnifyMobile.Views.Controls;
using Gardezo.UnifyShared.ViewModels;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Dialogs
{
    /// <summary>
    /// The limits of a channel, one row each by its type; a tolerance limit has its tolerance.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class LimitsConfigurationDialog : Dialog
    {
        public LimitsConfigurationDialog(ChannelViewModel vm, DialogLayout layout) : base(layout, vm)
        {
            Title = Strings.T("Limits");
            // Rows calls this once for each limit, so every limit gets a fresh selector; every
            // template except the tolerance one builds the same row.
            IDataTemplateSelector NewSelector() => new LimitTemplateSelector
            {
                MaximumLimitTemplate = new DataTemplate(() => LimitRow(vm, false)),
                MinimumLimitTemplate = new DataTemplate(() => LimitRow(vm, false)),
                ToleranceLimitTemplate = new DataTemplate(() => LimitRow(vm, true)),
                RippleLimitTemplate = new DataTemplate(() => LimitRow(vm, false)),
            };
            Body = new StackLayout { Children = { Rows(vm.Limits, NewSelector), CommandButton("Add", nameof(ChannelViewModel.AddLimitCommand)) } };
        }

        private static View LimitRow(ChannelViewModel vm, bool hasTolerance)
        {
            // The picker's items are the enum values array itself (path "." on that source), while
            // its selection binds Type on the row's limit.
            var type = Choice("Type", ".", nameof(LimitViewModel.Type), itemsSource: Enum.GetValues(typeof(LimitType)));
            var row = new StackLayout { Children = { type, Number("Value", nameof(LimitViewModel.Value)) } };
            if (hasTolerance)
            {
                row.Children.Add(Number("Tolerance", nameof(LimitViewModel.Tolerance)));
            }

            // The command is taken from the channel, and its parameter is the row's limit, because
            // the button inherits that limit as its context.
            row.Children.Add(CommandButton("Remove", nameof(ChannelViewModel.RemoveLimitCommand), vm));
            return row;
        }
    }
}
