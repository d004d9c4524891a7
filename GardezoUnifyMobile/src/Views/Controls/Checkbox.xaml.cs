/*
 * A tappable checkbox view whose look comes from its XAML. A tap gesture recognizer on the whole
 * view toggles IsChecked when the view is enabled, then raises Clicked and runs Command if it can
 * execute. The IsChecked and Text setters raise change events of their own, but only when code
 * calls those setters; a binding writes the bindable property directly and bypasses them.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gardezo.UnifyMobile.Views.Controls
{
    [Gardezo.Platform.PreserveAttribute(AllMembers = true)]
    public partial class Checkbox : ContentView
    {
        public static BindableProperty IsCheckedProperty = BindableProperty.Create(
            propertyName: nameof(IsChecked),
            returnType: typeof(bool),
            declaringType: typeof(Checkbox),
            propertyChanged: null,
            defaultBindingMode: BindingMode.TwoWay);

        public static BindableProperty TextProperty = BindableProperty.Create(
            propertyName: nameof(Text),
            returnType: typeof(string),
            declaringType: typeof(Checkbox),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Setting raises PropertyChanged and IsCheckedChanged on every call, even when the value
        /// does not change.
        /// </summary>
        public bool? IsChecked
        {
            get => GetValue(IsCheckedProperty) == null ? (bool?)null : (bool)GetValue(IsCheckedProperty);
            set
            {
                SetValue(IsCheckedProperty, value);
                OnPropertyChanged(nameof(IsChecked));
                IsCheckedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set
            {
                SetValue(TextProperty, value);
                OnPropertyChanged(nameof(Text));
                TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Defaults to the platform's medium Label size, evaluated once when the type is
        /// initialized.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
            propertyName: nameof(FontSize),
            returnType: typeof(double),
            declaringType: typeof(Checkbox),
            defaultValue: Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Lets XAML give a named size as well as a number.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            propertyName: nameof(Command),
            returnType: typeof(ICommand),
            declaringType: typeof(Checkbox),
            defaultValue: default(ICommand),
            defaultBindingMode: BindingMode.OneWay);

        public event EventHandler Clicked;

        public event EventHandler IsCheckedChanged;

        public event EventHandler TextChanged;

        public Checkbox()
        {
            // The recognizer is attached before InitializeComponent runs, on the view itself, so a
            // tap anywhere on it counts.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnClicked;
            GestureRecognizers.Add(tapGestureRecognizer);

            InitializeComponent();
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        private void OnClicked(object s, EventArgs e)
        {
            if (IsEnabled)
            {
                IsChecked = !IsChecked;

                Clicked?.Invoke(this, EventArgs.Empty);

                // Command receives a null parameter, and CanExecute is checked at each tap because
                // nothing here listens to CanExecuteChanged.
                if (Command != null && Command.CanExecute(null))
                {
                    Command.Execute(null);
                }
            }
        }
    }
}
