using Gardezo.UnifyMobile.Views.Controls;
using Gardezo.UnifyShared.ViewModels;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views
{
    /// <summary>
    /// The settings categories and the panel of the selected one.
    /// </summary>
    [Gardezo.Platform.Preserve(AllMembers = true)]
    public partial class SettingsView : PageView
    {
        public SettingsView(Page page, SettingsViewModel vm) : base(page)
        {
            InitializeComponent();
            BindingContext = vm;
        }
    }
}
