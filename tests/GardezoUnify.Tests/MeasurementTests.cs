/*
 * Exercises ChannelViewModel with no instrument attached. Levels are fed in with AddSweep, and the
 * plot's series and axes, the markers and the limit verdicts are read back. The tag test drives
 * TestTagsViewModel by capturing the request it raises for each add or edit and answering it. That
 * test switches the shared configuration to a new state file, so this class sits in the "Model"
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using Gardezo.Platform.Plots;
using Gardezo.UnifyShared;
using Gardezo.UnifyShared.Models;
using Gardezo.UnifyShared.ViewModels;
using OxyPlot.Axes;
using OxyPlot.Series;
using Xunit;

namespace GardezoUnify.Tests
{
    /// <summary>
    /// The rules of a channel and of a test's tags; sweeping an instrument is tested through the
    /// app (GardezoUnify.Android.Tests).
    /// </summary>
    [Collection("Model")]
    public class MeasurementTests
    {
        /// <summary>
        /// Reads the Y values of one series. As the expected values below show, trace 0 is the live
        /// sweep, 1 the max hold and 2 the min hold.
        /// </summary>
        private static List<double> Levels(ChannelViewModel channel, int trace) => ((LineSeries)channel.Model.Plot.Series[trace]).Points.Select(p => p.Y).ToList();

        [Fact]
        public void SweepsFillLiveAndHoldTracesAndTheDisplayOptionsRedrawThem()
        {
            var channel = new ChannelViewModel(new ChannelModel { StartHz = 100e6, StopHz = 300e6, Points = 3 });
            channel.AddSweep(100e6, 300e6, new[] { -30.0, -20, -25 });
            channel.AddSweep(100e6, 300e6, new[] { -32.0, -18, -25 });
            // This sweep spans 100–200 MHz instead of the channel's 100–300 MHz, and no trace
            // changes afterwards, so a sweep outside the span is dropped.
            channel.AddSweep(100e6, 200e6, new[] { 0.0, 0, 0 });

            Assert.Equal(new[] { -32.0, -18, -25 }, Levels(channel, 0));
            // Max hold keeps the higher level at each point: max(-30, -32) = -30, max(-20, -18) =
            // -18, then -25. Min hold below keeps the lower: -32, -20, -25.
            Assert.Equal(new[] { -30.0, -18, -25 }, Levels(channel, 1));
            Assert.Equal(new[] { -32.0, -20, -25 }, Levels(channel, 2));
            // X values are plotted in MHz, so 100e6 Hz appears as 100.
            Assert.Equal(new[] { 100.0, 200, 300 }, ((LineSeries)channel.Model.Plot.Series[0]).Points.Select(p => p.X));

            var yAxis = channel.Model.Plot.Axes[1];
            channel.ZoomCommand.Execute(null);
            // Zoom fits the Y axis 5 dB beyond the data: the lowest level, -32, gives -37, and the
            // highest, -18, gives -13.
            Assert.Equal((-37.0, -13.0), (yAxis.Minimum, yAxis.Maximum));
            channel.TogglePolarityCommand.Execute(null);
            Assert.Equal(new[] { 32.0, 18, 25 }, Levels(channel, 0));
            channel.ToggleLogYCommand.Execute(null);
            Assert.IsType<LogarithmicAxis>(channel.Model.Plot.Axes[1]);
            // With polarity inverted, the level 32 dB is shown on the log axis as 10^(32/10) =
            // 10^3.2, so levels are converted from dB to a linear ratio.
            Assert.Equal(Math.Pow(10, 3.2), Levels(channel, 0)[0], 9);

            // Changing the point count clears the traces.
            channel.Points = 5;
            Assert.Empty(Levels(channel, 0));
        }

        [Fact]
        public void OfflineChannelJudgesLimitsAndPlacesMarkers()
        {
            var channel = new ChannelViewModel(new ChannelModel { StartHz = 100e6, StopHz = 300e6, Points = 3 });
            channel.AddSweep(100e6, 300e6, new[] { -30.0, -20, -25 });
            channel.AddMarkerCommand.Execute(null);
            channel.AddMarkerCommand.Execute(null);
            channel.AddMarkerCommand.Execute(null);
            channel.Markers[0].Model.Type = MarkerType.Min;
            channel.Markers[1].Model.Type = MarkerType.Value;
            channel.Markers[1].Model.FrequencyHz = 290e6;
            // New markers default to Max. The Value marker set to 290 MHz reports the 300 MHz
            // point at -25 dB, and Min finds -30 dB at 100 MHz.
            Assert.Equal(new[] { "M1 Min: 100.000 MHz, -30.00 dB", "M2 Value: 300.000 MHz, -25.00 dB", "M3 Max: 200.000 MHz, -20.00 dB" }, channel.Markers.Select(m => m.FullText));

            var verdicts = new List<bool?>();
            // The levels are -30, -20 and -25. The peak of -20 meets a maximum of -20, the lowest
            // level of -30 falls under a minimum of -25, and every level lies within -25 ± 5. The
            // bandwidth limit of 9 fails.
            foreach (var (type, value, tolerance) in new[] { (LimitType.Maximum, -20, 0), (LimitType.Minimum, -25, 0), (LimitType.Tolerance, -25, 5), (LimitType.Bandwidth, 9, 0) })
            {
                channel.AddLimitCommand.Execute(null);
                var limit = channel.Limits.Last();
                limit.Type = type;
                limit.Value = value;
                limit.Tolerance = tolerance;
                verdicts.Add(limit.IsPassed);
            }

            Assert.Equal(new bool?[] { true, false, true, false }, verdicts);
        }

        [Fact]
        public void EditedTagIsRenamedInTheTestAndTheTagset()
        {
            // A new state file has an empty tagset, so the expected lists hold only the tags added
            // here.
            AppResources.ConfigurationManager.ChangeUserStateDatabasePath(Guid.NewGuid() + ".ivs");
            var tagset = AppResources.ConfigurationManager.UserState.Tagset;
            var tags = new TestTagsViewModel();
            NotificationMessageAction<Tuple<string, bool>> request = null;
            tags.EditTagRequest += (s, e) => request = e;

            tags.AddTagCommand.Execute(null);
            // Adding a tag raises EditTagRequest. Executing the captured action with a name and
            // false adds that tag.
            request.Execute(Tuple.Create("Sector A", false));
            tags.EditTagCommand.Execute("Sector A");
            // On an edit, the request's Notification carries the tag's current name.
            Assert.Equal("Sector A", request.Notification);
            request.Execute(Tuple.Create("Sector B", false));
            // With false, the old name stays in the tagset next to the new one.
            Assert.Equal(new[] { "Sector A", "Sector B" }, tagset);

            tags.EditTagCommand.Execute("Sector B");
            request.Execute(Tuple.Create("Sector C", true));
            Assert.Equal(new[] { "Sector C" }, tags.Tags);
            // With true, the rename also replaces "Sector B" in the tagset, leaving "Sector A"
            // from the first edit.
            Assert.Equal(new[] { "Sector A", "Sector C" }, tagset);
        }
    }
}
