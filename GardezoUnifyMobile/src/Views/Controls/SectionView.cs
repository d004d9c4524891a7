/*
 * Stacks a tappable header host above a body host and shows the body only while IsViewExpanded is
 * true. A tap toggles the property, and its change handler sets the body's visibility, so taps and
 * bindings take the same path. ExpanderView and CollapsibleView replace the hosts' content, so the
 * tap recognizer stays in place.
 */
using Gardezo.Platform;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Controls
{
    /// <summary>
    /// A header (ExpanderView) that shows or hides the CollapsibleView when tapped.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class SectionView : StackLayout
    {
        /// <summary>
        /// TwoWay, so the value a tap sets is written back to the bound source.
        /// </summary>
        public static readonly BindableProperty IsViewExpandedProperty = BindableProperty.Create(nameof(IsViewExpanded), typeof(bool), typeof(SectionView), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SectionView)b).UpdateCollapsible());

        private readonly ContentView m_expander = new ContentView();
        private readonly ContentView m_collapsible = new ContentView();

        public SectionView()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsViewExpanded = !IsViewExpanded;
            m_expander.GestureRecognizers.Add(tap);
            Children.Add(m_expander);
            Children.Add(m_collapsible);
            // Needed because the handler runs only when the value changes; without this call, the
            // default false would leave the body visible.
            UpdateCollapsible();
        }

        public bool IsViewExpanded
        {
            get => (bool)GetValue(IsViewExpandedProperty);
            set => SetValue(IsViewExpandedProperty, value);
        }

        public View ExpanderView
        {
            get => m_expander.Content;
            set => m_expander.Content = value;
        }

        public View CollapsibleView
        {
            get => m_collapsible.Content;
            set => m_collapsible.Content = value;
        }

        private void UpdateCollapsible()
        {
            m_collapsible.IsVisible = IsViewExpanded;
        }
    }
}
