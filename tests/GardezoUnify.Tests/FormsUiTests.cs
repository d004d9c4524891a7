using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Runtime;
using GalaSoft.MvvmLight.Command;
using Gardezo.UnifyMobile;
using Gardezo.UnifyMobile.Converters;
using Gardezo.UnifyMobile.Views;
using Gardezo.UnifyMobile.Views.Controls;
using Gardezo.UnifyMobile.Views.Dialogs;
using Gardezo.UnifyShared;
using Gardezo.UnifyShared.Models;
using Gardezo.UnifyShared.Models.Calibration;
using Gardezo.UnifyShared.Notifications;
using Gardezo.UnifyShared.ViewModels;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace GardezoUnify.Tests
{
    /// <summary>
    /// The Forms UI run headless on the stand-in main looper, through the real views.
    /// </summary>
    [Collection("Model")]
    public class FormsUiTests
    {
        private class PhotoCamera : Gardezo.UnifyShared.Interfaces.ICamera
        {
            private readonly string m_path;

            public PhotoCamera(string path) => m_path = path;

            public System.Threading.Tasks.Task<string> TakePhoto() => System.Threading.Tasks.Task.FromResult(m_path);

            public System.Threading.Tasks.Task<string> ChoosePhoto() => TakePhoto();
        }

        public FormsUiTests(ModelFixture model)
        {
            Forms.Init(Android.App.Application.Context, null);
            StandIn.RunOnMain(() =>
            {
                AppResources.MainThreadDispatcher ??= new MainThreadDispatcher(Environment.CurrentManagedThreadId);
                AppResources.Popupper ??= new Popupper();
            });
        }

        private static MainWindow Start(bool seenWhatsNew = true)
        {
            if (seenWhatsNew)
            {
                AppResources.WhatsNewManager.WhatsNewAndUnseen.MarkSeen();
            }

            var window = StandIn.RunOnMain(() => (MainWindow)new App().MainPage);
            Until(() => AppResources.NavigationViewModel.DisplayedPage == null || Shown<PageView>(window) != null);
            return window;
        }

        private static void Until(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!StandIn.RunOnMain(condition))
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out");
                Thread.Sleep(10);
            }
        }

        private static ContentPage Shell(MainWindow window) => (ContentPage)((NavigationPage)window.Detail).CurrentPage;

        private static T Shown<T>(MainWindow window) where T : PageView
        {
            return ((DialogLayout)Shell(window).Content).ContentLayout.Children.OfType<T>().SingleOrDefault(view => view.IsVisible);
        }

        private static void Show(NavigationViewModel.PageType type)
        {
            StandIn.RunOnMain(() => AppResources.NavigationViewModel.DisplayedPage = AppResources.NavigationViewModel.PageShortcuts.First(s => s.Type == type));
        }

        private static System.Collections.Generic.IEnumerable<Element> All(Element element)
        {
            return new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));
        }

        private static Dialog Top(DialogLayout layout) => layout.Children.OfType<Dialog>().LastOrDefault();

        [Fact]
        public void StartBuildsTheWindowWithItsMenuAndFollowsTheTheme()
        {
            var window = Start();
            var appState = AppResources.ConfigurationManager.AppState;

            StandIn.RunOnMain(() =>
            {
                var menu = Assert.IsType<NavigationMenu>(window.Master);
                var list = (ListView)((StackLayout)menu.Content).Children[0];
                Assert.Equal(AppResources.NavigationViewModel.PageShortcuts, list.ItemsSource);
                Assert.Equal("Menu", menu.Title);

                var plot = ((ChannelViewModel)new ChannelView { BindingContext = new ChannelViewModel(new ChannelModel()) }.BindingContext).Model.Plot;
                appState.IsLightTheme = false;
                Assert.Equal(Color.FromHex("222"), App.Current.Resources["ThemeBackgroundColor"]);
                Assert.Equal((OxyPlot.OxyColors.Black, OxyPlot.OxyColor.Parse("#CCC")), (plot.PlotAreaBackground, plot.TextColor));
                appState.IsLightTheme = true;
                Assert.Equal((OxyPlot.OxyColors.White, OxyPlot.OxyColor.Parse("#222")), (plot.PlotAreaBackground, plot.TextColor));
                Assert.Equal(Color.FromHex("EFEFF4"), App.Current.Resources["ThemeBackgroundColor"]);
                Assert.Equal(Color.FromHex("EFEFF4"), ((NavigationPage)window.Detail).BarBackgroundColor);
                Assert.Equal(Color.FromHex("222"), ((NavigationPage)window.Detail).BarTextColor);
            });
        }

        [Fact]
        public void WhatsNewShowsUnseenImagesOnce()
        {
            AppResources.ConfigurationManager.AppState.SeenWhatsNewImages.Clear();
            var window = Start(false);
            var modals = window.Detail.Navigation.ModalStack;
            var slider = Assert.IsType<ImageSlider>(((NavigationPage)Assert.Single(modals)).CurrentPage);
            Assert.Equal("What's New in This Release", slider.Title);

            var vm = (ImageSliderViewModel)slider.BindingContext;
            int closing = 0;
            vm.CloseRequest += (s, e) => closing++;
            StandIn.RunOnMain(() => vm.CloseCommand.Execute(null));
            StandIn.RunOnMain(() => vm.CloseCommand.Execute(null));
            Until(() => modals.Count == 0);
            Assert.Equal(1, closing);

            Assert.Empty(AppResources.WhatsNewManager.WhatsNewAndUnseen.GetImages());
            Assert.Empty(Start(false).Detail.Navigation.ModalStack);
        }

        [Fact]
        public void SelectingAFixedPageShowsItsViewTitleAndToolbar()
        {
            var window = Start();
            var expected = new[]
            {
                (NavigationViewModel.PageType.Devices, typeof(DevicesView)),
                (NavigationViewModel.PageType.Calibration, typeof(CalibrationView)),
                (NavigationViewModel.PageType.Report, typeof(ReportView)),
                (NavigationViewModel.PageType.Notifications, typeof(NotificationsView)),
            };

            foreach (var (type, viewType) in expected)
            {
                Show(type);
                Until(() => Shown<PageView>(window)?.GetType() == viewType);
                StandIn.RunOnMain(() =>
                {
                    Assert.Equal(AppResources.NavigationViewModel.DisplayedPage.Title, Shell(window).Title);
                    Assert.Equal(Shown<PageView>(window).ToolbarItems.Where(item => item.IsVisible), Shell(window).ToolbarItems);
                });
            }

            StandIn.RunOnMain(() =>
            {
                Assert.False(window.IsPresented);
                var clear = Assert.Single(Shell(window).ToolbarItems);
                ((DynamicToolbarItem)clear).IsVisible = false;
                Assert.Empty(Shell(window).ToolbarItems);
                ((DynamicToolbarItem)clear).IsVisible = true;
            });
        }

        [Fact]
        public void NotificationsAlertAndAreListedNewestFirst()
        {
            var window = Start();
            var popupper = (Popupper)AppResources.Popupper;
            Dialog Alert(string title) => popupper.DialogContainer.Children.OfType<Dialog>().LastOrDefault(d => d.Title == title);

            StandIn.RunOnMain(() => AppResources.NotificationManager.Add(new Notification { Title = "Error {0}", TitleParameters = new object[] { 7 }, Summary = "UnsavedChanges", SummaryParameters = new object[0] }));
            StandIn.RunOnMain(() => Assert.Equal("Unsaved Changes", Alert("Error 7").Message));

            var away = new Notification { Title = "Away", Summary = "Loading" };
            AppResources.NotificationManager.Notifications.Add(away);
            StandIn.RunOnMain(() =>
            {
                ((IPageController)window).SendDisappearing();
                ((IPageController)window).SendAppearing();
            });
            StandIn.RunOnMain(() => Assert.Equal("Loading", Alert("Away").Message));
            Assert.False(away.IsPending);

            Show(NavigationViewModel.PageType.Notifications);
            Until(() => Shown<NotificationsView>(window) != null);
            StandIn.RunOnMain(() =>
            {
                var list = ((Grid)Shown<NotificationsView>(window).Content).Children.OfType<ListView>().Single();
                var first = ((System.Collections.IEnumerable)list.ItemsSource).Cast<NotificationsViewModel.Item>().First();
                Assert.Equal("Away", first.Title);
            });
        }

        [Fact]
        public void ConvertersAndExtensionsConvertAsDocumented()
        {
            Start();
            StandIn.RunOnMain(() =>
            {
                var palette = AppResources.TraceColors;
                Assert.Equal(Color.FromHex(palette[1]), new TraceIndexToColorConverter().Convert(palette.Length + 1, null, null, null));

                var icons = new ConfigurationStateToIconConverter();
                Assert.Same(App.Current.Resources["iconNotifyDenied"], icons.Convert(ConfigurationState.NotLicensed, null, null, null));
                Assert.Null(icons.Convert(ConfigurationState.NotApplicable, null, null, null));
                Assert.Throws<ArgumentOutOfRangeException>(() => icons.Convert(ConfigurationState.Configured, null, null, null));

                var panels = new SettingsCategoryShortcutConverter();
                var general = panels.Convert(new SettingsViewModel.CategoryShortcut(SettingsPanelType.GeneralPanel), null, null, null);
                Assert.Same(general, panels.Convert(new SettingsViewModel.CategoryShortcut(SettingsPanelType.GeneralPanel), null, null, null));
                Assert.NotSame(general, panels.Convert(new SettingsViewModel.CategoryShortcut(SettingsPanelType.AboutPanel), null, null, null));

                Assert.Equal("Edit Tag", new TranslateExtension { Text = "EditTag" }.ProvideValue(null));
                Assert.Equal(false, InverseBooleanConverter.Default.Convert(true, null, null, null));

                var marker = new MarkerViewModel(new MarkerModel { Number = 2 });
                var conversions = new (IValueConverter Converter, object Value, object Parameter, object Expected)[]
                {
                    (new Base64ToImageSourceConverter(), null, null, null),
                    (new CalStatusToColorConverter(), Gardezo.CaaCommon.CalStatus.Calibrated, null, Color.FromHex("#6CB042")),
                    (new CalStatusToColorConverter(), Gardezo.CaaCommon.CalStatus.Aborted, null, Color.FromHex("#CC0000")),
                    (new CalStatusToColorConverter(), null, null, Color.Gray),
                    (new EnumStringConverter(), TagScope.Group, null, "Group"),
                    (new GreaterThanZeroConverter(), 3, null, true),
                    (new GreaterThanZeroConverter(), null, null, false),
                    (new HasItemsConverter(), new[] { 1 }, null, true),
                    (new HasItemsConverter(), Enumerable.Range(0, 2), null, false),
                    (new InstrumentTypeToLongNameConverter(), Gardezo.UnifyShared.Enums.InstrumentType.PimAnalyzer, null, "PIM Analyzer"),
                    (new IsPassingToColorConverter(), false, null, Color.FromHex("#88FF0000")),
                    (new MarkerToStringConverter(), marker, null, marker.FullText),
                    (new MarkerToStringConverter(), "M1", null, ""),
                    (new ObjectRefToBooleanConverter(), null, "Invert", true),
                    (new ObjectRefToBooleanConverter(), null, null, false),
                    (new StringDoubleConverter(), 2.5, null, 2.5.ToString()),
                    (new TagScopeToColorConverter(), TagScope.Project, null, Color.FromHex("#FF008806")),
                    (new TagScopeToColorConverter(), (TagScope)99, null, Color.Transparent),
                };
                Assert.All(conversions, c => Assert.Equal(c.Expected, c.Converter.Convert(c.Value, typeof(object), c.Parameter, null)));
                Assert.IsType<StreamImageSource>(new Base64ToImageSourceConverter().Convert("/9j/2Q==", null, null, null));
                Assert.Equal(TagScope.Scene, new EnumStringConverter().ConvertBack("Scene", typeof(TagScope), null, null));
                Assert.Equal((2.5, "x"), (new StringDoubleConverter().ConvertBack(2.5.ToString(), null, null, null), new StringDoubleConverter().ConvertBack("x", null, null, null)));
            });
        }

        [Fact]
        public void CheckboxAndPadlockToggleOnTapAndRunTheirCommand()
        {
            Start();
            StandIn.RunOnMain(() =>
            {
                int runs = 0;
                var command = new RelayCommand(() => runs++);
                var checkbox = new Checkbox { Command = command };
                var padlock = new Padlock { Command = command };
                int painted = 0;
                ((SKCanvasView)padlock.Content).PaintSurface += (s, e) =>
                {
                    using var bitmap = SKBitmap.FromImage(e.Surface.Snapshot());
                    painted = bitmap.Pixels.Count(p => p.Alpha > 0);
                };
                ((View)padlock.Content).Layout(new Rectangle(0, 0, 50, 50));

                ((TapGestureRecognizer)checkbox.GestureRecognizers[0]).SendTapped(checkbox);
                ((TapGestureRecognizer)padlock.GestureRecognizers[0]).SendTapped(padlock);

                Assert.True(checkbox.IsChecked);
                Assert.True(padlock.IsChecked);
                Assert.Equal(2, runs);
                Assert.True(painted > 100);
            });
        }

        [Fact]
        public void NumericEntryFormatsCommitsAndFlipsTheSign()
        {
            Start();
            StandIn.RunOnMain(() =>
            {
                var view = new NumericEntryView { Format = "F2", Value = 2.5 };
                var entry = view.Children.OfType<Entry>().Single();
                Assert.Equal(string.Format("{0:F2}", 2.5), entry.Text);

                entry.Text = "3.75";
                entry.SendCompleted();
                Assert.Equal(3.75, view.Value);

                view.Children.OfType<Button>().Single().SendClicked();
                Assert.Equal(-3.75, view.Value);
                Assert.Equal(string.Format("{0:F2}", -3.75), entry.Text);
            });
        }

        [Fact]
        public void CompoundPickerKeepsItemAndIndexInStep()
        {
            Start();
            StandIn.RunOnMain(() =>
            {
                var picker = new CompoundPicker { ItemsSource = new[] { "a", "b", "c" }, SelectedItem = "b" };
                Assert.Equal(1, picker.SelectedIndex);
                picker.SelectedIndex = 2;
                Assert.Equal("c", picker.SelectedItem);
            });
        }

        [Fact]
        public void WheelTurnsMovesIntoSteps()
        {
            Start();
            var steps = new System.Collections.Generic.List<double>();
            var wheel = StandIn.RunOnMain(() =>
            {
                var w = new Wheel { Command = new RelayCommand<double>(steps.Add) };
                w.Layout(new Rectangle(0, 0, 50, 200));
                w.Down(0, 100);
                return w;
            });
            Thread.Sleep(30);
            StandIn.RunOnMain(() => wheel.Up(0, 60));

            Assert.True(Assert.Single(steps) > 0);
        }

        [Fact]
        public void PlotRunsItsLongPressCommand()
        {
            Start();
            int runs = 0;
            var plot = StandIn.RunOnMain(() => new CustomPlotView { LongPressCommand = new RelayCommand(() => runs++) });
            plot.TouchDown(10, 10);
            Until(() => runs == 1);
        }

        [Fact]
        public void RepeatersFollowTheirCollection()
        {
            Start();
            StandIn.RunOnMain(() =>
            {
                var items = new ObservableCollection<string> { "a", "b" };
                var template = new DataTemplate(() => new Label());
                var repeater = new RepeaterView { ItemTemplate = template, ItemsSource = items };
                var grid = new GridRepeaterView { ItemTemplate = template, ItemsSource = items };

                items.Add("c");
                items.RemoveAt(0);

                Assert.Equal(new[] { "b", "c" }, repeater.Children.Select(child => child.BindingContext));
                Assert.Equal(2, ((Grid)grid.Content).Children.Count);
            });
        }

        [Fact]
        public void AddedTestShowsItsModeViewWhoseButtonsOpenTheirDialogs()
        {
            Gardezo.CaaCore.CaaManager.AddStreamFactory(new SimulatorFactory("PM1012300201"));
            AppResources.ConfigurationManager.ChangeUserStateDatabasePath(Guid.NewGuid().ToString("N") + ".ivs");
            var window = Start();
            var navigation = AppResources.NavigationViewModel;
            var layout = StandIn.RunOnMain(() => (DialogLayout)Shell(window).Content);

            StandIn.RunOnMain(() => navigation.AddTestCommand.Execute(null));
            Until(() => Top(layout) is AddTestDialog);
            StandIn.RunOnMain(() =>
            {
                var picker = All(Top(layout)).OfType<CompoundPicker>().First();
                Assert.Contains("PM1012300201", picker.Items);
                Assert.Contains("PIM Analyzer", All(Top(layout)).OfType<CompoundPicker>().Last().Items);
                picker.SelectedItem = ((System.Collections.IEnumerable)picker.ItemsSource).Cast<Gardezo.CaaCore.InstrumentConnection>().Single(i => i.Name == "PM1012300201");
                Top(layout).OkButton.SendClicked();
            });
            Until(() => Shown<ModeView>(window) != null);

            var view = StandIn.RunOnMain(() => Shown<ModeView>(window));
            var mode = (ModeViewModel)view.BindingContext;
            var channel = mode.SelectedChannel;
            var appState = AppResources.ConfigurationManager.AppState;
            var buttons = StandIn.RunOnMain(() => All(view).OfType<MenuButton>().ToList());
            void Click(string text) => StandIn.RunOnMain(() => ((BasicButton)buttons.Single(b => b.Text == Gardezo.UnifyShared.Strings.T(text))).Command.Execute(null));
            void Open<T>(string text, Action<Dialog> change, Func<bool> applied) where T : Dialog
            {
                Click(text);
                Until(() => Top(layout) is T);
                StandIn.RunOnMain(() =>
                {
                    change(Top(layout));
                    Top(layout).OkButton.SendClicked();
                    Assert.True(applied(), text);
                });
            }

            void Tap(Dialog dialog, int index) => ((TapGestureRecognizer)All(dialog).OfType<Checkbox>().ElementAt(index).GestureRecognizers[0]).SendTapped(null);
            void Add(Dialog dialog) => All(dialog).OfType<Button>().Single(b => b.Text == "Add").SendClicked();

            StandIn.RunOnMain(() =>
            {
                Assert.Same(navigation.DisplayedPage.Mode, mode);
                Assert.Same(channel.Model.Plot, All(view).OfType<CustomPlotView>().Single().Model);
            });
            Click("...");
            StandIn.RunOnMain(() => Assert.All(buttons.Skip(1), b => Assert.True(b.IsTextVisible)));

            Open<ChannelsConfigurationDialog>("Channels", d => All(d).OfType<NumericEntryView>().First().Value = 1800e6, () => channel.StartFrequency == 1800e6);
            Open<TracesConfigurationDialog>("Traces", d => Tap(d, 1), () => channel.IsLogY);
            Open<TraceHoldConfigurationDialog>("TraceHold", d => Tap(d, 0), () => !channel.Traces[1].IsVisible);
            Open<MarkersConfigurationDialog>("Markers", Add, () => channel.Markers.Count == 1);
            Open<LimitsConfigurationDialog>("Limits", d =>
            {
                Add(d);
                All(d).OfType<NumericEntryView>().Single().Value = -20;
            }, () => channel.Limits.Single().Value == -20);
            Open<TagEditDialog>("Tags", d => ((TagEditDialog)d).Value = "Roof", () => mode.TagsViewModel.Tags.Single() == "Roof");

            Click("AddToReport");
            Until(() => AppResources.ConfigurationManager.UserState.LoadReportItems().Count == 1);

            Click("Traces");
            StandIn.RunOnMain(() =>
            {
                Assert.True(view.OnBackButtonPressed());
                Assert.Null(Top(layout));
            });

            Click("Markers");
            Click("Experimental");
            Until(() => Top(layout) is ExperimentalSettingsDialog);
            StandIn.RunOnMain(() =>
            {
                navigation.CloseTestCommand.Execute(navigation.PageShortcuts.Single(s => s.Mode == mode));
                Assert.DoesNotContain(view, layout.ContentLayout.Children);
                Assert.Null(Top(layout));
                Assert.False(mode.Instrument.IsConnected);
            });
        }

        [Fact]
        public async System.Threading.Tasks.Task ReportPageListsReordersSavesGeneratesAndEditsItems()
        {
            await ReportTests.NewStateWithItems("PM1012300202", 3);
            var window = Start();
            Show(NavigationViewModel.PageType.Report);
            Until(() => Shown<ReportView>(window) != null);
            var view = StandIn.RunOnMain(() => Shown<ReportView>(window));
            var vm = (ReportViewModel)view.BindingContext;
            var list = StandIn.RunOnMain(() => All(view).OfType<ListView>().Single());
            var ids = vm.Items.Select(i => i.Model.Id).ToList();

            StandIn.RunOnMain(() =>
            {
                Assert.Equal(vm.Items, ((ITemplatedItemsView<Cell>)list).TemplatedItems.Select(cell => cell.BindingContext));
                window.IsPresented = false;
                var reorder = Shell(window).ToolbarItems[0];
                Assert.True(reorder.Command.CanExecute(null));
                reorder.Command.Execute(null);
                Assert.Equal("Done", reorder.Text);
                list.NotifyRowTapped(0, null);
                list.NotifyRowTapped(2, null);
                Assert.Equal(new[] { ids[1], ids[2], ids[0] }, vm.Items.Select(i => i.Model.Id));
                reorder.Command.Execute(null);

                var site = All(view).OfType<Entry>().First(e => e.TabIndex == 2);
                site.Text = "Hill 9";
                ((IElementController)site).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                ((IElementController)site).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                Assert.Equal("Hill 9", new ReportViewModel().Details.SiteLocation);

                All(view).OfType<DynamicButton>().Single(b => b.Symbol == "solid:file-arrow-down").Command.Execute(null);
                Assert.StartsWith(AppResources.ConfigurationManager.ReportsFolder, ModelFixture.FileBrowser.Shared.Last());

                list.NotifyRowTapped(1, null);
            });

            var modals = window.Detail.Navigation.ModalStack;
            Until(() => modals.Count == 1);
            var page = StandIn.RunOnMain(() => Assert.IsType<ReportItemEditPage>(((NavigationPage)modals[0]).CurrentPage));
            var edit = (ReportItemEditViewModel)page.BindingContext;
            var dialogs = StandIn.RunOnMain(() => All(page).OfType<DialogLayout>().Single());
            foreach (var tags in new[] { new[] { " ", "Mast 3" }, new[] { "Mast 3" } })
            {
                StandIn.RunOnMain(() => All(page).OfType<DynamicButton>().Single(b => b.Text == Icons.TagPlus).Command.Execute(null));
                Until(() => Top(dialogs) is EntryDialog<string>);
                StandIn.RunOnMain(() =>
                {
                    var tag = (EntryDialog<string>)Top(dialogs);
                    foreach (var text in tags)
                    {
                        tag.Value = text;
                        tag.OkButton.SendClicked();
                    }

                    Assert.Equal(tags.Length == 1, Top(dialogs) == tag);
                    tag.CancelButton.SendClicked();
                    Assert.Equal(new[] { "Sector A", "Mast 3" }, edit.TagsViewModel.Tags);
                });
            }

            string photo = Path.Combine(TempFolder.Create(), "photo.jpg");
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            AppResources.Camera = new PhotoCamera(photo);
            StandIn.RunOnMain(() => page.ToolbarItems.Single(t => t.Text == "Take photo").Command.Execute(null));
            Until(() => All(page).OfType<Image>().Single().Source != null);
            AppResources.Camera = null;

            var alerts = new System.Collections.Generic.List<string>();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, alert) =>
            {
                alerts.Add(alert.Message);
                alert.SetResult(false);
            });
            StandIn.RunOnMain(() =>
            {
                page.IsPlatformEnabled = true;
                page.ToolbarItems.Single(t => t.Text == "Close").Command.Execute(null);
            });
            Until(() => alerts.Count == 1);
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            Assert.Equal(Gardezo.UnifyShared.Strings.T("Reports_ItemUnsavedChanges_DiscardConfirmation"), alerts[0]);
            Assert.Single(modals);

            StandIn.RunOnMain(() => page.ToolbarItems.Single(t => t.Text == "Save").Command.Execute(null));
            Until(() => modals.Count == 0);
            Assert.Contains("Mast 3", new ReportViewModel().Items[1].TagsViewModel.Tags);
        }

        [Fact]
        public void DevicesAndCalibrationListTheInstrumentsAndEveryWatermarkPaints()
        {
            var factory = new SimulatorFactory("PM1012300203");
            Gardezo.CaaCore.CaaManager.AddStreamFactory(factory);
            var window = Start();
            ListView List(PageView view) => All(view).OfType<ListView>().Single();
            System.Collections.Generic.List<object> Rows(PageView view) => ((ITemplatedItemsView<Cell>)List(view)).TemplatedItems.Select(cell => cell.BindingContext).ToList();

            Show(NavigationViewModel.PageType.Devices);
            Until(() => Shown<DevicesView>(window) is DevicesView devices && Rows(devices).OfType<Gardezo.CaaCore.InstrumentConnection>().Any(i => i.Name == "PM1012300203"));
            StandIn.RunOnMain(() =>
            {
                var cells = ((ITemplatedItemsView<Cell>)List(Shown<DevicesView>(window))).TemplatedItems.OfType<ViewCell>();
                var row = cells.Single(c => ((Gardezo.CaaCore.InstrumentConnection)c.BindingContext).Name == "PM1012300203");
                All(row.View).OfType<Button>().Single(b => b.IsVisible).SendClicked();
            });

            Show(NavigationViewModel.PageType.Calibration);
            Until(() => Shown<CalibrationView>(window) is CalibrationView calibration && Rows(calibration).Cast<CalCollection>().Any(c => c.Instrument.Name == "PM1012300203"));
            StandIn.RunOnMain(() =>
            {
                var calibration = Shown<CalibrationView>(window);
                List(calibration).NotifyRowTapped(Rows(calibration).FindIndex(c => ((CalCollection)c).Instrument.Name == "PM1012300203"), null);
            });
            Until(() => factory["PM1012300203"].IdentifyCount == 1);

            Show(NavigationViewModel.PageType.Report);
            Until(() => Shown<ReportView>(window) != null);
            Show(NavigationViewModel.PageType.Notifications);
            Until(() => Shown<NotificationsView>(window) != null);
            StandIn.RunOnMain(() =>
            {
                var views = ((DialogLayout)Shell(window).Content).ContentLayout.Children;
                Assert.Equal(4, views.Count);
                foreach (var view in views)
                {
                    int painted = 0;
                    var canvas = All(view).OfType<SKCanvasView>().Single();
                    canvas.PaintSurface += (s, e) =>
                    {
                        using var bitmap = SKBitmap.FromImage(e.Surface.Snapshot());
                        painted = bitmap.Pixels.Count(p => p.Alpha > 0);
                    };
                    canvas.Layout(new Rectangle(0, 0, 230, 230));
                    Assert.True(painted > 100, view.GetType().Name);
                }
            });
            Gardezo.CaaCore.CaaManager.ConnectedInstruments.Single(i => i.Name == "PM1012300203").Disconnect();
        }

        [Fact]
        public void MarkerAndLimitTypesAreChosenInTheirDialogs()
        {
            Start();
            StandIn.RunOnMain(() =>
            {
                var channel = new ChannelViewModel(new ChannelModel { StartHz = 100e6, StopHz = 300e6, Points = 3 });
                channel.AddSweep(100e6, 300e6, new[] { -30.0, -20, -25 });
                var layout = new DialogLayout();
                var markers = new MarkersConfigurationDialog(channel, layout);
                var limits = new LimitsConfigurationDialog(channel, layout);
                void Add(Dialog dialog) => All(dialog).OfType<Button>().Single(b => b.Text == "Add").SendClicked();
                void Choose(Dialog dialog, int row, string type)
                {
                    var picker = All(dialog).OfType<CompoundPicker>().ElementAt(row);
                    picker.SelectedIndex = picker.Items.IndexOf(type);
                }
                void Type(NumericEntryView view, string text)
                {
                    var entry = view.Children.OfType<Entry>().Single();
                    entry.Text = text;
                    entry.SendCompleted();
                }

                Add(markers);
                Add(markers);
                Assert.Empty(All(markers).OfType<NumericEntryView>());
                Choose(markers, 0, "Value");
                Type(All(markers).OfType<NumericEntryView>().Single(), "290000000");
                Assert.Equal(new[] { "M1 Value: 300.000 MHz, -25.00 dB", "M2 Max: 200.000 MHz, -20.00 dB" }, channel.Markers.Select(m => m.FullText));

                Add(limits);
                Add(limits);
                Choose(limits, 0, "Minimum");
                Choose(limits, 1, "Tolerance");
                var entries = All(limits).OfType<NumericEntryView>().ToList();
                Type(entries[0], "-25");
                Type(entries[1], "-25");
                Type(entries[2], "5");
                Assert.Equal(new[] { ("Minimum", OxyPlot.OxyColors.Red), ("Tolerance", OxyPlot.OxyColors.LimeGreen), ("Tolerance", OxyPlot.OxyColors.LimeGreen) },
                    channel.Model.Plot.Annotations.OfType<OxyPlot.Annotations.LineAnnotation>().Select(a => (a.Text, a.Color)));
            });
        }
    }
}
