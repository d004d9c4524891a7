/*
 * An Image whose opacity pulses while IsFlashing is true. Turning the flag on queues work that
 * posts a loop to the main thread; the loop fades to 0 then back to 1, 500 ms each, and checks the
 * flag between fades. Turning it off cancels the running fade, the loop exits, and the opacity
 * captured at its start is restored.
 */
using System.Threading;
using Gardezo.Platform;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Controls
{
    [Preserve(AllMembers = true)]
    public class FlashableImage : Image
    {
        public static BindableProperty IsFlashingProperty = BindableProperty.Create(
            propertyName: "IsFlashing",
            returnType: typeof(bool),
            declaringType: typeof(FlashableImage),
            defaultValue: false,
            BindingMode.OneWay,
            propertyChanged: OnIsFlashingChanged);

        public bool IsFlashing
        {
            get { return (bool)GetValue(IsFlashingProperty); }
            set { SetValue(IsFlashingProperty, value); }
        }

        public FlashableImage()
        {
            // With the default false this takes the cancel branch.
            OnIsFlashingChanged(this, false, IsFlashing);
        }

        private static void OnIsFlashingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var image = bindable as FlashableImage;

            if ((bool)newValue)
            {
                ThreadPool.QueueUserWorkItem((o) =>
                {
                    FlashingAnimation(image);
                });
            }
            else
            {
                image.CancelAnimations();
            }
        }


        static void FlashingAnimation(FlashableImage image)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Example: a starting opacity of 1.0 is reapplied after stopping mid-cycle at 0.
                var originalOpacity = image.Opacity;

                while (image.IsFlashing)
                {
                    await image.FadeTo(0.0, 500);

                    // Checked after fading out so a stop request skips the fade back in.
                    if (!image.IsFlashing)
                    {
                        break;
                    }

                    await image.FadeTo(1.0, 500);
                }

                image.Opacity = originalOpacity;
            });
        }
    }
}
