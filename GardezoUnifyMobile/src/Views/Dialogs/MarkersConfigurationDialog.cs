/*
 * Lists a channel's markers, one row per marker from that marker's own selector, and adds a button
 * for the channel's add-marker command. Each row shows the marker's full text and edits its type
 * through its Model; a value marker's row also edits its frequency in Hz, and every row can remove
 * its marker. Nothing is kept, so Cancel leaves marker edits in place.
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
    /// The markers of a channel, one row each by its type; a value marker has its frequency.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class MarkersConfigurationDialog : Dialog
    {
        public MarkersConfigurationDialog(ChannelViewModel vm, DialogLayout layout) : base(layout, vm)
        {
            Title = Strings.T("Markers");
            // A marker selector follows one marker, so each row has a selector of its own.
            IDataTemplateSelector NewSelector() => new MarkerConfigurationSelector
            {
                ValueMarkerTemplate = new DataTemplate(() => MarkerRow(vm, true)),
                MaxMarkerTemplate = new DataTemplate(() => MarkerRow(vm, false)),
                MinMarkerTemplate = new DataTemplate(() => MarkerRow(vm, false)),
                AbsMarkerTemplate = new DataTemplate(() => MarkerRow(vm, false)),
            };
            Body = new StackLayout { Children = { Rows(vm.Markers, NewSelector), CommandButton("Add", nameof(ChannelViewModel.AddMarkerCommand)) } };
        }

        private static View MarkerRow(ChannelViewModel vm, bool hasFrequency)
        {
            var text = new Label();
            text.SetBinding(Label.TextProperty, nameof(MarkerViewModel.FullText));
            // The enum values array is the items source, with "." selecting the array itself; the
            // selection writes the type on the marker's Model, not on the marker view model.
            var row = new StackLayout { Children = { text, Choice("Type", ".", "Model.Type", itemsSource: Enum.GetValues(typeof(MarkerType))) } };
            if (hasFrequency)
            {
                // Bound to the marker's Model.FrequencyHz, so the number entered is in hertz.
                row.Children.Add(Number("Frequency", "Model.FrequencyHz"));
            }

            // The command comes from the channel view model, and its parameter is the row's
            // marker, which the button inherits as its binding context.
            row.Children.Add(CommandButton("Remove", nameof(ChannelViewModel.RemoveMarkerCommand), vm));
            return row;
        }
    }
}
