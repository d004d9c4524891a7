/*
 * Tests ReportViewModel, its item view models and ReportItemEditViewModel over the current user
 * state. NewStateWithItems switches the shared configuration to a new state file and stores
 * serialized items in it. Each test then builds fresh ReportViewModel instances, which read the
 * state back, to show that saves, reorders and edits persist. Generate is checked on the HTML and
 * CSV files it writes to ReportsFolder. Every test starts from its own state file, so items from
 * other tests never appear.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Gardezo.Report;
using Gardezo.UnifyShared;
using Gardezo.UnifyShared.Models;
using Gardezo.UnifyShared.ViewModels;
using Xunit;

namespace GardezoUnify.Tests
{
    [Collection("Model")]
    public class ReportTests
    {
        /// <summary>
        /// Makes a new state current and adds, from one swept channel with a marker and a tag,
        /// the given number of report items.
        /// </summary>
        internal static void NewStateWithItems(int count)
        {
            // A random name gives a state that holds no items or tags yet.
            AppResources.ConfigurationManager.ChangeUserStateDatabasePath(Guid.NewGuid().ToString("N") + ".ivs");
            var channel = new ChannelViewModel(new ChannelModel { Title = "Return Loss - PM1012300101", StartHz = 1900e6, StopHz = 2000e6, Points = 21 });
            // Over the 21 points from 1900 to 2000 MHz, 5 MHz apart, levels cycle -30, -29, … -24
            // and start again every seven points.
            channel.AddSweep(1900e6, 2000e6, Enumerable.Range(0, 21).Select(i => -30.0 + i % 7).ToList());
            channel.AddMarkerCommand.Execute(null);

            for (int i = 0; i < count; i++)
            {
                // Every item carries the same channel, the first marker's text and the tag "Sector
                // A", and is stored in the state in serialized form.
                var item = new ReportItemModel { Title = channel.Title, Subtitle = channel.Markers[0].FullText, Measurer = "PM1012 300101", Time = DateTime.Now, Tags = new List<string> { "Sector A" }, Channel = channel.Model };
                AppResources.ConfigurationManager.UserState.AddReportItem(item.Serialize());
            }
        }

        [Fact]
        public void DetailsAndOptionsAreSaved()
        {
            NewStateWithItems(0);
            var report = new ReportViewModel();
            report.Details.SiteLocation = "Hill 3";
            report.Details.Operator = "Ann";
            report.Details.LocationDescription = "Roof";
            report.AssetKey = "A-7";
            report.Comment = "Checked";
            report.ReportLinesCount = 20;
            report.ReportTheme = ReportTheme.Dark;
            report.OutputType = ReportOutputType.Csv;
            // Save writes the details and options into the current state. A view model built
            // afterwards reads all of them back.
            report.Save();

            var read = new ReportViewModel();
            Assert.Equal(("Hill 3", "Ann", "Roof", "A-7", "Checked", 20, ReportTheme.Dark, ReportOutputType.Csv),
                (read.Details.SiteLocation, read.Details.Operator, read.Details.LocationDescription, read.AssetKey, read.Comment, read.ReportLinesCount, read.ReportTheme, read.OutputType));
        }

        [Fact]
        public void ItemsReorderDuplicateRemoveEditAndRefresh()
        {
            // Commands run on the main thread, where the report follows its state at once.
            Android.Runtime.StandIn.RunOnMain(() =>
            {
                NewStateWithItems(3);
                var report = new ReportViewModel();
                // Ids in load order are kept so the items can be followed through reorder,
                // duplicate and remove.
                var ids = report.Items.Select(i => i.Model.Id).ToList();

                // With three items the valid indexes are 0 to 2, so -1 and 3 are refused.
                Assert.False(report.ReorderCommand.CanExecute(new ReorderArgs(-1, 1)));
                Assert.False(report.ReorderCommand.CanExecute(new ReorderArgs(0, 3)));
                report.ReorderCommand.Execute(new ReorderArgs(0, 2));
                // Moving index 0 to 2 gives the order [1, 2, 0]. A new view model sees the same
                // order, so the reorder is saved.
                Assert.Equal(new[] { ids[1], ids[2], ids[0] }, new ReportViewModel().Items.Select(i => i.Model.Id));

                report.Items[0].DuplicateCommand.Execute(null);
                // Duplicating adds a fourth item. The next check shows the copy goes to the end:
                // [1, 2, 0, copy].
                Assert.Equal(4, report.Items.Count);
                report.Items[0].RemoveCommand.Execute(null);
                // Removing the first item leaves [2, 0, copy].
                Assert.Equal(new[] { ids[2], ids[0] }, report.Items.Take(2).Select(i => i.Model.Id));

                ReportItemViewModel edited = null;
                report.EditItemRequest += (s, item) => edited = item;
                report.Items[1].EditCommand.Execute(null);
                // EditCommand does not edit in place. It raises EditItemRequest carrying the item
                // itself.
                Assert.Same(report.Items[1], edited);

                var busy = new List<(string, bool)>();
                report.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(ReportViewModel.RefreshIsBusy) || e.PropertyName == nameof(ReportViewModel.IsLoading))
                    {
                        busy.Add((e.PropertyName, e.PropertyName == nameof(ReportViewModel.IsLoading) ? report.IsLoading : report.RefreshIsBusy));
                    }
                };
                report.RefreshCommand.Execute(null);
                // The refresh completes within Execute. IsLoading switches on and off inside the
                // span where RefreshIsBusy is true.
                Assert.Equal(new[] { ("RefreshIsBusy", true), ("IsLoading", true), ("IsLoading", false), ("RefreshIsBusy", false) }, busy);
            });
        }

        [Fact]
        public async Task EditedItemIsSavedBack()
        {
            NewStateWithItems(1);
            var item = new ReportViewModel().Items[0];
            // The edit view model is built from the item's model and format options. Its channel
            // starts with the same trace values and is not marked modified.
            var edit = new ReportItemEditViewModel(item.Model, item.FormatOptions);
            Assert.Equal(item.Model.Channel.Traces[0].Values, edit.Channel.Model.Traces[0].Values);
            Assert.False(edit.IsModified);

            edit.ZoomCommand.Execute(null);
            edit.ToggleLogYCommand.Execute(null);
            edit.Channel.TogglePolarityCommand.Execute(null);
            edit.ChangeSpecsCommand.Execute(null);
            // Each of these display and spec commands marks the edit as modified.
            Assert.True(edit.IsModified);

            var requests = new List<string>();
            edit.TracesConfigurationRequest += (s, e) => requests.Add("traces");
            edit.MarkersConfigurationRequest += (s, e) => requests.Add("markers");
            edit.LimitsConfigurationRequest += (s, e) => requests.Add("limits");
            // The three config commands only raise requests for the UI, in the order they are
            // called.
            edit.TracesConfigCommand.Execute(null);
            edit.MarkersConfigCommand.Execute(null);
            edit.LimitsConfigCommand.Execute(null);
            Assert.Equal(new[] { "traces", "markers", "limits" }, requests);

            // This handler answers the add-tag request at once with "Mast 2".
            edit.TagsViewModel.EditTagRequest += (s, e) => e.Execute("Mast 2");
            edit.TagsViewModel.AddTagCommand.Execute(null);

            string photo = Path.Combine(TempFolder.Create(), "photo.jpg");
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            // AttachPhoto takes the path as a task. The same four bytes are read back later from
            // the saved item's image file.
            await edit.AttachPhoto(Task.FromResult(photo));

            bool closed = false;
            edit.CloseRequest += (s, e) => closed = true;
            edit.SaveCommand.Execute(null);
            Assert.False(edit.IsModified);
            // Saving clears IsModified and raises CloseRequest.
            Assert.True(closed);

            var saved = new ReportViewModel().Items[0];
            // A new view model shows zoom, log Y and inverted polarity stored in the item's
            // channel, with the format options still Standard.
            Assert.Equal((true, true, true, PlotFormFactor.Standard), (saved.Model.Channel.IsZoomed, saved.Model.Channel.IsLogY, saved.Model.Channel.IsPolarityInverted, saved.FormatOptions));
            Assert.Equal(new[] { "Sector A", "Mast 2" }, saved.TagsViewModel.Tags);
            Assert.True(saved.ShowImage);
            Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 }, File.ReadAllBytes(saved.ImageSource));
            // A tag added in the edit also goes into the state's tagset.
            Assert.Contains("Mast 2", AppResources.ConfigurationManager.UserState.Tagset);

            // After Dispose the edit raises no PropertyChanged, even when a command changes the
            // display.
            edit.Dispose();
            bool raised = false;
            edit.PropertyChanged += (s, e) => raised = true;
            edit.ZoomCommand.Execute(null);
            Assert.False(raised);
        }

        [Fact]
        public void GenerateWritesThemedHtmlOrCsv()
        {
            NewStateWithItems(0);
            var empty = new ReportViewModel();
            // With no items in the state, GenerateCommand can't run.
            Assert.False(empty.GenerateCommand.CanExecute(null));

            NewStateWithItems(2);
            var report = new ReportViewModel();
            report.Details.Operator = "Ann <Lead>";
            report.AssetKey = "A-7";
            report.Comment = "Checked";
            report.ReportLinesCount = 10;
            report.ReportTheme = ReportTheme.Dark;
            Assert.True(report.GenerateCommand.CanExecute(null));

            string html = report.Generate();
            string text = File.ReadAllText(html);
            Assert.Equal(AppResources.ConfigurationManager.ReportsFolder, Path.GetDirectoryName(html));
            Assert.Contains("background:#222", text);
            // The angle brackets in the operator name are escaped in the HTML.
            Assert.Contains("Ann &lt;Lead&gt;", text);
            Assert.Contains("A-7", text);
            Assert.Contains("Checked", text);
            Assert.Contains("<span class=\"tag\">Sector A</span>", text);
            Assert.Contains(report.Items[0].Subtitle, text);
            Assert.Contains(report.Items[0].Details.DateTimeString, text);
            // Each item gets one plot, so two items give two svg elements. Each item also adds
            // ReportLinesCount = 10 table rows, 20 in all, even though the channel has 21 points.
            Assert.Equal(2, text.Split("<svg").Length - 1);
            Assert.Equal(2 * 10, text.Split("<tr><td>").Length - 1);

            report.OutputType = ReportOutputType.Csv;
            var lines = File.ReadAllLines(report.Generate());
            // For each item the CSV holds two lines before its 10 data rows, so 2 × (2 + 10) = 24
            // lines. lines[2] is the first data row and starts at 1900 MHz.
            Assert.Equal(2 * (2 + 10), lines.Length);
            Assert.Equal("1900,", lines[2].Substring(0, 5));
        }
    }
}
