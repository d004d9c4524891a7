/*
 * Checks that settings and user states are stored on disk and read back, and how the shared model
 * handles notifications, navigation and state titles. FoundationTests builds its own
 * ConfigurationManager on a fresh temp folder, so it touches no shared state. ModelTests runs in
 * the "Model" collection against AppResources, whose view models stay alive for the whole test
 * run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gardezo.Platform;
using Gardezo.UnifyShared;
using Gardezo.UnifyShared.Notifications;
using Gardezo.UnifyShared.ViewModels;
using Xunit;

namespace GardezoUnify.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void AppSettingsRaiseChangesAndPersist()
        {
            string folder = TempFolder.Create();
            // Only this manager's AppState is used. A second manager on the same folder later
            // reads back what it saved.
            var appState = new ConfigurationManager(folder).AppState;
            var changed = new List<string>();
            appState.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            appState.IsNavPinned = true;

            // One assignment must raise exactly one change event, named IsNavPinned.
            Assert.Equal(new[] { nameof(AppState.IsNavPinned) }, changed);
            // A fresh manager on the same folder reads true, so the setter writes through to disk
            // and not only to memory.
            Assert.True(new ConfigurationManager(folder).AppState.IsNavPinned);
        }

        [Fact]
        public void UserStateKeepsTagsAndFollowsChangeAndRename()
        {
            string folder = TempFolder.Create();
            var configuration = new ConfigurationManager(folder);
            // The first path is a full path inside StatesFolder, while later calls pass bare file
            // names. Switching back to "First.ivs" finds the tag again, so a bare name resolves to
            // that same folder.
            configuration.ChangeUserStateDatabasePath(Path.Combine(configuration.StatesFolder, "First.ivs"));
            configuration.UserState.Tagset.Add("Sector A");

            configuration.ChangeUserStateDatabasePath("Second.ivs");
            // A state file not opened before starts with an empty tagset.
            Assert.Empty(configuration.UserState.Tagset);

            configuration.ChangeUserStateDatabasePath("First.ivs");
            Assert.Equal(new[] { "Sector A" }, configuration.UserState.Tagset);

            // The rename takes a title without an extension: "New name" becomes "New name.ivs",
            // the old file is removed, and a new manager opens the renamed state with its tag.
            configuration.RenameCurrentUserStateDatabasePath("New name");
            Assert.Equal("New name.ivs", configuration.AppState.UserStateDatabaseFileName);
            Assert.False(File.Exists(Path.Combine(configuration.StatesFolder, "First.ivs")));
            Assert.Equal(new[] { "Sector A" }, new ConfigurationManager(folder).UserState.Tagset);
        }
    }

    [Collection("Model")]
    public class ModelTests
    {
        [Fact]
        public void ExceptionBecomesPendingNotificationAlertedAndReported()
        {
            // Alerts are collected from the shared navigation view model. The handler is removed
            // in finally so that later tests in the collection don't add to this list.
            var alerts = new List<Notification>();
            EventHandler<EventArgs<Notification>> onAlert = (s, e) => alerts.Add(e.Value);
            AppResources.NavigationViewModel.NotificationAlert += onAlert;

            try
            {
                AppResources.NotificationManager.AddSystemExceptonNotification(new InvalidOperationException("Sweep failed"));
                // The second call wraps the exception in an AggregateException and passes true.
                // Its summary still reads "Link lost", the inner message, and only this
                // notification is terminating.
                AppResources.NotificationManager.AddSystemExceptonNotification(new AggregateException(new IOException("Link lost")), true);
            }
            finally
            {
                AppResources.NavigationViewModel.NotificationAlert -= onAlert;
            }

            Assert.Equal(new[] { "Sweep failed", "Link lost" }, alerts.Select(n => n.Summary));
            Assert.True(alerts.All(n => n.IsPending && AppResources.NotificationManager.Notifications.Contains(n)));
            Assert.Equal(new[] { false, true }, alerts.Select(n => n.IsTerminating));
            // The recording AppCenter keeps every error tracked during the run, so this check uses
            // Contains.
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

            Assert.Equal(new[] { "Devices", "Calibration", "Report", "Notifications", "Settings" }, navigation.PageShortcuts.Take(5).Select(p => p.Title));

            navigation.DisplayedPage = navigation.PageShortcuts[2];
            // The pin is flipped on AppState, not on the view model. NavPinned follows it and
            // raises its own change, which comes after DisplayedPage.
            AppResources.ConfigurationManager.AppState.IsNavPinned = !navigation.NavPinned;
            navigation.AddTestCommand.Execute(null);

            Assert.Equal(new[] { nameof(NavigationViewModel.DisplayedPage), nameof(NavigationViewModel.NavPinned) }, changed);
            Assert.Equal(AppResources.ConfigurationManager.AppState.IsNavPinned, navigation.NavPinned);
            Assert.Equal(1, addTestRequests);
        }

        [Fact]
        public void StateTitlesMustBeNewNonEmptyFileNames()
        {
            var states = new StateManagerViewModel();
            // Constructing a UserState for "Site 1.ivs" is enough to make that title taken.
            new UserState(Path.Combine(AppResources.ConfigurationManager.StatesFolder, "Site 1.ivs"));

            // A non-null result is an error message, returned here for a blank title, one with a
            // slash, and one already in use. Null means the title is accepted.
            Assert.NotNull(states.ValidateStateTitle(" "));
            Assert.NotNull(states.ValidateStateTitle("a/b"));
            Assert.NotNull(states.ValidateStateTitle("Site 1"));
            Assert.Null(states.ValidateStateTitle("Site 2"));
        }
    }
}
