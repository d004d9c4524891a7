/*
 * Builds a carousel page of the view model's images, titled through a binding to its Title, with a
 * Done toolbar item that runs CloseCommand.
 */
using System.Linq;
using Gardezo.Platform;
using Gardezo.UnifyShared;
using Gardezo.UnifyShared.ViewModels;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile
{
    /// <summary>
    /// Shows the what's-new images one after another; Done closes it.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ImageSlider : ContentPage
    {
        public ImageSlider(ImageSliderViewModel vm)
        {
            BindingContext = vm;
            this.SetBinding(TitleProperty, nameof(ImageSliderViewModel.Title));
            ToolbarItems.Add(new ToolbarItem { Text = Strings.T("Done"), Command = vm.CloseCommand });

            // Each source opens its stream through WhatsNewManager only when the image loads. The
            // list is built once, so later changes to Images are not shown.
            Content = new CarouselView
            {
                ItemsSource = vm.Images.Select(name => ImageSource.FromStream(() => WhatsNewManager.OpenImage(name))).ToList(),
                ItemTemplate = new DataTemplate(() =>
                {
                    var image = new Image { Aspect = Aspect.AspectFit };
                    // The item is already an ImageSource, so the binding path is the item itself.
                    image.SetBinding(Image.SourceProperty, ".");
                    return image;
                }),
            };
        }
    }
}
