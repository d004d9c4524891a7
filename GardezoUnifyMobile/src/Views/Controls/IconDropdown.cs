using System.Collections.Specialized;
using Gardezo.Platform;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Controls
{
    /// <summary>
    /// A picker whose Value is the chosen item of ItemsSource.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class IconDropdown : Picker
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(IconDropdown), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((IconDropdown)b).SelectedItem = n);

        public IconDropdown()
        {
            SelectedIndexChanged += (s, e) => Value = SelectedItem;

            // A Value set before the items arrive is chosen once they are all there.
            ((INotifyCollectionChanged)Items).CollectionChanged += (s, e) =>
            {
                if (SelectedItem == null && ItemsSource?.Count == Items.Count)
                {
                    SelectedItem = Value;
                }
            };
        }

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
    }
}
