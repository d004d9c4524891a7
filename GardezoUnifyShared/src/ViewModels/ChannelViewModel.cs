/*
 * Turns a ChannelModel into an OxyPlot chart and keeps the two in step. The constructor ensures
 * there is one trace per TraceKind and one LineSeries per trace, matched by index. It then wraps
 * markers and limits in view models and subscribes to their changes. AddSweep feeds in measured
 * levels. Update recomputes markers and limits from the live trace, then calls UpdatePlot, which
 * rebuilds series, annotations and axis ranges under the plot's lock. Sweep setters clear all
 * traces, and display options only redraw; passing true to UpdatePlot also resets any zoom made by
 * hand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Gardezo.Platform.Plots;
using Gardezo.UnifyShared.Models;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using MarkerType = Gardezo.Platform.Plots.MarkerType;

namespace Gardezo.UnifyShared.ViewModels
{
    /// <summary>
    /// One measurement channel: its traces, markers and limits, shown in Model.Plot. It needs no
    /// instrument; a test hands it each sweep.
    /// </summary>
    public class ChannelViewModel : ViewModelBase
    {
        /// <summary>
        /// dB left above the highest and below the lowest visible value when the view fits the
        /// data.
        /// </summary>
        private const double ZoomMarginDb = 5;

        private readonly LinearAxis m_xAxis;
        /// <summary>
        /// Entry i draws Model.Traces[i]; UpdatePlot relies on the two lists being in the same
        /// order.
        /// </summary>
        private readonly List<LineSeries> m_series = new List<LineSeries>();
        /// <summary>
        /// Not readonly, because switching between log and linear Y replaces this axis.
        /// </summary>
        private Axis m_yAxis;

        public ChannelViewModel(ChannelModel model)
        {
            Model = model;

            // A model with no traces gets one per TraceKind value, which provides the Live trace
            // that Live and Update need.
            if (Model.Traces.Count == 0)
            {
                Model.Traces.AddRange(Enum.GetValues(typeof(TraceKind)).Cast<TraceKind>().Select(k => new TraceModel { Kind = k }));
            }

            Markers = new ObservableCollection<MarkerViewModel>(Model.Markers.Select(m => new MarkerViewModel(m)));
            Limits = new ObservableCollection<LimitViewModel>(Model.Limits.Select(l => new LimitViewModel(l)));
            foreach (var trace in Model.Traces)
            {
                // A trace setting such as visibility redraws without resetting the axes.
                trace.PropertyChanged += (s, e) => UpdatePlot(false);
            }

            foreach (var marker in Model.Markers)
            {
                marker.PropertyChanged += OnSettingChanged;
            }

            foreach (var limit in Model.Limits)
            {
                limit.PropertyChanged += OnSettingChanged;
            }

            // Each view model builds its own plot and stores it on the model.
            Model.Plot = new PlotModel();
            m_xAxis = new LinearAxis { Position = AxisPosition.Bottom, Title = Strings.T("Axis_Frequency") };
            m_yAxis = CreateYAxis();
            Model.Plot.Axes.Add(m_xAxis);
            Model.Plot.Axes.Add(m_yAxis);
            // Series are added in trace order, keeping the index match with m_series.
            foreach (var trace in Model.Traces)
            {
                var series = new LineSeries { Title = trace.Title };
                m_series.Add(series);
                Model.Plot.Series.Add(series);
            }

            TogglePolarityCommand = new RelayCommand(() => IsPolarityInverted = !IsPolarityInverted);
            ToggleLogYCommand = new RelayCommand(() => IsLogY = !IsLogY);
            ZoomCommand = new RelayCommand(() => IsZoomed = !IsZoomed);
            ResetHoldCommand = new RelayCommand(ResetHold);
            AddMarkerCommand = new RelayCommand(AddMarker);
            RemoveMarkerCommand = new RelayCommand<MarkerViewModel>(RemoveMarker);
            AddLimitCommand = new RelayCommand(AddLimit);
            RemoveLimitCommand = new RelayCommand<LimitViewModel>(RemoveLimit);

            // The first update places markers, judges limits and sets the axes to the sweep.
            Update(true);
        }

        public ChannelModel Model { get; }

        public string Title => Model.Title;

        public IList<TraceModel> Traces => Model.Traces;

        public ObservableCollection<MarkerViewModel> Markers { get; }

        public ObservableCollection<LimitViewModel> Limits { get; }

        /// <summary>
        /// The sweep range and points; a change clears the traces.
        /// </summary>
        public double StartFrequency
        {
            get => Model.StartHz;
            // SetSweep acts only when the value differs, so setting the same value keeps the
            // traces.
            set => SetSweep(() => Model.StartHz = value, Model.StartHz != value);
        }

        public double StopFrequency
        {
            get => Model.StopHz;
            set => SetSweep(() => Model.StopHz = value, Model.StopHz != value);
        }

        public int Points
        {
            get => Model.Points;
            set => SetSweep(() => Model.Points = value, Model.Points != value);
        }

        public bool IsLogY
        {
            get => Model.IsLogY;
            set => SetOption(() => Model.IsLogY = value, Model.IsLogY != value);
        }

        public bool IsPolarityInverted
        {
            get => Model.IsPolarityInverted;
            set => SetOption(() => Model.IsPolarityInverted = value, Model.IsPolarityInverted != value);
        }

        public bool IsZoomed
        {
            get => Model.IsZoomed;
            set => SetOption(() => Model.IsZoomed = value, Model.IsZoomed != value);
        }

        /// <summary>
        /// The width the page gives the trace selector, and the width of one of its buttons.
        /// </summary>
        public double TraceSelectorTotalWidth { get; set; }

        /// <summary>
        /// Starts at 250 until the page sets it.
        /// </summary>
        public double TraceSelectorDefaultColumnWidth { get; set; } = 250;

        public RelayCommand TogglePolarityCommand { get; }

        public RelayCommand ToggleLogYCommand { get; }

        public RelayCommand ZoomCommand { get; }

        public RelayCommand ResetHoldCommand { get; }

        public RelayCommand AddMarkerCommand { get; }

        public RelayCommand<MarkerViewModel> RemoveMarkerCommand { get; }

        public RelayCommand AddLimitCommand { get; }

        public RelayCommand<LimitViewModel> RemoveLimitCommand { get; }

        /// <summary>
        /// Throws if the model has no Live trace.
        /// </summary>
        private TraceModel Live => Model.Traces.First(t => t.Kind == TraceKind.Live);

        /// <summary>
        /// Takes a sweep's levels: the live trace shows them, the hold traces keep the highest and
        /// lowest seen. A sweep of a range that is no longer set is dropped.
        /// </summary>
        public void AddSweep(double startHz, double stopHz, IList<double> levels)
        {
            // The range is compared exactly, so sweeps still arriving from a previous range are
            // ignored.
            if (startHz != Model.StartHz || stopHz != Model.StopHz)
            {
                return;
            }

            foreach (var trace in Model.Traces)
            {
                // The live trace always takes the new levels. A hold trace takes them outright
                // when its point count differs, as on the first sweep after a clear when it holds
                // none.
                if (trace.Kind == TraceKind.Live || trace.Values.Count != levels.Count)
                {
                    trace.Values = levels.ToList();
                }
                else
                {
                    // MaxHold keeps the higher value and every other hold kind the lower. For
                    // example, hold [-10, -20] with levels [-15, -5] gives max [-10, -5] and min
                    // [-15, -20].
                    Func<double, double, double> hold = trace.Kind == TraceKind.MaxHold ? (Func<double, double, double>)Math.Max : Math.Min;
                    trace.Values = trace.Values.Zip(levels, hold).ToList();
                }
            }

            Update(false);
        }

        /// <summary>
        /// Sets the axes to the sweep range and the Y range, undoing any zoom by touch.
        /// </summary>
        public void RefreshAxes()
        {
            UpdatePlot(true);
        }

        private void SetSweep(Action set, bool changed)
        {
            if (changed)
            {
                set();
                foreach (var trace in Model.Traces)
                {
                    // Emptied so that hold traces restart from the next sweep of the new range.
                    trace.Values = new List<double>();
                }

                // One helper serves all three setters, so it raises all three names.
                RaisePropertyChanged(nameof(StartFrequency));
                RaisePropertyChanged(nameof(StopFrequency));
                RaisePropertyChanged(nameof(Points));
                Update(true);
            }
        }

        private void SetOption(Action set, bool changed)
        {
            if (changed)
            {
                set();
                RaisePropertyChanged(nameof(IsLogY));
                RaisePropertyChanged(nameof(IsPolarityInverted));
                RaisePropertyChanged(nameof(IsZoomed));
                // Display options affect only the drawing, so markers and limits are not
                // recomputed; the axes are reset.
                UpdatePlot(true);
            }
        }

        private void ResetHold()
        {
            foreach (var trace in Model.Traces.Where(t => t.Kind != TraceKind.Live))
            {
                // Hold traces restart from a copy of the current live values.
                trace.Values = Live.Values.ToList();
            }

            UpdatePlot(false);
        }

        private void AddMarker()
        {
            // The number is one above the highest in use, and 1 when there is none: numbers 1 and
            // 3 give 4. A new marker is of type Max and starts at StartHz.
            var model = new MarkerModel { Number = Model.Markers.Select(m => m.Number).DefaultIfEmpty().Max() + 1, Type = MarkerType.Max, FrequencyHz = Model.StartHz };
            model.PropertyChanged += OnSettingChanged;
            Model.Markers.Add(model);
            Markers.Add(new MarkerViewModel(model));
            Update(false);
        }

        private void RemoveMarker(MarkerViewModel marker)
        {
            // Unsubscribed so that the removed model no longer triggers updates.
            marker.Model.PropertyChanged -= OnSettingChanged;
            Model.Markers.Remove(marker.Model);
            Markers.Remove(marker);
            Update(false);
        }

        private void AddLimit()
        {
            var model = new LimitModel();
            model.PropertyChanged += OnSettingChanged;
            Model.Limits.Add(model);
            Limits.Add(new LimitViewModel(model));
            Update(false);
        }

        private void RemoveLimit(LimitViewModel limit)
        {
            limit.Model.PropertyChanged -= OnSettingChanged;
            Model.Limits.Remove(limit.Model);
            Limits.Remove(limit);
            Update(false);
        }

        private void OnSettingChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Update(false);
        }

        /// <summary>
        /// Places the markers, judges the limits and redraws.
        /// </summary>
        private void Update(bool resetAxes)
        {
            // Markers and limits are judged against the live trace only.
            var levels = Live.Values;
            foreach (var marker in Markers)
            {
                marker.Update(Model.StartHz, Model.StopHz, levels);
            }

            foreach (var limit in Limits)
            {
                limit.Update(levels);
            }

            UpdatePlot(resetAxes);
        }

        private double Display(double db)
        {
            // Polarity is flipped first, then the log scale turns dB into a power ratio: -3 dB
            // inverted is 3, and 10^(3/10) ≈ 2.0.
            double value = Model.IsPolarityInverted ? -db : db;
            return Model.IsLogY ? Math.Pow(10, value / 10) : value;
        }

        private Axis CreateYAxis()
        {
            return Model.IsLogY ? (Axis)new LogarithmicAxis { Position = AxisPosition.Left } : new LinearAxis { Position = AxisPosition.Left };
        }

        private void UpdatePlot(bool resetAxes)
        {
            var plot = Model.Plot;
            // Plot contents are changed under the plot's SyncRoot, so a render holding the same
            // lock sees no half-built series.
            lock (plot.SyncRoot)
            {
                // The Y axis is swapped when its type no longer matches IsLogY. It keeps its
                // position in Axes and its style.
                if (Model.IsLogY != (m_yAxis is LogarithmicAxis))
                {
                    var axis = CreateYAxis();
                    CopyStyle(m_yAxis, axis);
                    plot.Axes[plot.Axes.IndexOf(m_yAxis)] = axis;
                    m_yAxis = axis;
                }

                m_yAxis.Title = Model.YAxisTitle;

                for (int t = 0; t < Model.Traces.Count; t++)
                {
                    var trace = Model.Traces[t];
                    var series = m_series[t];
                    int count = trace.Values.Count;
                    // Points are spread evenly across the sweep, and X is in MHz: 1 to 3 MHz with
                    // 3 points gives a step of 1 MHz, plotted at 1, 2 and 3. A single point has
                    // step 0 and sits at StartHz.
                    double step = count > 1 ? (Model.StopHz - Model.StartHz) / (count - 1) : 0;

                    series.IsVisible = trace.IsVisible;
                    series.Points.Clear();
                    series.Points.AddRange(trace.Values.Select((v, i) => new DataPoint((Model.StartHz + i * step) / 1e6, Display(v))));
                }

                plot.Annotations.Clear();
                foreach (var limit in Limits)
                {
                    // Red only when the limit has failed; a limit not yet judged (null) is drawn
                    // green.
                    var color = limit.IsPassed == false ? OxyColors.Red : OxyColors.LimeGreen;
                    // Maximum and Minimum draw one line at Value, Tolerance draws two lines at
                    // Value ± Tolerance, and other types draw none.
                    var lines = limit.Type == LimitType.Maximum || limit.Type == LimitType.Minimum ? new[] { limit.Value }
                        : limit.Type == LimitType.Tolerance ? new[] { limit.Value - limit.Tolerance, limit.Value + limit.Tolerance }
                        : new double[0];
                    foreach (double level in lines)
                    {
                        plot.Annotations.Add(new LineAnnotation { Type = LineAnnotationType.Horizontal, Y = Display(level), Color = color, Text = limit.Type.ToString() });
                    }
                }

                // Markers without a frequency or a level are not drawn.
                foreach (var marker in Markers.Where(m => m.FrequencyHz != null && m.Level != null))
                {
                    plot.Annotations.Add(new PointAnnotation { X = marker.FrequencyHz.Value / 1e6, Y = Display(marker.Level.Value), Text = "M" + marker.Model.Number });
                }

                var visible = Model.Traces.Where(t => t.IsVisible).SelectMany(t => t.Values).ToList();
                // Zoom fits the visible traces plus the margin, and without data it falls back to
                // YMin and YMax. The bounds pass through Display, so inversion can put low above
                // high, which Min and Max below put right.
                bool fit = Model.IsZoomed && visible.Count > 0;
                double low = Display(fit ? visible.Min() - ZoomMarginDb : Model.YMin);
                double high = Display(fit ? visible.Max() + ZoomMarginDb : Model.YMax);

                m_xAxis.Minimum = Model.StartHz / 1e6;
                m_xAxis.Maximum = Model.StopHz / 1e6;
                m_yAxis.Minimum = Math.Min(low, high);
                m_yAxis.Maximum = Math.Max(low, high);
                // Reset drops any pan or zoom made by hand, so the axes show the ranges just set.
                if (resetAxes)
                {
                    m_xAxis.Reset();
                    m_yAxis.Reset();
                }
            }

            // Runs after the lock is released and asks OxyPlot to update its data and redraw.
            plot.InvalidatePlot(true);
        }

        /// <summary>
        /// Carries the key, axis line, gridline, tick and padding settings over to the replacement
        /// axis.
        /// </summary>
        private static void CopyStyle(Axis from, Axis to)
        {
            to.Key = from.Key;
            to.AxislineStyle = from.AxislineStyle;
            to.AxislineThickness = from.AxislineThickness;
            to.MajorGridlineStyle = from.MajorGridlineStyle;
            to.MinorGridlineStyle = from.MinorGridlineStyle;
            to.MajorGridlineColor = from.MajorGridlineColor;
            to.MinorGridlineColor = from.MinorGridlineColor;
            to.TickStyle = from.TickStyle;
            to.MaximumPadding = from.MaximumPadding;
            to.MinimumPadding = from.MinimumPadding;
        }
    }
}
