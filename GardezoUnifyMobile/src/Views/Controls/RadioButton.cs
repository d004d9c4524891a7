/*
 * Provides a selectable button whose displayed colors follow both its own checked state and
 * whether it is enabled. Callers set BackgroundColor and TextColor, and the read-only
 * ActualBackgroundColor and ActualTextColor properties hold the colors actually in effect.
 * UpdateActualColors recomputes those two colors whenever Checked, either input color or IsEnabled
 * changes. A tap only ever checks the button, and the Checked change callback repaints and then
 * raises CheckedChanged with the new value.
 */
using System;
using System.Windows.Input;

using Gardezo.Platform;
using Gardezo.UnifyMobile.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gardezo.UnifyMobile.Views.Controls
{
	[Preserve(AllMembers = true)]
	public partial class RadioButton : ContentView
	{
		public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(RadioButton), null, BindingMode.OneWay);
		public int ButtonId { get; set; }
		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public RadioButton()
		{
			InitializeComponent();
		}

		/// <summary>
		/// A tap never unchecks. Tapping an already checked button writes the same value again,
		/// which raises no property change, so CheckedChanged does not fire a second time.
		/// </summary>
		private void OnClicked(object sender, EventArgs e)
		{
			if (IsEnabled)
			{
				Checked = true;
			}
		}
			
		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(RadioButton), string.Empty, BindingMode.OneWay);
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}
		/// <summary>
		/// Raised from the Checked change callback, carrying the new Checked value.
		/// </summary>
		public event EventHandler<EventArgs<bool>> CheckedChanged;

		/// <summary>
		/// OnCheckedChanged runs only when the stored value really changes. It also runs when a
		/// OneWay binding pushes a new value.
		/// </summary>
		public static readonly BindableProperty CheckedProperty = BindableProperty.Create("Checked", typeof(bool), typeof(RadioButton), false, BindingMode.OneWay, propertyChanged: OnCheckedChanged);
		public bool Checked
		{
			get { return (bool)GetValue(CheckedProperty); }
			set { SetValue(CheckedProperty, value); }
		}

		/// <summary>
		/// The default is the platform's default named size for a Button.
		/// </summary>
		public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(RadioButton), Device.GetNamedSize(NamedSize.Default, typeof(Button)), BindingMode.OneWay);
		[Xamarin.Forms.TypeConverter(typeof(FontSizeConverter))]
		public double FontSize
		{
			get { return (double)GetValue(FontSizeProperty); }
			set { SetValue(FontSizeProperty, value); }
		}

		/// <summary>
		/// This is only the color for the checked state. While unchecked, the color shown is
		/// Transparent, as chosen in UpdateActualColors.
		/// </summary>
		public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(Color), typeof(RadioButton), Color.Gray, BindingMode.OneWay, propertyChanged: OnColorChanged);
		public Color BackgroundColor
		{
			get { return (Color)GetValue(BackgroundColorProperty); }
			set { SetValue(BackgroundColorProperty, value); }
		}

		/// <summary>
		/// Derived output meant for the template to bind to. Its private setter keeps
		/// UpdateActualColors as the only writer.
		/// </summary>
		public static readonly BindableProperty ActualBackgroundColorProperty = BindableProperty.Create("ActualBackgroundColor", typeof(Color), typeof(RadioButton), Color.Transparent, BindingMode.OneWay);
		public Color ActualBackgroundColor
		{
			get { return (Color)GetValue(ActualBackgroundColorProperty); }
			private set { SetValue(ActualBackgroundColorProperty, value); }
		}

		public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(RadioButton), Color.Black, BindingMode.OneWay, propertyChanged: OnColorChanged);
		public Color TextColor
		{
			get { return (Color)GetValue(TextColorProperty); }
			set { SetValue(TextColorProperty, value); }
		}

		public static readonly BindableProperty ActualTextColorProperty = BindableProperty.Create("ActualTextColor", typeof(Color), typeof(RadioButton), Color.Black, BindingMode.OneWay);
		public Color ActualTextColor
		{
			get { return (Color)GetValue(ActualTextColorProperty); }
			private set { SetValue(ActualTextColorProperty, value); }
		}

		public static readonly BindableProperty IconProperty = BindableProperty.Create("Icon", typeof(FileImageSource), typeof(RadioButton), default(FileImageSource), BindingMode.OneWay);
		public FileImageSource Icon
		{
			get { return (FileImageSource)GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}

		/// <summary>
		/// The default is read from a freshly built Button, so it matches that control's own corner
		/// radius.
		/// </summary>
		public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create("CornerRadius", typeof(int), typeof(RadioButton), new Button().CornerRadius, BindingMode.OneWay);
		public int CornerRadius
		{
			get { return (int)GetValue(CornerRadiusProperty); }
			set { SetValue(CornerRadiusProperty, value); }
		}

		/// <summary>
		/// The colors are refreshed before the event is raised, so handlers already see the new
		/// ActualBackgroundColor and ActualTextColor.
		/// </summary>
		static void OnCheckedChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var radioButton = bindable as RadioButton;
			if (radioButton == null)
				return;

			radioButton.UpdateActualColors();
			radioButton.CheckedChanged?.Invoke(radioButton, new EventArgs<bool>((bool)newValue));
		}

		static void OnColorChanged(BindableObject bindable, object oldValue, object newValue)
		{
			(bindable as RadioButton).UpdateActualColors();
		}

		/// <summary>
		/// When enabled, a checked button shows BackgroundColor and TextColor, and an unchecked one
		/// shows Transparent and Gray. For example, with BackgroundColor Gray and TextColor Black,
		/// tapping turns the background from Transparent to Gray and the text from Gray to Black.
		/// When disabled, two fixed colors apply whatever Checked is.
		/// </summary>
		void UpdateActualColors()
		{
			if (IsEnabled)
			{
				ActualBackgroundColor = Checked ? BackgroundColor : Color.Transparent;
				ActualTextColor = Checked ? TextColor : Color.Gray;
			}
			else
			{
				ActualBackgroundColor = Color.FromHex("#20808080");
				ActualTextColor = Color.FromHex("#40808080");
			}
		}

		/// <summary>
		/// IsEnabled has no change callback here, so this override catches it. A null or empty name
		/// means every property may have changed, so the colors are recomputed in that case too.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			if (string.IsNullOrEmpty(propertyName) || propertyName == "IsEnabled")
			{
				UpdateActualColors();
			}
		}
	}
}
