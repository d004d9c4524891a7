/*
 * Code-behind for a XAML-defined view; the constructor only loads its markup.
 */
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Controls
{
    [Gardezo.Platform.PreserveAttribute(AllMembers = true)]
    public partial class ChannelFrameControl : ContentView
    {
        public ChannelFrameControl()
        {
            InitializeComponent();
        }
    }
}
