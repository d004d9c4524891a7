/*
 * Styles the OxyPlot chart of a ChannelViewModel and keeps it in step with the app's light or dark
 * theme. When the binding context changes, it swaps its handler on the shared AppState
 * PropertyChanged event, applies theme colours once, then sets margins, trace colours and axis
 * styles. Later theme changes recolour the plot through the same handler, and size changes pass
 * the view's width on to the view model's trace selector.
 */
using System;
using System.Linq;
using OxyPlot;
using OxyPlot.Axes;
using OxyColor = OxyPlot.OxyColor;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Gardezo.UnifyShared.ViewModels;

using AppResources = Gardezo.UnifyShared.AppResources;
using System.ComponentModel;
using Gardezo.UnifyShared;
using Gardezo.UnifyShared.Models;

namespace Gardezo.UnifyMobile.Views
{
    [Gardezo.Platform.Preserve(AllMembers = true)]
    public partial class ChannelView : ContentView
	{

        /// <summary>
        /// Null until a ChannelViewModel is bound; the size and theme handlers depend on it.
        /// </summary>
        ChannelViewModel m_vm;

        public ChannelView ()
		{
			InitializeComponent ();
		}



        /// <summary>
        /// Only positive widths are forwarded, so the trace selector never gets a zero or negative
        /// total width.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (m_vm != null && width > 0)
            {
                m_vm.TraceSelectorTotalWidth = width;
            }
        }


        protected override void OnBindingContextChanged()
        {

            base.OnBindingContextChanged();
            m_vm = BindingContext as ChannelViewModel;
            // Unsubscribing first keeps repeated binding-context changes from stacking handlers on
            // the shared AppState event; removing a handler that is not attached does nothing.
            AppResources.ConfigurationManager.AppState.PropertyChanged -= AppState_PropertyChanged;

            // Without a model and plot there is nothing to style, so the view stays unsubscribed.
            if (m_vm == null || m_vm.Model == null || m_vm.Model.Plot == null)
                return;

            AppResources.ConfigurationManager.AppState.PropertyChanged += AppState_PropertyChanged;

            // A null property name makes the handler run its theme branch, so colours are applied
            // right away, not only on the next theme change.
            AppState_PropertyChanged(null, new PropertyChangedEventArgs(null));

            var plot = m_vm.Model.Plot;
            // uses double.NaN to move axis labels away from edge of plot (mostly for superscript)
            plot.PlotMargins = new OxyThickness(double.NaN, 0, 0, 20);
            plot.Padding = new OxyThickness(0);
            plot.PlotAreaBorderThickness = new OxyThickness(0);
            plot.PlotAreaBorderColor = OxyColors.Transparent;
            // Each string in TraceColors is parsed by OxyPlot, giving the plot's series colours in
            // the same order.
            plot.DefaultColors = AppResources.TraceColors.Select(c => OxyColor.Parse(c)).ToList();

            foreach (var axis in plot.Axes)
            {
                // The left axis gets a thick solid line; the bottom axis hides its title with a
                // font size of zero.
                if (axis.Position == AxisPosition.Left)
                {
                    axis.AxislineStyle = LineStyle.Solid;
                    axis.AxislineThickness = 5;
                }
                else if (axis.Position == AxisPosition.Bottom)
                {
                    axis.TitleFontSize = 0;
                }

                axis.MajorGridlineStyle = LineStyle.Solid;
                axis.MinorGridlineStyle = LineStyle.Dot;
                axis.TickStyle = TickStyle.None;
                // Zero padding lets the data reach the plot edges with no extra margin.
                axis.MaximumPadding = 0;
                axis.MinimumPadding = 0;
            }

            m_vm.TraceSelectorDefaultColumnWidth = 250;
        }



        /// <summary>
        /// Runs for an empty or null property name or for IsLightTheme, and ignores every other
        /// AppState property.
        /// </summary>
        void AppState_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == nameof(AppResources.ConfigurationManager.AppState.IsLightTheme))
            {

                var plot = m_vm.Model.Plot;
                plot.Background = OxyColors.Transparent;
                plot.PlotAreaBackground = AppResources.ConfigurationManager.AppState.IsLightTheme ? OxyColors.White : OxyColors.Black;

                var textColor = GetColorResource("ThemeTextColor");
                plot.PlotAreaBorderColor = textColor;
                plot.TextColor = textColor;

                foreach (var axis in plot.Axes)
                {
                    axis.MajorGridlineColor = textColor;
                    axis.MinorGridlineColor = textColor;
                }

                // InvalidatePlot(false) redraws without updating data; if the attached platform
                // view is already disposed, the plot model is detached from it.
                try
                {
                    plot.InvalidatePlot(false);
                }
                catch (System.ObjectDisposedException)
                {
                    ((IPlotModel)plot).AttachPlotView(null);
                }
            }
        }

        /// <summary>
        /// Throws if the key is missing or is not a Color resource.
        /// </summary>
        static OxyColor GetColorResource(string key)
        {
            return ColorToOxyColor((Color)App.Current.Resources[key]);
        }

        /// <summary>
        /// Color components range from 0 to 1 and are scaled to bytes; for example, 0.5 becomes
        /// 127.5, which the cast truncates to 127.
        /// </summary>
        static OxyColor ColorToOxyColor(Color color)
        {
            return OxyColor.FromArgb((byte)(color.A * 255.0), (byte)(color.R * 255.0), (byte)(color.G * 255.0), (byte)(color.B * 255.0));
        }
    }
}
