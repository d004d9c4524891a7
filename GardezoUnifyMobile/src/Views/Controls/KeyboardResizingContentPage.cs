/*
 * A ContentPage subclass adding no behaviour; its constructor sets nothing.
 */
using Xamarin.Forms;
using Gardezo.Platform;

namespace Gardezo.UnifyMobile.Views.Controls
{
    [Preserve(AllMembers = true)]
    public class KeyboardResizingContentPage : ContentPage
    {
        public KeyboardResizingContentPage()
        {
        }
    }
}
