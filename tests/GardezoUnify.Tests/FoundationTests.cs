using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Gardezo.Platform;
using Gardezo.UnifyApi;
using Gardezo.UnifyShared;
using Gardezo.UnifyShared.Notifications;
using Gardezo.UnifyShared.ViewModels;
using Xunit;

namespace GardezoUnify.Tests
{
    public class FoundationTests
    {
        [Theory]
        [InlineData(nameof(AppState.IsLightTheme))]
        [InlineData(nameof(AppState.IsNavPinned))]
        public void AppSettingsRaiseChangesAndPersist(string setting)
        {
            string folder = TempFolder.Create();
            var appState = new ConfigurationManager(folder).AppState;
            var changed = new List<string>();
            appState.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            typeof(AppState).GetProperty(setting).SetValue(appState, true);

            Assert.Equal(new[] { setting }, changed);
            Assert.True((bool)typeof(AppState).GetProperty(setting).GetValue(new ConfigurationManager(folder).AppState));
        }

        [Fact]
        public void StringsTranslateKeysAndPassOtherTextThrough()
        {
            Assert.Equal("Edit Tag", Strings.T("EditTag"));
            Assert.Equal("no such key", Strings.T("no such key"));
        }

        [Fact]
        public void UserStateKeepsTagsAndFollowsChangeAndRename()
        {
            string folder = TempFolder.Create();
            var configuration = new ConfigurationManager(folder);
            configuration.ChangeUserStateDatabasePath(Path.Combine(configuration.StatesFolder, "First.ivs"));
            configuration.UserState.Tagset.Add("Sector A");

            configuration.ChangeUserStateDatabasePath("Second.ivs");
            Assert.Empty(configuration.UserState.Tagset);

            configuration.ChangeUserStateDatabasePath("First.ivs");
            Assert.Equal(new[] { "Sector A" }, configuration.UserState.Tagset);

            configuration.RenameCurrentUserStateDatabasePath("New name");
            Assert.Equal("New name.ivs", configuration.AppState.UserStateDatabaseFileName);
            Assert.False(File.Exists(Path.Combine(configuration.StatesFolder, "First.ivs")));
            Assert.Equal(new[] { "Sector A" }, new ConfigurationManager(folder).UserState.Tagset);
        }

        [Fact]
        public void WhatsNewGivesUnseenImagesUntilMarkedSeen()
        {
            string folder = TempFolder.Create();
            var whatsNew = new WhatsNewManager(new ConfigurationManager(folder), "1.0.3").WhatsNewAndUnseen;
            var images = whatsNew.GetImages().ToList();

            Assert.Equal(2, images.Count);
            Assert.NotNull(WhatsNewManager.OpenImage(images[0]));
            Assert.Empty(new WhatsNewManager(new ConfigurationManager(folder), "2.0.0").WhatsNewAndUnseen.GetImages());

            whatsNew.MarkSeen();

            Assert.Empty(new WhatsNewManager(new ConfigurationManager(folder), "1.0.3").WhatsNewAndUnseen.GetImages());
        }

        [Fact]
        public void UnifyApiServerCountsTcpClients()
        {
            var server = new UnifyApiServer();
            var transport = new TcpServerTransport(0);
            var changes = new SemaphoreSlim(0);
            server.ClientsChanged += (s, e) => changes.Release();
            server.Start(new List<ServerTransport> { transport });

            try
            {
                Assert.True(transport.BoundPort > 0);

                using (var client = new TcpClient("127.0.0.1", transport.BoundPort))
                {
                    Assert.True(changes.Wait(5000));
                    Assert.Equal(1, server.Clients);
                }

                Assert.True(changes.Wait(5000));
                Assert.Equal(0, server.Clients);
            }
            finally
            {
                server.Stop();
            }
        }
    }

    [Collection("Model")]
    public class ModelTests
    {
        [Fact]
        public void ExceptionBecomesPendingNotificationAlertedAndReported()
        {
            var alerts = new List<Notification>();
            EventHandler<EventArgs<Notification>> onAlert = (s, e) => alerts.Add(e.Value);
            AppResources.NavigationViewModel.NotificationAlert += onAlert;

            try
            {
                AppResources.NotificationManager.AddSystemExceptonNotification(new InvalidOperationException("Sweep failed"));
                AppResources.NotificationManager.AddSystemExceptonNotification(new InvalidOperationException("Fatal"), true);
            }
            finally
            {
                AppResources.NavigationViewModel.NotificationAlert -= onAlert;
            }

            Assert.Equal(new[] { "Sweep failed", "Fatal" }, alerts.Select(n => n.Summary));
            Assert.True(alerts.All(n => n.IsPending && AppResources.NotificationManager.Notifications.Contains(n)));
            Assert.Equal(new[] { false, true }, alerts.Select(n => n.IsTerminating));
            Assert.Contains(ModelFixture.AppCenter.Errors, e => e.Message == "Sweep failed");
        }

        [Fact]
        public void NavigationHoldsFixedPagesAndRaisesRequests()
        {
            var navigation = AppResources.NavigationViewModel;
            var changed = new List<string>();
            navigation.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            int addTestRequests = 0;
            navigation.AddTestDialogRequest += (s, e) => addTestRequests++;

            Assert.Equal(new[] { "Devices", "Calibration", "Report", "Notifications" }, navigation.PageShortcuts.Take(4).Select(p => p.Title));

            navigation.DisplayedPage = navigation.PageShortcuts[2];
            AppResources.ConfigurationManager.AppState.IsNavPinned = !navigation.NavPinned;
            navigation.AddTestCommand.Execute(null);

            Assert.Equal(new[] { nameof(NavigationViewModel.DisplayedPage), nameof(NavigationViewModel.NavPinned) }, changed);
            Assert.Equal(AppResources.ConfigurationManager.AppState.IsNavPinned, navigation.NavPinned);
            Assert.Equal(1, addTestRequests);
        }

        [Fact]
        public void StateManagerValidatesAndCreatesStates()
        {
            var states = new StateManagerViewModel();
            Assert.Equal(new[] { StateManagerViewModel.StateTemplateType.Blank, StateManagerViewModel.StateTemplateType.IPAPIMTesting, StateManagerViewModel.StateTemplateType.File },
                states.QuickstartOptions.Select(o => o.Type));

            states.StateTitle = "Site 1";
            states.SelectedOption = states.QuickstartOptions[0];
            string blank = states.AddStateFromOptions();
            Assert.True(File.Exists(blank));

            Assert.NotNull(states.ValidateStateTitle(" "));
            Assert.NotNull(states.ValidateStateTitle("a/b"));
            Assert.NotNull(states.ValidateStateTitle("Site 1"));
            Assert.Null(states.ValidateStateTitle("Site 2"));

            states.StateTitle = "Site 2";
            states.SelectedOption = states.QuickstartOptions[1];
            Assert.NotNull(states.Validate());
            states.SelectedIPAInstrument = states.IPAInstruments[0];
            Assert.Equal(states.IPAInstruments[0].Bands.Select(b => b.Name), states.BandNames);
            Assert.NotNull(states.Validate());
            states.SelectedBandName = states.BandNames[1];
            string ipa = states.AddStateFromOptions();
            Assert.Equal(states.BandNames[1], new UserState(ipa).BandName);

            states.StateTitle = "Site 3";
            states.SelectedOption = states.QuickstartOptions[2];
            states.ImportFilePath = Path.Combine(TempFolder.Create(), "missing.ivs");
            Assert.NotNull(states.Validate());
            states.ImportFilePath = ipa;
            string imported = states.AddStateFromOptions("From file");
            Assert.Equal("From file.ivs", Path.GetFileName(imported));
            Assert.Equal(states.IPAInstruments[0].Model, new UserState(imported).InstrumentModel);

            states.RefreshStateFileList();
            Assert.Subset(states.States.Select(f => f.Name).ToHashSet(), new HashSet<string> { "From file.ivs", "Site 1.ivs", "Site 2.ivs" });

            AppResources.ConfigurationManager.ChangeUserStateDatabasePath(imported);
            new StatesViewModel().ShareState();
            Assert.Equal(imported, ModelFixture.FileBrowser.Shared.Last());
        }
    }
}
