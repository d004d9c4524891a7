/*
 * Draws a round radio button on a SkiaSharp canvas: an outlined circle, plus a filled inner dot
 * while checked. A tap anywhere on the control checks it only if it is enabled and not already
 * checked. It then raises Clicked and runs Command. The canvas is repainted whenever IsChecked or
 * IsEnabled changes, and a disabled button is drawn at reduced alpha.
 */
using System;
using System.Windows.Input;
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SkiaSharp.Views.Forms;

using Gardezo.Platform;
using Gardezo.UnifyMobile.Services;

namespace Gardezo.UnifyMobile.Views.Controls
{
	[Preserve(AllMembers = true)]
	public partial class RoundRadioButton : ContentView
	{
		/// <summary>
		/// TwoWay, so a check made by a tap reaches the bound source. The callback raises
		/// IsCheckedChanged and repaints.
		/// </summary>
		public static BindableProperty IsCheckedProperty = BindableProperty.Create("IsChecked", typeof(bool), typeof(RoundRadioButton), false, BindingMode.TwoWay, default(BindableProperty.ValidateValueDelegate), OnCheckedChanged);
		public static BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(RoundRadioButton), default(string), BindingMode.OneWay, default(BindableProperty.ValidateValueDelegate), default(BindableProperty.BindingPropertyChangedDelegate), default(BindableProperty.BindingPropertyChangingDelegate), default(BindableProperty.CoerceValueDelegate), default(BindableProperty.CreateDefaultValueDelegate));
		public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(RoundRadioButton), Device.GetNamedSize(NamedSize.Medium, typeof(Label)), BindingMode.OneWay);
		public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(RoundRadioButton), null, BindingMode.OneWay);

		public event EventHandler Clicked;
		public event EventHandler IsCheckedChanged;
		public event EventHandler TextChanged;

		#region Constructor
		public RoundRadioButton()
		{
			var gestureRecognizer = new TapGestureRecognizer();
			gestureRecognizer.Tapped += OnClicked;
			// The recognizer sits on the whole ContentView, so taps on the label area count as
			// well.
			this.GestureRecognizers.Add(gestureRecognizer);

			PropertyChanged += OnPropertyChanged;
			InitializeComponent();
		}

		private void OnPropertyChanged(object s, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsEnabled")
			{
				// The repaint lets OnPainting apply the alpha that matches the new IsEnabled.
				m_canvasView.InvalidateSurface();
			}
		}
		#endregion

		#region Properties
		public new bool IsChecked
		{
			get { return (bool)GetValue(IsCheckedProperty); }
			set
			{
				// Assigning the current value does nothing.
				if (value != IsChecked)
				{
					SetValue(IsCheckedProperty, value);
				}
			}
		}

		static void OnCheckedChanged(BindableObject b, object oldvalue, object newvalue)
		{
			var that = b as RoundRadioButton;
			if (that == null)
				return;

			that.IsCheckedChanged?.Invoke(that, EventArgs.Empty);
			// The repaint draws or removes the inner dot.
			that.m_canvasView.InvalidateSurface();
		}

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			// TextChanged fires only for assignments through this setter, even ones with the same
			// value. Values applied to TextProperty by a binding or by SetValue go past it.
			set
			{
				SetValue(TextProperty, value);
				OnPropertyChanged(nameof(Text));
				TextChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		[Xamarin.Forms.TypeConverter(typeof(FontSizeConverter))]
		public double FontSize
		{
			get { return (double)GetValue(FontSizeProperty); }
			set { SetValue(FontSizeProperty, value); }
		}

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}
		#endregion

		/// <summary>
		/// The order is IsChecked first, which raises IsCheckedChanged and repaints, then Clicked,
		/// then Command with a null parameter, but only if CanExecute(null) is true.
		/// </summary>
		void OnClicked(object s, EventArgs e)
		{
			if (IsEnabled)
			{
				if (IsChecked)
				{
					// Do nothing
				}
				else
				{
					IsChecked = !IsChecked;
					Clicked?.Invoke(this, EventArgs.Empty);
					if (Command != null && Command.CanExecute(null))
						Command.Execute(null);
				}
			}
		}

		/// <summary>
		/// Sizes come from the surface in pixels, and the radius depends only on the height. For
		/// example, on a 100 by 80 surface the centre is (50, 40) and the radius is 40 - 2 = 38.
		/// The 4-wide stroke is centred on that circle, so it reaches the top and bottom edges, and
		/// the dot radius is 19.
		/// </summary>
		void OnPainting(object s, SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs e)
		{
			var info = e.Info;
			var canvas = e.Surface.Canvas;

			// Clearing first keeps an old dot from staying visible after unchecking.
			canvas.Clear();

			float strokeWidth = 4;
			float centreX = info.Width / 2f;
			float centreY = info.Height / 2f;
			float radius = (centreY - strokeWidth / 2);

			// Both resource keys must exist in the application resources as Color values.
			byte alpha = IsEnabled ? (byte)0xFF : (byte)0x80;
			using SkiaSharp.SKPaint strokePaint = new SkiaSharp.SKPaint
			{
				Style = SkiaSharp.SKPaintStyle.Stroke,
				StrokeWidth = strokeWidth,
				Color = ((Color)Xamarin.Forms.Application.Current.Resources["GardezoGreen"]).ToSKColor().WithAlpha(alpha)
			};
			using SkiaSharp.SKPaint fillPaint = new SkiaSharp.SKPaint
			{
				Style = SkiaSharp.SKPaintStyle.Fill,
				Color = ((Color)Xamarin.Forms.Application.Current.Resources["ThemeTextColor"]).ToSKColor().WithAlpha(alpha)
			};

			canvas.DrawCircle(centreX, centreY, radius, strokePaint);
			if (IsChecked)
			{
				canvas.DrawCircle(centreX, centreY, radius / 2, fillPaint);
			}
		}
	}
}
