/*
 * Lets a ScrollView's content be set through a bindable property: a PropertyChanged handler
 * registered in the constructor copies each new BindableContent value into Content.
 */
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Controls
{
    [Gardezo.Platform.PreserveAttribute(AllMembers = true)]
    public class BindableScrollView : ScrollView
    {
        public BindableScrollView()
        {
            PropertyChanged += (s, e) => {
                if (e.PropertyName == BindableContentProperty.PropertyName)
                {
                    Content = (View)GetValue(BindableContentProperty);
                }
            };
        }
        /// <summary>
        /// No propertyChanged callback is given here; the constructor's handler does the copying
        /// instead, matching on the property name.
        /// </summary>
        public static readonly BindableProperty BindableContentProperty = BindableProperty.Create(
            propertyName: nameof(BindableContent),
            returnType: typeof(View),
            declaringType: typeof(BindableScrollView),
            defaultValue: default(View),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: null);

        public View BindableContent
        {
            get => (View)GetValue(BindableContentProperty);
            set => SetValue(BindableContentProperty, value);
        }
    }
}
