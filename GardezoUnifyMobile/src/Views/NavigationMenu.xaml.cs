/*
 * Menu page that uses the app-wide NavigationViewModel from AppResources as its binding context,
 * so its bindings read that shared instance instead of a per-page view model.
 */
using Gardezo.Platform;
using Gardezo.UnifyMobile.Views.Controls;
using static Gardezo.UnifyShared.AppResources;
using Gardezo.UnifyShared.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Gardezo.UnifyMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class NavigationMenu : Controls.KeyboardResizingContentPage
    {
        private NavigationViewModel m_vm;

        public NavigationMenu()
        {
            this.InitializeComponent();

            m_vm = Gardezo.UnifyShared.AppResources.NavigationViewModel;

            BindingContext = m_vm;
        }
    }
}
