/*
 * A BasicButton carrying bindable Command, Text, Icon and IsTextVisible properties. Its own
 * Command hides the inherited one. The constructor loads the XAML and then gives the base button a
 * relay command that forwards each tap to this class's Command. Because the relay reads Command
 * when a tap happens, rebinding Command later takes effect without rebuilding the relay.
 */
using Gardezo.Platform;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Controls
{
    [Preserve(AllMembers = true)]
    public partial class MenuButton : BasicButton
    {
        /// <summary>
        /// Read by the relay set in the constructor; the base button's command is that relay, not
        /// this value.
        /// </summary>
        public static BindableProperty CommandProperty = BindableProperty.Create(
            "Command",
            typeof(System.Windows.Input.ICommand),
            typeof(MenuButton),
            default(System.Windows.Input.ICommand),
            BindingMode.OneWay);

        public System.Windows.Input.ICommand Command
        {
            get { return (System.Windows.Input.ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            "Text",
            typeof(string),
            typeof(MenuButton),
            default(string),
            BindingMode.OneWay);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty IconProperty = BindableProperty.Create(
            "Icon",
            typeof(FileImageSource),
            typeof(MenuButton),
            default(string),
            BindingMode.OneWay);

        public FileImageSource Icon
        {
            get { return (FileImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public static readonly BindableProperty IsTextVisibleProperty = BindableProperty.Create(
          "IsTextVisible",
          typeof(bool),
          typeof(MenuButton),
          false,
          BindingMode.OneWay,
          null,
          OnTextVisibilityChanged);

        public bool IsTextVisible
        {
            get { return (bool)GetValue(IsTextVisibleProperty); }
            set { SetValue(IsTextVisibleProperty, value); }
        }

        static void OnTextVisibilityChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        public MenuButton()
        {
            InitializeComponent();

            OnTextVisibilityChanged(this, IsTextVisible, IsTextVisible);

            // Assigned through base so it lands on BasicButton's command rather than the hiding
            // property declared here.
            base.Command = new GalaSoft.MvvmLight.Command.RelayCommand<object>(
                param =>
                    {
                        // A null Command, or one whose CanExecute returns false for this
                        // parameter, makes the tap a no-op.
                        if (Command != null && Command.CanExecute(param))
                        {
                            Command.Execute(param);
                        }
                    });
        }

    }
}
