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
using Xamarin.Forms;
using Xunit;
using FDialog = Gardezo.UnifyMobile.Views.Dialogs.Dialog;
using Strings = Gardezo.UnifyShared.Strings;

namespace GardezoUnify.AndroidTests
{
    /// <summary>
    /// The Forms pages of the running app, driven as a user taps them.
    /// </summary>
    public partial class AppTests
    {
        private static MainWindow Window => (MainWindow)AppFixture.App.MainPage;

        private static ContentPage Shell => (ContentPage)((NavigationPage)Window.Detail).CurrentPage;

        private static DialogLayout Layout => (DialogLayout)Shell.Content;

        private static T ShownPage<T>() where T : PageView => Layout.ContentLayout.Children.OfType<T>().SingleOrDefault(view => view.IsVisible);

        /// <summary>
        /// The dialog of that type shown last (alerts of other jobs may stand over it).
        /// </summary>
        private static T Dialog<T>() where T : FDialog => Layout.Children.OfType<T>().LastOrDefault();

        private static IEnumerable<Element> All(Element element) => new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

        private static void Tap(View view) => ((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view);

        /// <summary>
        /// Opens Add Test from the menu and adds a test of the named instrument; gives its page.
        /// </summary>
        private static ModeView AddTest(string instrument)
        {
            OnMain(() => AppResources.NavigationViewModel.AddTestCommand.Execute(null));
            var picker = Until(() => Dialog<AddTestDialog>() is AddTestDialog dialog ? All(dialog).OfType<CompoundPicker>().FirstOrDefault(p => p.Items.Contains(instrument)) : null);
            OnMain(() =>
            {
                picker.SelectedIndex = picker.Items.IndexOf(instrument);
                Dialog<AddTestDialog>().OkButton.SendClicked();
            });
            return Until(() => ShownPage<ModeView>() is ModeView view && ((ModeViewModel)view.BindingContext).Instrument.Name == instrument ? view : null);
        }

        [Fact]
        public void TestPageCommandBarRunsEveryCommandAndItsTagsRenameWithTheReport()
        {
            NewState("Tags", true);
            var view = AddTest(Instrument);
            var mode = (ModeViewModel)view.BindingContext;
            var buttons = StandIn.RunOnMain(() => All(view).OfType<MenuButton>().ToList());
            void Click(string key) => OnMain(() => ((BasicButton)buttons.Single(b => b.Text == Strings.T(key))).Command.Execute(null));
            T Open<T>(string key) where T : FDialog
            {
                Click(key);
                return Until(() => Dialog<T>());
            }

            OnMain(() =>
            {
                Assert.True(buttons[0].IsTextVisible);
                Assert.All(buttons.Skip(1), b => Assert.True(!b.IsTextVisible && File.Exists(Path.Combine(StandIn.AppSourceDir, "Resources", "drawable", b.Icon.File + ".png")), b.Text));
            });
            Click("...");
            OnMain(() => Assert.All(buttons, b => Assert.True(b.IsTextVisible)));
            Click("...");
            OnMain(() => Assert.All(buttons.Skip(1), b => Assert.False(b.IsTextVisible)));

            var channels = Open<ChannelsConfigurationDialog>("Channels");
            OnMain(() =>
            {
                All(channels).OfType<NumericEntryView>().Last().Value = 51;
                channels.OkButton.SendClicked();
            });
            Click("Run");
            Until(() => mode.SelectedChannel.Traces[0].Values.Count == 51);
            Click("Run");
            Until(() => !mode.IsRunning);

            foreach (var dialog in new FDialog[] { Open<TracesConfigurationDialog>("Traces"), Open<TraceHoldConfigurationDialog>("TraceHold"), Open<MarkersConfigurationDialog>("Markers"), Open<LimitsConfigurationDialog>("Limits"), Open<ExperimentalSettingsDialog>("Experimental") })
            {
                OnMain(() => dialog.CancelButton.SendClicked());
                Until(() => !Layout.Children.Contains(dialog));
            }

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
            Until(() => AppResources.ConfigurationManager.UserState.LoadReportItems().Count == 1);

            var tags = StandIn.RunOnMain(() => All(view).OfType<RepeaterView>().Single());
            Until(() => tags.Children.Count == 2);
            OnMain(() => Tap(tags.Children[0]));
            var rename = Until(() => Dialog<TagEditDialog>());
            OnMain(() =>
            {
                Assert.Equal("Roof", rename.Value);
                rename.Value = "Roof 2";
                Tap(All(rename).OfType<Checkbox>().Single());
                rename.OkButton.SendClicked();
            });
            Until(() => ((Label)All(tags.Children[0]).OfType<Label>().Single()).Text == "Roof 2");
            Assert.Equal(new[] { "Roof 2", "Mast" }, mode.TagsViewModel.Tags);
            Assert.Equal(new[] { "Roof 2", "Mast" }, new ReportViewModel().Items.Single().TagsViewModel.Tags);
        }

        [Fact]
        public void AddTestListsNewlyPairedInstrumentsAndClosingATestLeavesAnotherOnItsInstrumentRunning()
        {
            NewState("Two tests", true);
            AppResources.ConfigurationManager.UserState.InstrumentModel = "PM1012";
            AppResources.ConfigurationManager.UserState.BandName = "PCS 1900";
            const string second = "PM1012300002", paired = "PM1012300009";
            StandIn.BluetoothInstrument(second);
            var first = (ModeViewModel)AddTest(second).BindingContext;
            var other = (ModeViewModel)AddTest(second).BindingContext;
            Assert.Equal((1930e6, 1990e6), (first.SelectedChannel.StartFrequency, first.SelectedChannel.StopFrequency));

            OnMain(() => AppResources.NavigationViewModel.CloseTestCommand.Execute(AppResources.NavigationViewModel.PageShortcuts.Single(s => s.Mode == first)));
            Assert.True(other.Instrument.IsConnected);
            OnMain(() => other.RunCommand.Execute(null));
            Until(() => other.SelectedChannel.Traces[0].Values.Count > 0);
            Assert.True(other.IsRunning);
            OnMain(() => other.RunCommand.Execute(null));
            OnMain(() => AppResources.NavigationViewModel.CloseTestCommand.Execute(AppResources.NavigationViewModel.PageShortcuts.Single(s => s.Mode == other)));
            Until(() => !other.Instrument.IsConnected && ShownPage<DevicesView>() != null);

            StandIn.BluetoothInstrument(paired);
            Assert.Equal(paired, ((ModeViewModel)AddTest(paired).BindingContext).Instrument.Name);
        }
        [Fact]
        public void SettingsPageListsItsCategoriesAndSavesTheThemeAndThePinnedMenu()
        {
            var appState = AppResources.ConfigurationManager.AppState;
            bool light = appState.IsLightTheme, pinned = appState.IsNavPinned;
            OnMain(() => AppResources.NavigationViewModel.DisplayedPage = AppResources.NavigationViewModel.PageShortcuts.Single(s => s.Title == "Settings"));
            var view = Until(() => ShownPage<SettingsView>());
            var channel = new ChannelViewModel(new Gardezo.UnifyShared.Models.ChannelModel());
            OnMain(() => new ChannelView { BindingContext = channel });
            var saved = new Func<AppState>(() => new ConfigurationManager(StandIn.DataDir).AppState);
            OnMain(() =>
            {
                var categories = All(view).OfType<ListView>().Single();
                Assert.Equal(new[] { "About", "General", "Units", "Reports" }, ((IEnumerable<SettingsViewModel.CategoryShortcut>)categories.ItemsSource).Select(c => c.Title));
                Assert.Contains(All(view).OfType<Label>(), l => l.Text == "Version " + AppResources.Version);

                categories.SelectedItem = ((IList<SettingsViewModel.CategoryShortcut>)categories.ItemsSource)[1];
                var switches = All(view).OfType<Switch>().ToList();
                switches[0].IsToggled = !light;
                Assert.Equal(!light, saved().IsLightTheme);
                Assert.Equal(light ? Color.FromHex("222") : Color.FromHex("EFEFF4"), ((NavigationPage)Window.Detail).BarBackgroundColor);
                Assert.Equal(light ? OxyPlot.OxyColors.Black : OxyPlot.OxyColors.White, channel.Model.Plot.PlotAreaBackground);
                switches[1].IsToggled = !pinned;
                Assert.Equal(!pinned, saved().IsNavPinned);
                switches[0].IsToggled = light;
                switches[1].IsToggled = pinned;
            });
        }
    }
}
