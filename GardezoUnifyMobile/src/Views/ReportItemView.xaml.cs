/*
 * A list cell for a report item; its layout and bindings come entirely from its XAML, loaded by
 * InitializeComponent.
 */
using Gardezo.Platform;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Gardezo.UnifyMobile.Views.Controls;

namespace Gardezo.UnifyMobile.Views
{
    [Preserve(AllMembers = true)]
    public partial class ReportItemView : AdvancedViewCell
    {
        public ReportItemView()
        {
            InitializeComponent();
        }
    }
}
