/*
 * Declares a content view that holds bindable tap and long-press commands, each paired with its
 * own parameter. The class only stores these values through bindable properties. Nothing in this
 * class executes a command, so gesture handling has to read them from elsewhere. The parameters
 * are typed object, so any value can be bound to them.
 */
using System.Windows.Input;
using Gardezo.Platform;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Controls
{
    [Gardezo.Platform.PreserveAttribute(AllMembers = true)]
    public class BasicButton : ContentView
    {
        /// <summary>
        /// No default value is given, so Command stays null until something binds or sets it.
        /// </summary>
        public static BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(BasicButton));
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(BasicButton));
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// This is separate from Command, so a long press can carry its own command and its own
        /// parameter.
        /// </summary>
        public static BindableProperty LongPressCommandProperty = BindableProperty.Create("LongPressCommand", typeof(ICommand), typeof(BasicButton));
        public ICommand LongPressCommand
        {
            get { return (ICommand)GetValue(LongPressCommandProperty); }
            set { SetValue(LongPressCommandProperty, value); }
        }

        public static BindableProperty LongPressCommandParameterProperty = BindableProperty.Create("LongPressCommandParameter", typeof(object), typeof(BasicButton));
        public object LongPressCommandParameter
        {
            get { return GetValue(LongPressCommandParameterProperty); }
            set { SetValue(LongPressCommandParameterProperty, value); }
        }

        public BasicButton()
        {
        }
    }
}
