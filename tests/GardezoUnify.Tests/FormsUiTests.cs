/*
 * Drives the Xamarin.Forms app without a screen through its real views and view models, checking
 * navigation, theming, notifications, converters and custom controls. Each test first calls Start,
 * which builds App's MainWindow through StandIn.RunOnMain and then waits with Until for a page
 * view to appear or for no page to be displayed. Work that touches views is wrapped in
 * StandIn.RunOnMain. Until re-evaluates its condition there every 10 ms and fails after 10
 * seconds. The helpers Shell, Shown, Show, All and Top reach into the window's NavigationPage,
 * DialogLayout and logical tree, so they rely on that structure matching their casts. The xUnit
 * collection "Model" keeps these tests from running in parallel with others in that collection,
 * which share the static AppResources state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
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
        /// <summary>
        /// Marking the what's-new images seen first leaves the slider with nothing unseen to show,
        /// so most tests get a plain window. Pass false to let it open. The wait ends when no page
        /// is displayed or when Shown finds a visible PageView.
        /// </summary>
        private static MainWindow Start(bool seenWhatsNew = true)
        {
            if (seenWhatsNew)
            {
                AppResources.WhatsNewManager.WhatsNewAndUnseen.MarkSeen();
            }

            // App is constructed inside RunOnMain and its MainPage is cast to MainWindow. The cast
            // throws if the app starts with another page type.
            var window = StandIn.RunOnMain(() => (MainWindow)new App().MainPage);
            Until(() => AppResources.NavigationViewModel.DisplayedPage == null || Shown<PageView>(window) != null);
            return window;
        }

        /// <summary>
        /// The condition runs through RunOnMain rather than on the test thread, so it may read
        /// views. Between checks the loop sleeps 10 ms. The Assert fails the test with "timed out"
        /// once 10 seconds have passed, which is roughly 1000 checks for a condition that never
        /// holds.
        /// </summary>
        private static void Until(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!StandIn.RunOnMain(condition))
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out");
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Detail must be a NavigationPage whose current page is a ContentPage. Either cast throws
        /// otherwise.
        /// </summary>
        private static ContentPage Shell(MainWindow window) => (ContentPage)((NavigationPage)window.Detail).CurrentPage;

        /// <summary>
        /// Looks among the children of the shell's DialogLayout content for views of type T and
        /// returns the visible one. It returns null when none is visible, and SingleOrDefault
        /// throws if two visible views of T exist.
        /// </summary>
        private static T Shown<T>(MainWindow window) where T : PageView
        {
            return ((DialogLayout)Shell(window).Content).ContentLayout.Children.OfType<T>().SingleOrDefault(view => view.IsVisible);
        }

        /// <summary>
        /// DisplayedPage is set to the shortcut with the given PageType. First throws if no
        /// shortcut has that type. Callers then wait with Until for the matching view to become
        /// visible.
        /// </summary>
        private static void Show(NavigationViewModel.PageType type)
        {
            StandIn.RunOnMain(() => AppResources.NavigationViewModel.DisplayedPage = AppResources.NavigationViewModel.PageShortcuts.First(s => s.Type == type));
        }

        /// <summary>
        /// Yields the element itself, then each logical child's subtree in turn, depth first.
        /// OfType and ElementAt over the result therefore see controls in logical-child order.
        /// </summary>
        private static IEnumerable<Element> All(Element element)
        {
            return new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));
        }

        /// <summary>
        /// The last Dialog child is taken as the topmost one. It returns null when the layout holds
        /// no dialog.
        /// </summary>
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

                // A ChannelView is created only to obtain the plot of its ChannelViewModel, so the
                // theme switches below can be checked on a live plot as well as on the resource
                // dictionary.
                var plot = ((ChannelViewModel)new ChannelView { BindingContext = new ChannelViewModel(new ChannelModel()) }.BindingContext).Model.Plot;
                // Each theme change must update both the app resources and the plot colours, so
                // both are asserted after each switch.
                appState.IsLightTheme = false;
                Assert.Equal(Color.FromHex("222"), App.Current.Resources["ThemeBackgroundColor"]);
                Assert.Equal((OxyPlot.OxyColors.Black, OxyPlot.OxyColor.Parse("#CCC")), (plot.PlotAreaBackground, plot.TextColor));
                appState.IsLightTheme = true;
                Assert.Equal((OxyPlot.OxyColors.White, OxyPlot.OxyColor.Parse("#222")), (plot.PlotAreaBackground, plot.TextColor));
                Assert.Equal(Color.FromHex("EFEFF4"), App.Current.Resources["ThemeBackgroundColor"]);
                // In the light theme the navigation bar takes the light background with dark text.
                Assert.Equal(Color.FromHex("EFEFF4"), ((NavigationPage)window.Detail).BarBackgroundColor);
                Assert.Equal(Color.FromHex("222"), ((NavigationPage)window.Detail).BarTextColor);
            });
        }

        [Fact]
        public void WhatsNewShowsUnseenImagesOnce()
        {
            // Clearing the seen list makes every what's-new image unseen again, so Start(false)
            // opens the slider as the only modal.
            AppResources.ConfigurationManager.AppState.SeenWhatsNewImages.Clear();
            var window = Start(false);
            var modals = window.Detail.Navigation.ModalStack;
            var slider = Assert.IsType<ImageSlider>(((NavigationPage)Assert.Single(modals)).CurrentPage);
            Assert.Equal("What's New in This Release", slider.Title);

            var vm = (ImageSliderViewModel)slider.BindingContext;
            int closing = 0;
            vm.CloseRequest += (s, e) => closing++;
            // CloseCommand is executed twice, and the counter must show CloseRequest raised only
            // once.
            StandIn.RunOnMain(() => vm.CloseCommand.Execute(null));
            StandIn.RunOnMain(() => vm.CloseCommand.Execute(null));
            Until(() => modals.Count == 0);
            Assert.Equal(1, closing);

            // Closing marks the images seen, so no unseen images remain and a second Start(false)
            // opens no modal.
            Assert.Empty(AppResources.WhatsNewManager.WhatsNewAndUnseen.GetImages());
            Assert.Empty(Start(false).Detail.Navigation.ModalStack);
        }

        [Fact]
        public void NotificationsAlertAndAreListedNewestFirst()
        {
            var window = Start();
            var popupper = (Popupper)AppResources.Popupper;
            // Finds the most recently added dialog in the popupper's container with the given
            // title, or null.
            Dialog Alert(string title) => popupper.DialogContainer.Children.OfType<Dialog>().LastOrDefault(d => d.Title == title);

            // The title is formatted with its parameters, so "Error {0}" with 7 becomes "Error 7".
            // The summary key UnsavedChanges is expected to appear in the alert as "Unsaved
            // Changes".
            StandIn.RunOnMain(() => AppResources.NotificationManager.Add(new Notification { Title = "Error {0}", TitleParameters = new object[] { 7 }, Summary = "UnsavedChanges", SummaryParameters = new object[0] }));
            StandIn.RunOnMain(() => Assert.Equal("Unsaved Changes", Alert("Error 7").Message));

            // This notification goes straight into the Notifications collection instead of through
            // Add. The disappearing and appearing cycle below is expected to alert it and clear
            // IsPending.
            var away = new Notification { Title = "Away", Summary = "Loading" };
            AppResources.NotificationManager.Notifications.Add(away);
            StandIn.RunOnMain(() =>
            {
                ((IPageController)window).SendDisappearing();
                ((IPageController)window).SendAppearing();
            });
            StandIn.RunOnMain(() => Assert.Equal("Loading", Alert("Away").Message));
            Assert.False(away.IsPending);

            // The list must put the newest notification, "Away", ahead of "Error 7", which was
            // added earlier.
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
                // Index palette.Length + 1 must give the colour at index 1, which is the result of
                // wrapping the index by the palette length.
                Assert.Equal(Color.FromHex(palette[1]), new TraceIndexToColorConverter().Convert(palette.Length + 1, null, null, null));

                var icons = new ConfigurationStateToIconConverter();
                // NotLicensed maps to the very iconNotifyDenied resource instance, and
                // NotApplicable maps to no icon at all.
                Assert.Same(App.Current.Resources["iconNotifyDenied"], icons.Convert(ConfigurationState.NotLicensed, null, null, null));
                Assert.Null(icons.Convert(ConfigurationState.NotApplicable, null, null, null));

                // The same panel type must yield the same panel instance, while a different type
                // yields a different one. This shows panels are reused per type.
                var panels = new SettingsCategoryShortcutConverter();
                var general = panels.Convert(new SettingsViewModel.CategoryShortcut(SettingsPanelType.GeneralPanel), null, null, null);
                Assert.Same(general, panels.Convert(new SettingsViewModel.CategoryShortcut(SettingsPanelType.GeneralPanel), null, null, null));
                Assert.NotSame(general, panels.Convert(new SettingsViewModel.CategoryShortcut(SettingsPanelType.AboutPanel), null, null, null));

                Assert.Equal("Edit Tag", new TranslateExtension { Text = "EditTag" }.ProvideValue(null));
                Assert.Equal(false, InverseBooleanConverter.Default.Convert(true, null, null, null));

                var marker = new MarkerViewModel(new MarkerModel { Number = 2 });
                // Each row holds a converter, input, parameter and expected output. A null
                // CalStatus gives gray, HasItems is true for a one-item array but false for a
                // two-item range, and a plain string given to MarkerToString gives an empty
                // string. ObjectRefToBoolean gives true for null only with the "Invert" parameter,
                // and an undefined TagScope gives Transparent.
                var conversions = new (IValueConverter Converter, object Value, object Parameter, object Expected)[]
                {
                    (new Base64ToImageSourceConverter(), null, null, null),
                    (new CalStatusToColorConverter(), Gardezo.CaaCommon.CalStatus.Calibrated, null, Color.FromHex("#6CB042")),
                    (new CalStatusToColorConverter(), Gardezo.CaaCommon.CalStatus.Aborted, null, Color.FromHex("#CC0000")),
                    (new CalStatusToColorConverter(), null, null, Color.Gray),
                    (new EnumStringConverter(), TagScope.Group, null, "Group"),
                    (new GreaterThanZeroConverter(), 3, null, true),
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
                // Every row is converted with target type object, and Assert.All reports each row
                // that fails.
                Assert.All(conversions, c => Assert.Equal(c.Expected, c.Converter.Convert(c.Value, typeof(object), c.Parameter, null)));
                // A short base64 JPEG string decodes to a StreamImageSource, while the null row
                // above gives null.
                Assert.IsType<StreamImageSource>(new Base64ToImageSourceConverter().Convert("/9j/2Q==", null, null, null));
                Assert.Equal(TagScope.Scene, new EnumStringConverter().ConvertBack("Scene", typeof(TagScope), null, null));
                // The culture-formatted "2.5" parses back to the double 2.5. Unparsable text such
                // as "x" comes back unchanged.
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
                // One command is shared, so a count of 2 shows that each control ran it once per
                // tap.
                var command = new RelayCommand(() => runs++);
                var checkbox = new Checkbox { Command = command };
                var padlock = new Padlock { Command = command };
                // painted counts non-transparent pixels on the padlock's last drawn surface. It is
                // used as evidence that a redraw happened.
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
                // More than 100 visible pixels shows that the 50 by 50 layout gave the canvas room
                // to draw the padlock.
                Assert.True(painted > 100);

                // A bound padlock redraws and reports when its source changes.
                var source = new Xamarin.Forms.Switch { IsToggled = true };
                int changes = 0;
                padlock.IsCheckedChanged += (s, e) => changes++;
                padlock.SetBinding(Padlock.IsCheckedProperty, new Binding(nameof(Xamarin.Forms.Switch.IsToggled), source: source));
                // Resetting the pixel count before toggling the switch isolates the redraw caused
                // by the binding update.
                painted = 0;
                source.IsToggled = false;
                // Exactly one IsCheckedChanged is expected for the single change from true to
                // false.
                Assert.Equal(1, changes);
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
                // Format is applied with the current culture, so the expectations use
                // string.Format rather than literal text.
                Assert.Equal(string.Format("{0:F2}", 2.5), entry.Text);

                entry.Text = "3.75";
                // Completed commits the typed text to Value.
                entry.SendCompleted();
                Assert.Equal(3.75, view.Value);

                // The view's single button negates the value and reformats the entry text.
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
                // Setting SelectedItem "b" must set the index to 1. Setting index 2 must then set
                // the item to "c".
                var picker = new CompoundPicker { ItemsSource = new[] { "a", "b", "c" }, SelectedItem = "b" };
                Assert.Equal(1, picker.SelectedIndex);
                picker.SelectedIndex = 2;
                Assert.Equal("c", picker.SelectedItem);
            });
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

                // After adding "c" and removing "a", the repeater's children must carry "b" and
                // "c" as binding contexts in order, and the grid must hold two cells.
                items.Add("c");
                items.RemoveAt(0);

                Assert.Equal(new[] { "b", "c" }, repeater.Children.Select(child => child.BindingContext));
                Assert.Equal(2, ((Grid)grid.Content).Children.Count);
            });
        }

        /// <summary>
        /// Minimal item whose IsSelected flag the repeaters set when their bound selected item
        /// changes.
        /// </summary>
        private class Selectable
        {
            public bool IsSelected { get; set; }
        }

        /// <summary>
        /// Item raises PropertyChanged through ObservableObject.Set, so a two-way SelectedItem
        /// binding on the repeaters follows it.
        /// </summary>
        private class Choice : GalaSoft.MvvmLight.ObservableObject
        {
            private object m_item;

            public object Item
            {
                get => m_item;
                set => Set(ref m_item, value);
            }
        }

        /// <summary>
        /// RemovePair drops two adjacent items but raises a single Remove event listing both at the
        /// first index. This makes the repeaters handle a multi-item removal.
        /// </summary>
        private class Selectables : ObservableCollection<Selectable>
        {
            public void RemovePair(int index)
            {
                // Both items are captured before removing, because the indexes shift after the
                // first removal.
                var pair = new[] { this[index], this[index + 1] };
                // Removing at the same index twice drops index and index + 1. For example, index 1
                // removes the second and third items. Going through Items avoids one notification
                // per item.
                Items.RemoveAt(index);
                Items.RemoveAt(index);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, pair, index));
            }
        }

        [Fact]
        public void RepeaterItemsTakeTheCommandAndSelectionSetAfterThemAndRemoveInRanges()
        {
            Start();
            StandIn.RunOnMain(() =>
            {
                var items = new Selectables { new Selectable(), new Selectable(), new Selectable(), new Selectable() };
                var repeater = new RepeaterView { ItemTemplate = new DataTemplate(() => new ContentView()), ItemsSource = items };
                var grid = new GridRepeaterView { ItemTemplate = repeater.ItemTemplate, ItemsSource = items };
                // Both controls are exercised the same way through these child accessors.
                var views = new Func<IList<View>>[] { () => repeater.Children, () => ((Grid)grid.Content).Children };
                var tapped = new List<object>();
                var choice = new Choice();
                repeater.IsSelectable = grid.IsSelectable = true;
                repeater.IsSingleSelection = grid.IsSingleSelection = true;
                repeater.SetBinding(RepeaterView.SelectedItemProperty, nameof(Choice.Item));
                grid.SetBinding(GridRepeaterView.SelectedItemProperty, nameof(Choice.Item));
                repeater.BindingContext = grid.BindingContext = choice;
                // Sends a tap through every tap recognizer on the second child, over a copied list
                // of recognizers.
                void TapSecond(Func<IList<View>> children)
                {
                    var view = children()[1];
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    {
                        tap.SendTapped(view);
                    }
                }

                foreach (var children in views)
                {
                    TapSecond(children);
                    // Tapping must write the tapped item back to Choice.Item through the binding.
                    Assert.Same(items[1], choice.Item);
                    // Setting the bound item from code must mark only that item, the third, as
                    // selected, with the others left false.
                    choice.Item = items[2];
                    Assert.Equal(new[] { false, false, true, false }, items.Select(i => i.IsSelected));
                    // Clearing the choice resets selection before the next control is exercised.
                    choice.Item = null;
                }

                // Setting ItemCommand after the views exist must still reach them, and each tap
                // passes its item to the command.
                repeater.ItemCommand = grid.ItemCommand = new RelayCommand<object>(tapped.Add);
                views.ToList().ForEach(TapSecond);
                Assert.Equal(new[] { items[1], items[1] }, tapped);
                // Removing items 1 and 2 in one event leaves the original items 0 and 3, now at
                // indexes 0 and 1. The repeater's children must match them.
                items.RemovePair(1);
                Assert.Equal(new[] { items[0], items[1] }, repeater.Children.Select(child => child.BindingContext));
            });
        }

        [Fact]
        public void ReportOptionsShowTheReportsThemeAndOutputAtFirst()
        {
            Start();
            // State with one report item is prepared before the view model reads it.
            ReportTests.NewStateWithItems(1);
            StandIn.RunOnMain(() =>
            {
                var vm = new ReportViewModel();
                var view = new ReportView(new ContentPage(), vm);
                // The IconDropdowns, in logical order, must start on the view model's ReportTheme
                // and then its OutputType.
                Assert.Equal(new object[] { vm.ReportTheme, vm.OutputType }, All(view).OfType<IconDropdown>().Select(d => d.SelectedItem));
            });
        }

        [Fact]
        public void MarkerAndLimitTypesAreChosenInTheirDialogs()
        {
            Start();
            StandIn.RunOnMain(() =>
            {
                // Three points from 100 to 300 MHz give 100, 200 and 300 MHz at -30, -20 and -25
                // dB.
                var channel = new ChannelViewModel(new ChannelModel { StartHz = 100e6, StopHz = 300e6, Points = 3 });
                channel.AddSweep(100e6, 300e6, new[] { -30.0, -20, -25 });
                var layout = new DialogLayout();
                var markers = new MarkersConfigurationDialog(channel, layout);
                var limits = new LimitsConfigurationDialog(channel, layout);
                // Clicks the single button labelled Add, and throws if there is none or more than
                // one.
                void Add(Dialog dialog) => All(dialog).OfType<Button>().Single(b => b.Text == "Add").SendClicked();
                // Picks the row-th CompoundPicker in logical order and selects the entry whose
                // text matches the type.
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
                // Newly added markers show no numeric entry until a type that takes a value is
                // chosen.
                Assert.Empty(All(markers).OfType<NumericEntryView>());
                Choose(markers, 0, "Value");
                // Entering 290 MHz puts M1 on the nearest point, 300 MHz at -25 dB. M2 stays as
                // Max on the 200 MHz peak of -20 dB.
                Type(All(markers).OfType<NumericEntryView>().Single(), "290000000");
                Assert.Equal(new[] { "M1 Value: 300.000 MHz, -25.00 dB", "M2 Max: 200.000 MHz, -20.00 dB" }, channel.Markers.Select(m => m.FullText));

                Add(limits);
                Add(limits);
                Choose(limits, 0, "Minimum");
                Choose(limits, 1, "Tolerance");
                // Minimum on row 0 adds one entry and Tolerance on row 1 adds two, so the entries
                // come in that order.
                var entries = All(limits).OfType<NumericEntryView>().ToList();
                Type(entries[0], "-25");
                Type(entries[1], "-25");
                Type(entries[2], "5");
                // Minimum gives one red line annotation and Tolerance gives two lime-green ones,
                // in the order of the limit rows.
                Assert.Equal(new[] { ("Minimum", OxyPlot.OxyColors.Red), ("Tolerance", OxyPlot.OxyColors.LimeGreen), ("Tolerance", OxyPlot.OxyColors.LimeGreen) },
                    channel.Model.Plot.Annotations.OfType<OxyPlot.Annotations.LineAnnotation>().Select(a => (a.Text, a.Color)));
            });
        }
    }
}
