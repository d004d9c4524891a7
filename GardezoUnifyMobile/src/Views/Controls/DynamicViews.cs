using Gardezo.Platform;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Controls
{
    /// <summary>
    /// A label that follows the theme through its style.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class DynamicLabel : Label
    {
    }

    [Preserve(AllMembers = true)]
    public class DynamicRefreshView : RefreshView
    {
    }

    [Preserve(AllMembers = true)]
    public class DynamicMenuItem : MenuItem
    {
    }

    [Preserve(AllMembers = true)]
    public class DynamicEditor : Editor
    {
    }

    [Preserve(AllMembers = true)]
    public class ValidatingEntry : Entry
    {
    }

    /// <summary>
    /// A slider whose thumb size a platform renderer applies.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class DynamicSlider : Slider
    {
        public double ThumbWidth { get; set; }

        public double ThumbHeight { get; set; }
    }

    /// <summary>
    /// A button whose content is any view.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class AdvancedButton : BasicButton
    {
    }

    /// <summary>
    /// A range validator for numeric entries.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class NumericRangeValidator
    {
    }
}
