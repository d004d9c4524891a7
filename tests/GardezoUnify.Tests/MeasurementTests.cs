using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Gardezo.CaaCommon;
using Gardezo.CaaCore;
using Gardezo.Platform.Plots;
using Gardezo.Simulation;
using Gardezo.UnifyShared;
using Gardezo.UnifyShared.Enums;
using Gardezo.UnifyShared.Generic.ViewModels;
using Gardezo.UnifyShared.Models;
using Gardezo.UnifyShared.ViewModels;
using Gardezo.UnifyShared.ViewModels.Calibration;
using OxyPlot.Axes;
using OxyPlot.Series;
using Xunit;

namespace GardezoUnify.Tests
{
    /// <summary>
    /// Reaches simulated instruments as the Bluetooth factory reaches bonded devices.
    /// </summary>
    public class SimulatorFactory : StreamFactory
    {
        public const string InstrumentNames = @"^(AN|DN|GS|IE|JT|LX|MD|PM|PV|SE|SU|TX)[1-9]\d{2}([0-4][0-9]|5[0-3])\d{5}$";

        private readonly Dictionary<string, SimulatedInstrument> m_devices;

        public SimulatorFactory(params string[] names) : base("Simulated", InstrumentNames)
        {
            m_devices = names.ToDictionary(n => n, n => new SimulatedInstrument(n));
        }

        public SimulatedInstrument this[string name] => m_devices[name];

        public override IEnumerable<string> GetDeviceNames() => m_devices.Keys;

        public override Stream OpenStream(string deviceName) => m_devices[deviceName].Open();
    }

    [Collection("Model")]
    public class MeasurementTests
    {
        internal static async Task<(ModeViewModel Mode, SimulatedInstrument Device)> StartTest(string name)
        {
            var factory = new SimulatorFactory(name);
            CaaManager.AddStreamFactory(factory);
            var instrument = CaaManager.FindInstruments().Single(i => i.Name == name);
            await instrument.Connect();
            return (new ModeViewModel(instrument, InstrumentType.CableAntennaAnalyzer), factory[name]);
        }

        private static List<double> Levels(ChannelViewModel channel, int trace) => ((LineSeries)channel.Model.Plot.Series[trace]).Points.Select(p => p.Y).ToList();

        [Fact]
        public async Task DevicesListMatchingInstrumentsWithIdentityAndConnect()
        {
            CaaManager.AddStreamFactory(new SimulatorFactory("PM1012300001", "Headset 42"));
            var vm = new DevicesViewModel();
            await vm.Refresh();

            var device = Assert.Single(vm.Instruments, i => i.Name == "PM1012300001");
            Assert.DoesNotContain(vm.Instruments, i => i.Name == "Headset 42");
            Assert.Equal(("PM1012", "300001", false), (device.Model, device.Serial, device.IsConnected));

            await device.Connect();
            Assert.True(device.IsConnected);
            Assert.Contains(device, CaaManager.ConnectedInstruments);

            vm.DisconnectCommand.Execute(device);
            Assert.False(device.IsConnected);
        }

        [Fact]
        public async Task SweepsFillLiveAndHoldTracesOverTheChannelRange()
        {
            var (mode, _) = await StartTest("PM1012300003");
            var channel = mode.SelectedChannel;
            var live = (LineSeries)channel.Model.Plot.Series[0];

            await mode.Sweep();
            double step = (channel.StopFrequency - channel.StartFrequency) / (channel.Points - 1) / 1e6;
            Assert.InRange(live.Points.OrderByDescending(p => p.Y).First().X, 1960 - step, 1960 + step);
            var first = Levels(channel, 0);

            await mode.Sweep();
            var second = Levels(channel, 0);
            Assert.NotEqual(first, second);
            Assert.Equal(first.Zip(second, Math.Max), Levels(channel, 1));
            Assert.Equal(first.Zip(second, Math.Min), Levels(channel, 2));

            channel.StartFrequency = 1900e6;
            channel.StopFrequency = 2000e6;
            channel.Points = 101;
            await mode.Sweep();
            Assert.Equal((101, 1900.0, 2000.0), (live.Points.Count, live.Points[0].X, live.Points[100].X));
            Assert.Equal((1900.0, 2000.0), (channel.Model.Plot.Axes[0].Minimum, channel.Model.Plot.Axes[0].Maximum));
            mode.Dispose();
        }

        [Fact]
        public async Task ConfigurationRequestsMarkersLimitsAndDisplay()
        {
            var (mode, _) = await StartTest("PM1012300004");
            var raised = new List<string>();
            mode.ChannelsConfigurationRequest += (s, e) => raised.Add("Channels");
            mode.TracesConfigurationRequest += (s, e) => raised.Add("Traces");
            mode.ExperimentalSettingsRequest += (s, e) => raised.Add("Experimental");
            mode.TraceHoldConfigurationRequest += (s, e) => raised.Add("TraceHold");
            mode.MarkersConfigurationRequest += (s, e) => raised.Add("Markers");
            mode.LimitsConfigurationRequest += (s, e) => raised.Add("Limits");
            foreach (var command in new[] { mode.ChannelsConfigurationCommand, mode.TracesConfigurationCommand, mode.ExperimentalSettingsCommand, mode.TraceHoldConfigurationCommand, mode.MarkersConfigurationCommand, mode.LimitsConfigurationCommand })
            {
                command.Execute(null);
            }

            Assert.Equal(new[] { "Channels", "Traces", "Experimental", "TraceHold", "Markers", "Limits" }, raised);

            var channel = mode.SelectedChannel;
            await mode.Sweep();
            channel.AddMarkerCommand.Execute(null);
            var marker = Assert.Single(channel.Markers);
            Assert.Equal(MarkerType.Max, marker.Model.Type);
            Assert.StartsWith("M1 Max: 1960.000 MHz, -", marker.FullText);
            Assert.InRange(double.Parse(marker.FullText.Split(", ")[1].Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture), -20.5, -19.5);

            channel.AddLimitCommand.Execute(null);
            var limit = Assert.Single(channel.Limits);
            var changed = new List<string>();
            limit.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            limit.Type = LimitType.Minimum;
            limit.Type = LimitType.Maximum;
            Assert.Equal(2, changed.Count(n => n == "Type"));
            limit.Value = -30;
            Assert.False(limit.IsPassed);
            limit.Value = -10;
            Assert.True(limit.IsPassed);

            var levels = Levels(channel, 0);
            var yAxis = channel.Model.Plot.Axes[1];
            channel.ZoomCommand.Execute(null);
            Assert.Equal((levels.Min() - 5, levels.Max() + 5), (yAxis.Minimum, yAxis.Maximum));
            channel.TogglePolarityCommand.Execute(null);
            Assert.Equal(levels.Select(v => -v), Levels(channel, 0));
            channel.ToggleLogYCommand.Execute(null);
            Assert.IsType<LogarithmicAxis>(channel.Model.Plot.Axes[1]);
            Assert.Equal(Math.Pow(10, -levels[0] / 10), Levels(channel, 0)[0], 12);
            mode.Dispose();
        }

        [Fact]
        public void OfflineChannelJudgesLimitsAndPlacesMarkers()
        {
            var channel = new ChannelViewModel(new ChannelModel { StartHz = 100e6, StopHz = 300e6, Points = 3 });
            channel.AddSweep(100e6, 300e6, new[] { -30.0, -20, -25 });
            channel.AddMarkerCommand.Execute(null);
            channel.AddMarkerCommand.Execute(null);
            channel.Markers[0].Model.Type = MarkerType.Min;
            channel.Markers[1].Model.Type = MarkerType.Value;
            channel.Markers[1].Model.FrequencyHz = 290e6;
            Assert.Equal(new[] { "M1 Min: 100.000 MHz, -30.00 dB", "M2 Value: 300.000 MHz, -25.00 dB" }, channel.Markers.Select(m => m.FullText));

            var verdicts = new List<bool?>();
            foreach (var (type, value, tolerance) in new[] { (LimitType.Minimum, -35, 0), (LimitType.Minimum, -25, 0), (LimitType.Tolerance, -25, 5), (LimitType.Tolerance, -25, 4), (LimitType.Bandwidth, 10, 0), (LimitType.Bandwidth, 9, 0) })
            {
                channel.AddLimitCommand.Execute(null);
                var limit = channel.Limits.Last();
                limit.Type = type;
                limit.Value = value;
                limit.Tolerance = tolerance;
                verdicts.Add(limit.IsPassed);
            }

            Assert.Equal(new bool?[] { true, false, true, false, true, false }, verdicts);
        }

        [Fact]
        public async Task EditedTagIsRenamedInTheTestAndTheTagset()
        {
            var (mode, _) = await StartTest("PM1012300005");
            AppResources.ConfigurationManager.ChangeUserStateDatabasePath(Guid.NewGuid() + ".ivs");
            var tagset = AppResources.ConfigurationManager.UserState.Tagset;
            var tags = mode.TagsViewModel;
            NotificationMessageAction<Tuple<string, bool>> request = null;
            tags.EditTagRequest += (s, e) => request = e;

            tags.AddTagCommand.Execute(null);
            request.Execute(Tuple.Create("Sector A", false));
            tags.EditTagCommand.Execute("Sector A");
            Assert.Equal("Sector A", request.Notification);
            request.Execute(Tuple.Create("Sector B", false));
            Assert.Equal(new[] { "Sector A", "Sector B" }, tagset);

            tags.EditTagCommand.Execute("Sector B");
            request.Execute(Tuple.Create("Sector C", true));
            Assert.Equal(new[] { "Sector C" }, tags.Tags);
            Assert.Equal(new[] { "Sector A", "Sector C" }, tagset);
            mode.Dispose();
        }

        [Fact]
        public async Task CalibrationListsCollectionsAndIdentifyRereadsStatus()
        {
            var (mode, device) = await StartTest("PM1012300006");
            var vm = new CalibrationViewModel();
            await vm.Refresh();

            var mine = vm.Collections.Where(c => c.Instrument == mode.Instrument).ToList();
            Assert.Equal(new[] { ("Port 1", CalStatus.Calibrated), ("Port 2", CalStatus.Uncalibrated) }, mine.Select(c => (c.Name, c.Status)));

            device.Calibrations["Port 2"] = "Calibrated";
            await vm.Identify(mine[1]);
            Assert.Equal((1, CalStatus.Calibrated), (device.IdentifyCount, mine[1].Status));
            mode.Dispose();
        }
    }
}
