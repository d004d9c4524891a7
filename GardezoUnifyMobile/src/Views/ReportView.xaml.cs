/*
 * Shows a report's details and item list, and turns item taps into edit or reorder actions.
 * Tapping an item normally runs its edit command; the view model then raises EditItemRequest,
 * which this view answers by pushing a modal edit page. In reorder mode, set through
 * IsReorderEnabled, the first tap picks an item, the second picks its target, and the view model's
 * reorder command moves it. Any detail field losing focus saves the report, and a watermark is
 * painted on a Skia canvas scaled to its width.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using SkiaSharp.Views.Forms;

using GalaSoft.MvvmLight.Command;

using Gardezo.Platform;
using Gardezo.UnifyMobile.Views.Controls;
using Gardezo.UnifyShared;
using static Gardezo.UnifyShared.AppResources;
using Gardezo.UnifyShared.ViewModels;

namespace Gardezo.UnifyMobile.Views
{
    [Preserve(AllMembers = true)]
    public partial class ReportView : PageView
    {
        /// <summary>
        /// Two-way bindable flag, false by default. Each change goes through
        /// OnIsReorderEnabledChanged, which sets the button text and clears a pending reorder
        /// selection.
        /// </summary>
        public static BindableProperty IsReorderEnabledProperty = BindableProperty.Create(nameof(IsReorderEnabled), typeof(bool), typeof(ReportView), false, BindingMode.TwoWay, propertyChanged: OnIsReorderEnabledChanged);
        /// <summary>
        /// Caption for the reorder toggle button, written by OnIsReorderEnabledChanged rather than
        /// computed when read.
        /// </summary>
        public static BindableProperty ReorderButtonTextProperty = BindableProperty.Create(nameof(ReorderButtonText), typeof(string), typeof(ReportView), string.Empty, BindingMode.TwoWay);

        public ReportView(Page page, ReportViewModel vm) : base(page)
        {
            // The view model is stored before InitializeComponent, so the reorder command's
            // can-execute check sees it even if XAML bindings query it while loading.
            m_vm = vm;
            InitializeComponent();
            BindingContext = m_vm;

            ReportItemList.ItemSelected += OnReportItemSelected;
            vm.EditItemRequest += OnEditItemRequest;
            vm.PropertyChanged += OnViewModelPropertyChanged;
            // A change with no property name refreshes the reorder command's can-execute state
            // once at start.
            OnViewModelPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(null));

            SiteEntry.Unfocused += OnDetailsEditingCompleted;
            OperatorEntry.Unfocused += OnDetailsEditingCompleted;
            LocationDescriptionEntry.Unfocused += OnDetailsEditingCompleted;
            CommentEditor.Unfocused += OnDetailsEditingCompleted;
            
            // The property callback does not run for the default false value, so it is called
            // directly to set the initial "Reorder" caption.
            OnIsReorderEnabledChanged(this, false, false);
        }

        /// <summary>
        /// Paints the watermark: clears the canvas, fills the outline path with the
        /// PageWatermarkColor resource, and scales uniformly by the surface width over 230. For
        /// example, a 460-pixel-wide surface draws at twice the path's units.
        /// </summary>
        void OnPainting(object s, SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;

            // Clear the background
            canvas.Clear();

            var watermarkColor = ((Color)Application.Current.Resources["PageWatermarkColor"]).ToSKColor();
            var paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                StrokeCap = SKStrokeCap.Butt,
                Color = watermarkColor
            };

            var outline = "m  182.67851,37.13538 c 0,-1.2626 -0.62679,-2.37187 -1.57739,-3.01396 l -36.66625,-32.59528"
                         + "c   -0.34693, -0.30906 -0.74938, -0.50552 -1.16801, -0.64927 c -0.60829, -0.53906 -1.38542, -0.87687 -2.24813, -0.87687"
                         + "l -107.54939, 0 c -1.91739, 0 -3.46934, 1.6076 -3.46934, 3.59375"
                         + "l0, 222.81226 c 0, 1.98375 1.55195, 3.59375 3.46934, 3.59375"
                         + "l  145.71208, 0 c 1.91507, 0 3.46934, -1.61 3.46934, -3.59375 l 0, -188.07271 c"
                         + "0, -0.16052 -0.02544, -0.31146 -0.04626, -0.46719"
                         + "c    0.04857, -0.23479 0.07401, -0.48156 0.07401, -0.73073 z m -145.73984, 185.67688 l 0, -215.62477"
                         + "l 101.76717, 0"
                         + "   l 0, 29.94788 c 0, 1.98614 1.55426, 3.59375 3.46934, 3.59375"
                         + "l 33.53691, 0 l 0, 182.08314"
                         + "l -138.77341, 0 z m 113.33162, -153.33317"
                         + "l  -87.88983, 0 c -1.27672, 0 -2.31289, -1.07333 -2.31289, -2.39583"
                         + "s  1.03617, -2.39583  2.31289, -2.39583"
                         + "l   87.88983, 0 c  1.27903, 0  2.31289,  1.07333  2.31289,  2.39583"
                         + "s -1.03386,  2.39583 -2.31289,  2.39583"
                         + "zm    0, 33.54163 l -87.88983, 0 c -1.27672, 0 -2.31289, -1.07333 -2.31289, -2.39583 "
                         + "s  1.03617, -2.39583 2.31289, -2.39583"
                         + "l   87.88983, 0 c  1.27903, 0  2.31289,  1.07333  2.31289,  2.39583"
                         + "s -1.03386,  2.39583 -2.31289,  2.39583"
                         + "z m 0, 28.74997l  -87.88983, 0 c -1.27672, 0 -2.31289, -1.07094 -2.31289, -2.39583"
                         + "s  1.03617, -2.39583  2.31289, -2.39583"
                         + "l   87.88983, 0 c  1.27903, 0  2.31289,  1.07094  2.31289,  2.39583"
                         + "s -1.03386,  2.39583 -2.31289,  2.39583"
                         + "z m 0, 33.54163l  -87.88983, 0 c -1.27672, 0 -2.31289, -1.07094 -2.31289, -2.39583"
                         + "s  1.03617, -2.39583  2.31289, -2.39583"
                         + "l   87.88983, 0 c  1.27903, 0  2.31289,  1.07094  2.31289,  2.39583"
                         + "s -1.03386,  2.39583 -2.31289,  2.39583"
                         + "z";

            // The outline text is parsed as SVG path data.
            var path = SKPath.ParseSvgPathData(outline);
            canvas.Scale(info.Width / 230f);
            canvas.DrawPath(path, paint);
        }

        /// <summary>
        /// Any view model property change may affect the loading state, so the reorder command
        /// re-evaluates whether it can run.
        /// </summary>
        void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ToggleReorderCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Item picked by the first tap in reorder mode; null while no move is pending.
        /// </summary>
        ReportItemViewModel SelectedReorderItem { get; set; }

        public bool IsReorderEnabled
        {
            get => (bool)GetValue(IsReorderEnabledProperty);
            set => SetValue(IsReorderEnabledProperty, value);
        }

        static void OnIsReorderEnabledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ReportView self = (ReportView)bindable;
            self.ReorderButtonText = (bool)newValue ? Strings.T("Done") : Strings.T("Reorder");

            // Leaving reorder mode drops a half-finished move and clears the list highlight.
            if (!(bool)newValue)
            {
                self.SelectedReorderItem = null;
                self.ReportItemList.SelectedItem = null;
            }
        }

        public string ReorderButtonText
        {
            get => (string)GetValue(ReorderButtonTextProperty);
            set => SetValue(ReorderButtonTextProperty, value);
        }

        readonly ReportViewModel m_vm;
        RelayCommand m_toggleReorderCommand;

        public RelayCommand ToggleReorderCommand
        {
            get
            {
                // Flips reorder mode. It can run only when the navigation pane is pinned or hidden
                // and, when a view model exists, that view model is not loading.
                return m_toggleReorderCommand ?? (m_toggleReorderCommand = new RelayCommand(() =>
                    {
                        //Toggle reorder mode.
                        IsReorderEnabled = !IsReorderEnabled;
                    },
                    () =>
                    {
                        return m_vm == null ? 
                           AppResources.NavigationViewModel.NavPinned || !AppResources.NavigationViewModel.NavVisible : !m_vm.IsLoading && (AppResources.NavigationViewModel.NavPinned || !AppResources.NavigationViewModel.NavVisible);
                    }));
            }
        }

        /// <summary>
        /// Handles list selection in two modes. In reorder mode, the first tap is remembered and
        /// the second builds indexes from the view model's item list: tapping the item at index 3
        /// and then the one at index 0 asks to move 3 to 0. Afterwards the pending item and the
        /// highlight are cleared. Otherwise the tapped item's edit command runs and the selection
        /// is cleared so the same row can be tapped again, and the null selection that the clearing
        /// produces is skipped.
        /// </summary>
        void OnReportItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var vm = (ReportItemViewModel)e.SelectedItem;
            if (IsReorderEnabled)
            {
                if (SelectedReorderItem == null)
                {
                    SelectedReorderItem = vm;
                }
                else
                {
                    var reorderArgs = new ReorderArgs(m_vm.Items.IndexOf(SelectedReorderItem), m_vm.Items.IndexOf(vm));
                    if (m_vm.ReorderCommand.CanExecute(reorderArgs))
                    {
                        m_vm.ReorderCommand.Execute(reorderArgs);
                    }
                SelectedReorderItem = null;
                ReportItemList.SelectedItem = null;
                }
            }
            else
            {
                if (vm != null)
                {
                    if (vm.EditCommand.CanExecute(vm))
                    {
                        vm.EditCommand.Execute(vm);
                    }
                    ReportItemList.SelectedItem = null;
                }
            }
        }

        Task m_editViewTask;
        /// <summary>
        /// Opens the edit page for an item as a modal NavigationPage coloured from the theme
        /// resources, with the back button hidden. The edit view model is built from the item's
        /// model and format options.
        /// </summary>
        void OnEditItemRequest(object sender, ReportItemViewModel vm)
        {
            var editItemView =
                new ReportItemEditPage(
                    new ReportItemEditViewModel(vm.Model, vm.FormatOptions));

            NavigationPage.SetHasBackButton(editItemView, false);

            //Nasty, but prevent navigating twice.
            if (m_editViewTask != null && !m_editViewTask.IsCompleted)
            {
                return;
            }
            
            // The continuation clears the pending task once the push finishes and writes any
            // exception to the console; the exception is null when the push succeeded.
            m_editViewTask = Navigation.PushModalAsync(new NavigationPage(editItemView)
            {
                BarBackgroundColor = (Color)App.Current.Resources["ThemeBackgroundColor"],
                BarTextColor = (Color)App.Current.Resources["ThemeTextColor"] 
            }).
            ContinueWith(t=>
            {
                m_editViewTask = null;
                Console.WriteLine(t.Exception);
            });
        }

        /// <summary>
        /// Each detail field saves the whole report as soon as it loses focus.
        /// </summary>
        void OnDetailsEditingCompleted(object sender, EventArgs e)
        {
            m_vm.Save();
        }
    }
}
