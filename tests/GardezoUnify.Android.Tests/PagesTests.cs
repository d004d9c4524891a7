/*
 * Drives the app's Xamarin.Forms pages as a user would, then asserts on what they show and what
 * they save. Static helpers reach the current page through the main window's detail
 * NavigationPage. From there they find the visible page view and the latest dialog of a type in
 * its DialogLayout, and walk logical children to find controls. UI work runs through OnMain, and
 * the tests wait on state changes through Until, using its result once it is non-null or true. The
 * tests add tests through the Add Test dialog, run and close them, edit tags, and check the
 * report, settings, calibration and device pages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Runtime;
using Gardezo.CaaCore;
using Gardezo.UnifyMobile;
using Gardezo.UnifyMobile.Views;
using Gardezo.UnifyMobile.Views.Controls;
using Gardezo.UnifyMobile.Views.Dialogs;
using Gardezo.UnifyShared;
using Gardezo.UnifyShared.ViewModels;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using AlertDialog = Android.App.AlertDialog;
using DialogButtonType = Android.Content.DialogButtonType;
using FDialog = Gardezo.UnifyMobile.Views.Dialogs.Dialog;
using Strings = Gardezo.UnifyShared.Strings;

namespace GardezoUnify.AndroidTests
{
    /// <summary>
    /// The Forms pages of the running app, driven as a user taps them.
    /// </summary>
    public partial class AppTests
    {
        /// <summary>
        /// The cast throws InvalidCastException if the application's MainPage is not a MainWindow.
        /// </summary>
        private static MainWindow Window => (MainWindow)AppFixture.App.MainPage;

        /// <summary>
        /// This assumes Detail is a NavigationPage whose current page is a ContentPage; either cast
        /// throws otherwise.
        /// </summary>
        private static ContentPage Shell => (ContentPage)((NavigationPage)Window.Detail).CurrentPage;

        /// <summary>
        /// Page views sit in the ContentLayout of this layout, while dialogs are added to its own
        /// Children. The helpers below depend on that split.
        /// </summary>
        private static DialogLayout Layout => (DialogLayout)Shell.Content;

        /// <summary>
        /// SingleOrDefault gives null while no page of T is visible and throws if two are visible
        /// at once. With T as PageView, it finds whichever page is shown.
        /// </summary>
        private static T ShownPage<T>() where T : PageView => Layout.ContentLayout.Children.OfType<T>().SingleOrDefault(view => view.IsVisible);

        /// <summary>
        /// The dialog of that type shown last (alerts of other jobs may stand over it).
        /// </summary>
        private static T Dialog<T>() where T : FDialog => Layout.Children.OfType<T>().LastOrDefault();

        /// <summary>
        /// Yields the element itself, then all of its logical descendants depth-first, so
        /// OfType&lt;T&gt; over the result searches a whole subtree.
        /// </summary>
        private static IEnumerable<Element> All(Element element) => new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

        /// <summary>
        /// Fires the first gesture recognizer as a tap. It throws if the view has no recognizers or
        /// the first one is not a TapGestureRecognizer.
        /// </summary>
        private static void Tap(View view) => ((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view);

        /// <summary>
        /// Opens Add Test from the menu and adds a test of the named instrument; gives its page.
        /// </summary>
        private static ModeView AddTest(string instrument)
        {
            // Runs the menu's Add Test command on the main thread; the dialog it opens is polled
            // for below.
            OnMain(() => AppResources.NavigationViewModel.AddTestCommand.Execute(null));
            // Returns null until an AddTestDialog holds a picker that lists the instrument, so
            // Until keeps polling while the picker's items are still being filled.
            var picker = Until(() => Dialog<AddTestDialog>() is AddTestDialog dialog ? All(dialog).OfType<CompoundPicker>().FirstOrDefault(p => p.Items.Contains(instrument)) : null);
            OnMain(() =>
            {
                // Selects by position in Items, then confirms with the dialog's OK button.
                picker.SelectedIndex = picker.Items.IndexOf(instrument);
                Dialog<AddTestDialog>().OkButton.SendClicked();
            });
            // Waits for the visible ModeView whose view model is bound to that instrument, and
            // returns it as the new test's page.
            return Until(() => ShownPage<ModeView>() is ModeView view && ((ModeViewModel)view.BindingContext).Instrument.Name == instrument ? view : null);
        }

        [Fact]
        public void TestPageCommandBarRunsEveryCommandAndItsTagsRenameWithTheReport()
        {
            NewState("Tags", true);
            var view = AddTest(Instrument);
            var mode = (ModeViewModel)view.BindingContext;
            // Collects the bar's buttons once, in tree order, so the index checks below refer to
            // their position in the bar.
            var buttons = StandIn.RunOnMain(() => All(view).OfType<MenuButton>().ToList());
            // Finds the one button whose caption is the translation of key and runs its command.
            // Single throws if no button, or more than one, matches.
            void Click(string key) => OnMain(() => ((BasicButton)buttons.Single(b => b.Text == Strings.T(key))).Command.Execute(null));
            // Clicks the button and waits for a dialog of type T, returning it.
            T Open<T>(string key) where T : FDialog
            {
                Click(key);
                return Until(() => Dialog<T>());
            }

            OnMain(() =>
            {
                Assert.True(buttons[0].IsTextVisible);
                // Every button after the first must hide its text and show an icon whose PNG
                // exists under the app's drawable resources. The button's text is the assertion
                // message.
                Assert.All(buttons.Skip(1), b => Assert.True(!b.IsTextVisible && File.Exists(Path.Combine(StandIn.AppSourceDir, "Resources", "drawable", b.Icon.File + ".png")), b.Text));
            });
            // The first click on "..." shows every caption; the second click hides all but the
            // first again.
            Click("...");
            OnMain(() => Assert.All(buttons, b => Assert.True(b.IsTextVisible)));
            Click("...");
            OnMain(() => Assert.All(buttons.Skip(1), b => Assert.False(b.IsTextVisible)));

            var channels = Open<ChannelsConfigurationDialog>("Channels");
            OnMain(() =>
            {
                // Sets the last numeric entry to 51. The wait at 94 then expects the first trace
                // of the selected channel to hold exactly 51 values.
                All(channels).OfType<NumericEntryView>().Last().Value = 51;
                channels.OkButton.SendClicked();
            });
            // The first Run starts measuring; the second Run at 95 stops it, and the wait confirms
            // IsRunning has gone false.
            Click("Run");
            Until(() => mode.SelectedChannel.Traces[0].Values.Count == 51);
            Click("Run");
            Until(() => !mode.IsRunning);

            // A change of height alone (the keyboard showing) lays the axes out afresh.
            OnMain(() =>
            {
                // Lays the page out at 400×800, zooms every axis to the range 1..2, then lays it
                // out again at 400×600. Any axis whose ActualMinimum is still 1 would mean the
                // zoom survived the height change.
                var axes = mode.SelectedChannel.Model.Plot.Axes;
                view.Layout(new Rectangle(0, 0, 400, 800));
                axes.ToList().ForEach(axis => axis.Zoom(1, 2));
                view.Layout(new Rectangle(0, 0, 400, 600));
                Assert.All(axes, axis => Assert.NotEqual(1, axis.ActualMinimum));
            });

            // The array initializer calls all five Open calls before the loop starts, so the
            // dialogs are stacked on top of each other. The loop then cancels them in the order
            // they were opened.
            foreach (var dialog in new FDialog[] { Open<TracesConfigurationDialog>("Traces"), Open<TraceHoldConfigurationDialog>("TraceHold"), Open<MarkersConfigurationDialog>("Markers"), Open<LimitsConfigurationDialog>("Limits"), Open<ExperimentalSettingsDialog>("Experimental") })
            {
                OnMain(() => dialog.CancelButton.SendClicked());
                // Waits until each dialog has left the layout before the next one is cancelled.
                Until(() => !Layout.Children.Contains(dialog));
            }

            // Adds the tags Roof, then Mast, through a fresh tag dialog each time; the later
            // assertions depend on this order.
            foreach (var tag in new[] { "Roof", "Mast" })
            {
                var edit = Open<TagEditDialog>("Tags");
                OnMain(() =>
                {
                    edit.Value = tag;
                    edit.OkButton.SendClicked();
                });
            }
            Click("AddToReport");
            // Reads the stored report items afresh, so exactly one saved item proves that
            // AddToReport persisted.
            Until(() => AppResources.ConfigurationManager.UserState.LoadReportItems().Count == 1);

            // The repeater holds one child per tag; the wait at 127 confirms both tags are shown.
            var tags = StandIn.RunOnMain(() => All(view).OfType<RepeaterView>().Single());
            Until(() => tags.Children.Count == 2);
            // Tapping the first tag opens a rename dialog that is prefilled with that tag's value.
            OnMain(() => Tap(tags.Children[0]));
            var rename = Until(() => Dialog<TagEditDialog>());
            OnMain(() =>
            {
                Assert.Equal("Roof", rename.Value);
                rename.Value = "Roof 2";
                // The dialog's only checkbox is toggled before OK. The test then expects the
                // stored report item's tags to be renamed along with the test's own tags.
                Tap(All(rename).OfType<Checkbox>().Single());
                rename.OkButton.SendClicked();
            });
            // Waits until the first tag's label shows the new name.
            Until(() => ((Label)All(tags.Children[0]).OfType<Label>().Single()).Text == "Roof 2");
            Assert.Equal(new[] { "Roof 2", "Mast" }, mode.TagsViewModel.Tags);
            Assert.Equal(new[] { "Roof 2", "Mast" }, new ReportViewModel().Items.Single().TagsViewModel.Tags);
            CloseTest(mode);
        }

        [Fact]
        public void AddTestListsNewlyPairedInstrumentsAndClosingATestLeavesAnotherOnItsInstrumentRunning()
        {
            NewState("Two tests", true);
            // The instrument model and band are set in user state before the tests are added. The
            // assertion at 153 expects the first test's channel to span those band bounds in
            // hertz.
            AppResources.ConfigurationManager.UserState.InstrumentModel = "PM1012";
            AppResources.ConfigurationManager.UserState.BandName = "PCS 1900";
            const string second = "PM1012300002", paired = "PM1012300009";
            StandIn.BluetoothInstrument(second);
            // Both tests are opened on the same instrument, second.
            var first = (ModeViewModel)AddTest(second).BindingContext;
            var other = (ModeViewModel)AddTest(second).BindingContext;
            Assert.Equal((1930e6, 1990e6), (first.SelectedChannel.StartFrequency, first.SelectedChannel.StopFrequency));

            // Closing one test must leave the shared instrument connected for the other one.
            CloseTest(first);
            Assert.True(other.Instrument.IsConnected);
            // Run starts the other test, the wait sees data arrive, and Run at 160 stops it again.
            OnMain(() => other.RunCommand.Execute(null));
            Until(() => other.SelectedChannel.Traces[0].Values.Count > 0);
            Assert.True(other.IsRunning);
            OnMain(() => other.RunCommand.Execute(null));
            CloseTest(other);
            // Closing the last test on an instrument disconnects it and brings the Devices page
            // up.
            Until(() => !other.Instrument.IsConnected && ShownPage<DevicesView>() != null);

            // This instrument is only made known at this point. AddTest waits until the picker
            // lists it, then adds a test on it and closes that test.
            StandIn.BluetoothInstrument(paired);
            CloseTest((ModeViewModel)AddTest(paired).BindingContext);
        }
        [Fact]
        public void SettingsPageListsItsCategoriesAndSavesTheThemeAndThePinnedMenu()
        {
            var appState = AppResources.ConfigurationManager.AppState;
            // Keeps the starting theme and pin settings so they can be restored at the end of the
            // test.
            bool light = appState.IsLightTheme, pinned = appState.IsNavPinned;
            OnMain(() => AppResources.NavigationViewModel.DisplayedPage = AppResources.NavigationViewModel.PageShortcuts.Single(s => s.Title == "Settings"));
            var view = Until(() => ShownPage<SettingsView>());
            // A detached ChannelView bound to a new channel lets the theme change be checked on
            // its plot background.
            var channel = new ChannelViewModel(new Gardezo.UnifyShared.Models.ChannelModel());
            OnMain(() => new ChannelView { BindingContext = channel });
            // Each call builds a new ConfigurationManager over the data directory, so the
            // assertions read the persisted settings rather than the in-memory ones.
            var saved = new Func<AppState>(() => new ConfigurationManager(StandIn.DataDir).AppState);
            OnMain(() =>
            {
                var categories = All(view).OfType<ListView>().Single();
                // The category titles must appear in this exact order.
                Assert.Equal(new[] { "About", "General", "Units", "Reports" }, ((IEnumerable<SettingsViewModel.CategoryShortcut>)categories.ItemsSource).Select(c => c.Title));
                Assert.Contains(All(view).OfType<Label>(), l => l.Text == "Version " + AppResources.Version);

                // Selecting the second category, General, shows its switches. By tree order,
                // switch 0 is the theme and switch 1 is the pinned menu.
                categories.SelectedItem = ((IList<SettingsViewModel.CategoryShortcut>)categories.ItemsSource)[1];
                var switches = All(view).OfType<Switch>().ToList();
                switches[0].IsToggled = !light;
                Assert.Equal(!light, saved().IsLightTheme);
                // The expected bar color follows the old value. If the theme was light, toggling
                // it gives the dark bar color, and the reverse.
                Assert.Equal(light ? Color.FromHex("222") : Color.FromHex("EFEFF4"), ((NavigationPage)Window.Detail).BarBackgroundColor);
                Assert.Equal(light ? OxyPlot.OxyColors.Black : OxyPlot.OxyColors.White, channel.Model.Plot.PlotAreaBackground);
                switches[1].IsToggled = !pinned;
                Assert.Equal(!pinned, saved().IsNavPinned);
                // Restores both settings so the tests that follow see the starting state.
                switches[0].IsToggled = light;
                switches[1].IsToggled = pinned;
            });
        }
        /// <summary>
        /// Finds the menu shortcut for this exact test and runs Close Test on it. Single throws if
        /// no shortcut, or more than one, holds that mode.
        /// </summary>
        private static void CloseTest(ModeViewModel mode) => OnMain(() => AppResources.NavigationViewModel.CloseTestCommand.Execute(AppResources.NavigationViewModel.PageShortcuts.Single(s => s.Mode == mode)));

        /// <summary>
        /// Takes the first shortcut with the title, which suits the fixed pages that have one
        /// shortcut each.
        /// </summary>
        private static void Show(string title) => OnMain(() => AppResources.NavigationViewModel.DisplayedPage = AppResources.NavigationViewModel.PageShortcuts.First(s => s.Title == title));

        /// <summary>
        /// Lists the cells the ListView has created from its template, in row order.
        /// </summary>
        private static List<Cell> Cells(ListView list) => ((ITemplatedItemsView<Cell>)list).TemplatedItems.ToList();

        /// <summary>
        /// Pulls the list down as a user does, and waits until its spinner stops.
        /// </summary>
        private static void PullToRefresh(ListView list)
        {
            // Sets IsRefreshing as the renderer would and then raises Refreshing, which is the
            // same path a pull gesture takes.
            OnMain(() =>
            {
                ((IElementController)list).SetValueFromRenderer(ListView.IsRefreshingProperty, true);
                ((IListViewController)list).SendRefreshing();
            });
            Until(() => !list.IsRefreshing);
        }

        [Fact]
        public void FixedPagesShowTheirViewTitleToolbarAndWatermark()
        {
            // Pairs each fixed page title with the exact view type it must show.
            foreach (var (title, viewType) in new[] { ("Devices", typeof(DevicesView)), ("Calibration", typeof(CalibrationView)), ("Report", typeof(ReportView)), ("Notifications", typeof(NotificationsView)), ("Settings", typeof(SettingsView)) })
            {
                Show(title);
                // Compares the exact type, so any other page that is still visible does not end
                // the wait early.
                var view = Until(() => ShownPage<PageView>()?.GetType() == viewType ? ShownPage<PageView>() : null);
                OnMain(() =>
                {
                    Assert.Equal(title, Shell.Title);
                    // The shell must show the view's visible toolbar items, in the same order, and
                    // no others.
                    Assert.Equal(view.ToolbarItems.Where(item => item.IsVisible), Shell.ToolbarItems);
                    foreach (var canvas in All(view).OfType<SKCanvasView>())
                    {
                        // For each Skia canvas, the handler snapshots the painted surface and
                        // counts the pixels that are not transparent. The assert follows Layout
                        // directly, so it expects painting to happen during the 230×230 layout.
                        // More than 100 painted pixels counts as the watermark being drawn.
                        int painted = 0;
                        canvas.PaintSurface += (s, e) =>
                        {
                            using var bitmap = SKBitmap.FromImage(e.Surface.Snapshot());
                            painted = bitmap.Pixels.Count(p => p.Alpha > 0);
                        };
                        canvas.Layout(new Rectangle(0, 0, 230, 230));
                        Assert.True(painted > 100, title);
                    }
                });
            }
        }

        [Fact]
        public void ListingConnectingAndLocatingAskForTheirPermissionsAndARefusalOffersTheSettings()
        {
            const string second = "PM1012300002";
            StandIn.BluetoothInstrument(second);
            NewState("Located", true);
            try
            {
                StandIn.PermissionAnswers.Clear();
                // The fix is latitude, then longitude. The report item checked at 264 must carry
                // these values.
                StandIn.LocationFix = new[] { 51.5, -0.12 };
                Show("Devices");
                var devicesView = Until(() => ShownPage<DevicesView>());
                var list = StandIn.RunOnMain(() => All(devicesView).OfType<ListView>().Single());
                // After a refresh, each of the two instruments is connected through its row's
                // visible Connect button, and the test waits for IsConnected on each.
                PullToRefresh(list);
                foreach (var name in new[] { Instrument, second })
                {
                    var row = Until(() => Cells(list).OfType<ViewCell>().FirstOrDefault(c => ((InstrumentConnection)c.BindingContext).Name == name));
                    OnMain(() => All(row.View).OfType<Button>().Single(b => b.IsVisible && b.Text == "Connect").SendClicked());
                    Until(() => ((InstrumentConnection)row.BindingContext).IsConnected);
                }

                var mode = (ModeViewModel)AddTest(second).BindingContext;
                StandIn.RunOnMain(() => mode.AddToReport());
                var item = new ReportViewModel().Items.Single();
                // The measurer is expected to be the instrument name split into the text before
                // and after its first six characters.
                Assert.Equal((mode.SelectedChannel.Title, "PM1012 300002", 51.5, -0.12), (item.Title, item.Details.Measurer, item.Model.Latitude, item.Model.Longitude));
                // The item's date string must match its time in the current culture's general
                // short "g" format.
                Assert.Equal(item.Model.Time.ToString("g"), item.Details.DateTimeString);
                Assert.Equal(mode.SelectedChannel.Model.Traces[0].Values, item.Model.Channel.Traces[0].Values);

                // From here the user refuses permissions. The count of application-details
                // settings intents started so far is kept as the baseline.
                StandIn.PermissionAnswers.Clear();
                StandIn.UserGrantsPermissions = false;
                int settings = StandIn.StartedIntents.Count(i => i.Action == Android.Provider.Settings.ActionApplicationDetailsSettings);
                // A new DevicesViewModel starts listing and so asks for permission. After the
                // refusal dialog is answered positively, the list stays empty, the dialog is gone
                // and one more settings intent has been started.
                var devices = StandIn.RunOnMain(() => new DevicesViewModel());
                Answer("PermissionDenied_Title", true);
                Until(() => !devices.IsRefreshing);
                StandIn.Idle();
                Assert.Empty(devices.Instruments);
                Assert.DoesNotContain(Layout.Children.OfType<FDialog>(), d => d.Title == Strings.T("PermissionDenied_Title"));
                Assert.Equal(settings + 1, StandIn.StartedIntents.Count(i => i.Action == Android.Provider.Settings.ActionApplicationDetailsSettings));

                StandIn.RunOnMain(() => mode.AddToReport());
                // With location refused, the newest report item is saved without a latitude.
                Assert.Null(new ReportViewModel().Items.Last().Model.Latitude);
                CloseTest(mode);
            }
            finally
            {
                // Restores granted permissions and clears the location fix, even when an assertion
                // fails, so later tests start from those settings.
                StandIn.UserGrantsPermissions = true;
                StandIn.PermissionAnswers.Clear();
                StandIn.LocationFix = null;
            }
        }

        [Fact]
        public void CalibrationRowsNameTheirInstrumentAndATapIdentifiesIt()
        {
            const string second = "PM1012300002";
            var device = StandIn.BluetoothInstrument(second);
            // Port 2 on the second device starts uncalibrated, so the test can show its status
            // change later.
            device.Calibrations["Port 2"] = "Uncalibrated";
            var instruments = CaaManager.FindInstruments().Where(i => i.Name == Instrument || i.Name == second).ToList();
            // Connects both instruments directly, blocking on each task, before the Calibration
            // page is opened.
            instruments.ForEach(i => i.Connect().Wait());
            Show("Calibration");
            var view = Until(() => ShownPage<CalibrationView>());
            var list = StandIn.RunOnMain(() => All(view).OfType<ListView>().Single());
            PullToRefresh(list);
            // Waits until four calibration rows belong to these two instruments.
            Until(() => Cells(list).Count(c => instruments.Contains(((Gardezo.UnifyShared.Models.Calibration.CalCollection)c.BindingContext).Instrument)) == 4);
            // Each row's first label must name the instrument that owns it.
            OnMain(() => Assert.All(Cells(list).OfType<ViewCell>(), c => Assert.Equal(((Gardezo.UnifyShared.Models.Calibration.CalCollection)c.BindingContext).Instrument.Name, All(c.View).OfType<Label>().First().Text)));

            // The device status is changed before the tap so that the refresh after identifying
            // can show Calibrated.
            device.Calibrations["Port 2"] = "Calibrated";
            int identified = device.IdentifyCount;
            // Taps the Port 2 row of the second instrument. FindIndex gives -1 if no such row
            // exists.
            OnMain(() => list.NotifyRowTapped(Cells(list).FindIndex(c => c.BindingContext is Gardezo.UnifyShared.Models.Calibration.CalCollection collection && collection.Instrument.Name == second && collection.Name == "Port 2"), null));
            // A tap must identify the device exactly once.
            Until(() => device.IdentifyCount == identified + 1);
            Until(() => Cells(list).Select(c => (Gardezo.UnifyShared.Models.Calibration.CalCollection)c.BindingContext).Any(c => c.Instrument.Name == second && c.Name == "Port 2" && c.Status == Gardezo.CaaCommon.CalStatus.Calibrated));
            instruments.ForEach(i => i.Disconnect());
        }

        [Fact]
        public void ReportPageReordersSavesSharesAndEditsItsItems()
        {
            NewState("Report page", true);
            var mode = (ModeViewModel)AddTest(Instrument).BindingContext;
            // The tag is added before the three report items, so each one carries "Sector A".
            mode.TagsViewModel.Tags.Add("Sector A");
            for (int i = 0; i < 3; i++)
            {
                StandIn.RunOnMain(() => mode.AddToReport());
            }
            Show("Report");
            var view = Until(() => ShownPage<ReportView>());
            var vm = (ReportViewModel)view.BindingContext;
            OnMain(() => vm.RefreshCommand.Execute(null));
            var list = StandIn.RunOnMain(() => All(view).OfType<ListView>().Single());
            // The item ids are recorded in their order after the refresh.
            var ids = vm.Items.Select(i => i.Model.Id).ToList();

            OnMain(() =>
            {
                Assert.Equal(vm.Items, Cells(list).Select(cell => cell.BindingContext));
                // The first toolbar item switches reorder mode on, and its text becomes Done until
                // it is run again at 340.
                var reorder = Shell.ToolbarItems[0];
                reorder.Command.Execute(null);
                Assert.Equal("Done", reorder.Text);
                // In reorder mode, tapping row 0 and then row 2 moves the first item to the end:
                // [a, b, c] becomes [b, c, a].
                list.NotifyRowTapped(0, null);
                list.NotifyRowTapped(2, null);
                Assert.Equal(new[] { ids[1], ids[2], ids[0] }, vm.Items.Select(i => i.Model.Id));
                reorder.Command.Execute(null);

                // The site entry is found by its TabIndex of 2.
                var site = All(view).OfType<Entry>().First(e => e.TabIndex == 2);
                site.Text = "Hill 9";
                ((IElementController)site).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                ((IElementController)site).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                // Gaining and then losing focus, as set just above, commits the entry. A fresh
                // ReportViewModel reads the value back from storage.
                Assert.Equal("Hill 9", new ReportViewModel().Details.SiteLocation);
            });

            foreach (var output in new[] { Gardezo.Report.ReportOutputType.Html, Gardezo.Report.ReportOutputType.Csv })
            {
                string written = null;
                OnMain(() =>
                {
                    vm.OutputType = output;
                    written = vm.Generate();
                });
                // The bytes written by Generate must equal what Shared() returns for each output
                // type.
                Assert.Equal(File.ReadAllBytes(written), Shared());
            }

            // The modal count before any edit page opens is the baseline for every wait that
            // follows.
            var modals = Window.Detail.Navigation.ModalStack;
            int shown = modals.Count;
            // Taps row 1, waits for one more modal, and returns the ReportItemEditPage inside the
            // NavigationPage on top.
            ReportItemEditPage Open()
            {
                OnMain(() => list.NotifyRowTapped(1, null));
                Until(() => modals.Count == shown + 1);
                return StandIn.RunOnMain(() => Assert.IsType<ReportItemEditPage>(((NavigationPage)modals.Last()).CurrentPage));
            }
            void Click(ReportItemEditPage edited, string item) => OnMain(() => edited.ToolbarItems.Single(t => t.Text == item).Command.Execute(null));
            // Waits for exactly one Android AlertDialog to be shown.
            AlertDialog Alert() => Until(() => StandIn.Dialogs.OfType<AlertDialog>().SingleOrDefault());

            var page = Open();
            // The serialized item is kept so the test can prove that Discard left it unchanged.
            string stored = vm.Items[1].Model.Serialize();
            // Tapping the SignalHorizontal button modifies the item, so Close must now ask before
            // leaving.
            OnMain(() => All(page).OfType<DynamicButton>().Single(b => b.Text == Icons.SignalHorizontal).Command.Execute(null));
            Click(page, "Close");
            var alert = Alert();
            OnMain(() =>
            {
                Assert.Equal(new[] { Strings.T("UnsavedChanges"), Strings.T("Reports_ItemUnsavedChanges_DiscardConfirmation"), Strings.T("Discard"), Strings.T("Cancel") },
                    new[] { alert.Title, alert.Message, alert.GetButton((int)DialogButtonType.Positive).Text, alert.GetButton((int)DialogButtonType.Negative).Text });
                // The negative button, Cancel, dismisses the alert and keeps the modified page
                // open.
                alert.GetButton((int)DialogButtonType.Negative).PerformClick();
                Assert.Empty(StandIn.Dialogs.OfType<AlertDialog>());
            });
            StandIn.Idle();
            Assert.Equal(shown + 1, modals.Count);
            Assert.True(((ReportItemEditViewModel)page.BindingContext).IsModified);
            Click(page, "Close");
            alert = Alert();
            // The positive button, Discard, closes the page, and the stored item stays as it was.
            OnMain(() => alert.GetButton((int)DialogButtonType.Positive).PerformClick());
            Until(() => modals.Count == shown);
            Assert.Equal(stored, new ReportViewModel().Items[1].Model.Serialize());

            // An unmodified page closes at once, with no alert.
            Click(Open(), "Close");
            Until(() => modals.Count == shown);
            OnMain(() => Assert.Empty(StandIn.Dialogs.OfType<AlertDialog>()));

            page = Open();
            var edit = (ReportItemEditViewModel)page.BindingContext;
            var dialogs = StandIn.RunOnMain(() => All(page).OfType<DialogLayout>().Single());
            // TagPlus opens an entry dialog inside the edit page's own DialogLayout.
            StandIn.RunOnMain(() => All(page).OfType<DynamicButton>().Single(b => b.Text == Icons.TagPlus).Command.Execute(null));
            var tag = Until(() => dialogs.Children.OfType<EntryDialog<string>>().LastOrDefault());
            OnMain(() =>
            {
                // A blank value is rejected and the dialog stays open; "Mast 3" is then accepted
                // after "Sector A".
                tag.Value = " ";
                tag.OkButton.SendClicked();
                Assert.Contains(tag, dialogs.Children);
                tag.Value = "Mast 3";
                tag.OkButton.SendClicked();
                Assert.Equal(new[] { "Sector A", "Mast 3" }, edit.TagsViewModel.Tags);
            });

            // Writes a small file to a new temporary folder and queues it as the next photo
            // result.
            string photo = System.IO.Path.Combine(Directory.CreateTempSubdirectory().FullName, "photo.jpg");
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            StandIn.Photos.Enqueue(photo);
            Click(page, "Take photo");
            // Waits until the page's only Image has a source.
            Until(() => All(page).OfType<Image>().Single().Source != null);

            // Saving closes the page. The stored item at index 1 must keep the new tag and hold
            // the same bytes as the queued photo.
            Click(page, "Save");
            Until(() => modals.Count == shown);
            CloseTest(mode);
            var saved = new ReportViewModel().Items[1];
            Assert.Contains("Mast 3", saved.TagsViewModel.Tags);
            Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 }, File.ReadAllBytes(saved.ImageSource));
        }
    }
}
