/*
 * Draws a tappable lock icon whose shape follows a two-way IsChecked flag. A tap on an enabled
 * control toggles IsChecked, then raises Clicked and runs Command. Every IsChecked change
 * invalidates the canvas and raises IsCheckedChanged, and the next paint picks one of two parsed
 * paths according to the flag.
 */
using Gardezo.Platform;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gardezo.UnifyMobile.Views.Controls
{
    [Preserve(AllMembers =true)]
    public partial class Padlock : ContentView
    {
        public event EventHandler Clicked;

        public event EventHandler IsCheckedChanged;
        /// <summary>
        /// Two-way, so the toggle from a tap is written back to a bound source.
        /// </summary>
        public static BindableProperty IsCheckedProperty = BindableProperty.Create
           (
                propertyName: "IsChecked",
                returnType: typeof(bool),
                declaringType: typeof(Padlock),
                defaultValue: false,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: OnIsCheckedChanged);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create
           (
                propertyName: "Command",
                returnType: typeof(ICommand),
                declaringType: typeof(Padlock),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay);

        public Padlock()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnClicked;
            GestureRecognizers.Add(tapGestureRecognizer);
            InitializeComponent();
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        /// <summary>
        /// Every change, through this CLR property or through the binding, redraws the icon and
        /// raises IsCheckedChanged.
        /// </summary>
        private static void OnIsCheckedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var padlock = (Padlock)bindable;
            padlock.m_canvasView.InvalidateSurface();
            padlock.IsCheckedChanged?.Invoke(padlock, EventArgs.Empty);
        }
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty,value);
        }
        private void OnClicked(object s, EventArgs e)
        {
            // A disabled padlock ignores taps entirely: no toggle, no Clicked and no command.
            if (IsEnabled)
            {
                // Toggling first means Clicked handlers and the command already see the new state,
                // and IsCheckedChanged fires before Clicked.
                IsChecked = !IsChecked;
                Clicked?.Invoke(this, EventArgs.Empty);
                // The command gets a null parameter and runs only if CanExecute(null) allows it.
                if (Command != null && Command.CanExecute(null))
                    Command.Execute(null);
            }

        }
        private void OnPainting(object s, SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;
 
            canvas.Clear();

            using SKPaint fillPaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = ((Color)Application.Current.Resources["GardezoGreen"]).ToSKColor()
            };

            using SKPath pathLocked = SKPath.ParseSvgPathData("M 34 23 h -2 v -4 c 0 -3.9 -3.1 -7 -7 -7 s -7 3.1 -7 7 v 4 h -2 v -4 c 0 -5 4 -9 9 -9 s 9 4 9 9 v 4 z M 33 40 H 17 c -1.7 0 -3 -1.3 -3 -3 V 25 c 0 -1.7 1.3 -3 3 -3 h 16 c 1.7 0 3 1.3 3 3 v 12 c 0 1.7 -1.3 3 -3 3 z M 17 24 c -.6 0 -1 .4 -1 1 v 12 c 0 .6 .4 1 1 1 h 16 c .6 0 1 -.4 1 -1 V 25 c 0 -.6 -.4 -1 -1 -1 H 17 z M 25.5 28 h -1 l -1 6 h 3 z");
            using SKPath pathUnlocked = SKPath.ParseSvgPathData("M 34 17 h -2 c 0 -3.9 -3.1 -7 -7 -7 s -7 3.1 -7 7 v 4 h -2v -4 c 0 -5 4 -9 9 -9 s 9 4 9 7 z M 33 40 H 17 c -1.7 0 -3 -1.3 -3 -3 V 25 c0 -1.7 1.3 -3 3 -3 h 16 c 1.7 0 3 1.3 3 3 v 12 c 0 1.7 -1.3 3 -3 3 z M 17 24 c -.6 0 -1 .4 -1 1 v 12 c 0 .6.4 1 1 1 h 16 c .6 0 1 -.4 1 -1 V 25 c 0 -.6 -.4 -1 -1 -1 H 17 z M 25.5 28 h -1 l -1 6 h 3 z");

            // Both paths are parsed anew on each paint and disposed when the paint ends; only the
            // one matching IsChecked is drawn.
            SKPath path = IsChecked ? pathLocked : pathUnlocked;

            // Transforms apply to drawn points in reverse order. The path is first shifted so the
            // locked path's bounding-box centre sits at the origin, then scaled, then moved to the
            // canvas centre. Centring both shapes on the locked path's bounds keeps them in the
            // same position when the state flips.
            canvas.Translate(info.Width / 2, info.Height / 2);
            // The scale is width over 50, so a 100-pixel-wide canvas draws each path unit as 2
            // pixels; height does not affect the scale.
            canvas.Scale(info.Width / 50f);
            canvas.Translate(-pathLocked.Bounds.MidX, -pathLocked.Bounds.MidY);
            canvas.DrawPath(path, fillPaint);
        }
    }
}
