/*
 * Shows progress as stacked images in one grid cell, revealing one at a time through opacity. The
 * constructor loads five fill-level images and one spinner image from application resources, all
 * hidden. Any change to Progress or IsIndeterminate goes through OnProgressChanged. That method
 * hides every fill image, then either shows and spins the spinner (indeterminate with a value) or
 * hides it and cancels the spin. Last, when the control is determinate and has a value, it shows
 * the fill image for that percentage, so a null Progress leaves everything hidden.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Threading;
using System.Threading.Tasks;

namespace Gardezo.UnifyMobile.Views.Controls
{
    [Gardezo.Platform.PreserveAttribute(AllMembers = true)]
    public class CircleProgressImage : Grid
    {
        /// <summary>
        /// Also fixes the percentage step: 100 / (5 - 1) = 25, so the images stand for 0, 25, 50,
        /// 75 and 100.
        /// </summary>
        private static readonly int PROGRESS_IMAGE_COUNT = 5; // Slices in the circle progress animation

        public static readonly BindableProperty IsIndeterminateProperty = BindableProperty.Create(
            propertyName: nameof(IsIndeterminate),
            returnType: typeof(bool),
            declaringType: typeof(CircleProgressImage),
            defaultBindingMode: BindingMode.OneWay,
            defaultValue: false,
            propertyChanged: OnIsIndeterminateChanged);

        public bool IsIndeterminate
        {
            get => (bool)GetValue(IsIndeterminateProperty);
            set => SetValue(IsIndeterminateProperty, value);
        }

        private static void OnIsIndeterminateChanged(BindableObject b, object oldValue, object newValue)
        {
            if (b is CircleProgressImage self)
            {
                self.OnIsIndeterminateChanged((bool)oldValue, (bool)newValue);
            }
        }

        /// <summary>
        /// Reapplies the current Progress so the switch between spinner and fill image takes
        /// effect; the flags passed in are not needed because OnProgressChanged reads
        /// IsIndeterminate itself.
        /// </summary>
        private void OnIsIndeterminateChanged(bool oldValue, bool newValue)
        {
            OnProgressChanged(Progress, Progress);
        }

        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(
            propertyName: nameof(Progress),
            returnType: typeof(double?),
            declaringType: typeof(CircleProgressImage),
            defaultBindingMode: BindingMode.OneWay,
            defaultValue: null,
            propertyChanged: OnProgressChanged);
                                                    /// <summary>
                                                    /// A percentage of the circle fill, from 0-100. Null hides the circle.
                                                    /// </summary>
        public double? Progress
        {
            get => (double?)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        private static void OnProgressChanged(BindableObject b, object oldValue, object percentage)
        {
            if (b is CircleProgressImage self)
            {
                self.OnProgressChanged((double?)oldValue, (double?)percentage);
            }
        }

        private Image m_indeterminateProgressImage;

        /// <summary>
        /// Indexed by step: entry i is the image for i * 25 percent.
        /// </summary>
        private List<Image> m_progressCircleImages = new List<Image>(PROGRESS_IMAGE_COUNT);

        /// <summary>
        /// Source for the running spin loop; it is cancelled and replaced on each indeterminate
        /// refresh.
        /// </summary>
        private CancellationTokenSource m_indeterminateProgressRotationToken;

        public CircleProgressImage()
        {
            // This grid only has one row/column, the images sit on top of each other
            RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            // Create one image for each circle progress image,
            // but keep them all hidden
            int percentageStep = 100 / (PROGRESS_IMAGE_COUNT - 1);
            for (int i = 0; i < PROGRESS_IMAGE_COUNT; i++)
            {
                // Resource keys follow the step, e.g. i = 3 gives imageCircleProgress_75; each key
                // has to be present in Application.Current.Resources when the control is built.
                string imageName = string.Format("imageCircleProgress_{0}", i * percentageStep);
                Image image = new Image()
                {
                    Source = (FileImageSource)Application.Current.Resources[imageName],
                    Opacity = 0d,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                m_progressCircleImages.Add(image);
                Children.Add(image);
            }

            // Create the spinning progress image
            m_indeterminateProgressImage = new Image()
            {
                Source = (FileImageSource)Application.Current.Resources["imageCircleProgress_Indeterminate"],
                Opacity = 0d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            Children.Add(m_indeterminateProgressImage);
        }

        /// <summary>
        /// Example: 60 stays 60, 60 / 25 = 2.4, and the floor gives 2, the 50 image; 130 clamps to
        /// 100 and gives index 4; negative values clamp to 0. The modulo keeps the index within the
        /// five images.
        /// </summary>
        protected Image GetProgressCircleImage(double percentage)
        {
            // Clamp percentage in range 0-100
            // Get appropriate step, and clamp to available image range
            int imageIndex = (int)Math.Floor(Math.Min(100d, Math.Max(0d, percentage)) / (100 / (PROGRESS_IMAGE_COUNT - 1))) % PROGRESS_IMAGE_COUNT;
            return m_progressCircleImages[imageIndex];
        }

        protected async Task RotateImageIndefinitely(Image element, uint durationMilliseconds, CancellationToken cancelToken)
        {
            // Cancellation is checked only between full turns, so a cancelled loop finishes its
            // current rotation first.
            while (!cancelToken.IsCancellationRequested)
            {
                await element.RotateTo(360d, durationMilliseconds, Easing.Linear);
                // Resets the angle so the next turn to 360 degrees starts from zero instead of
                // already being at its target.
                await element.RotateTo(0d);
            }
        }

        private void OnProgressChanged(double? oldValue, double? percentage)
        {
            // Clear out elements
            foreach (Image image in m_progressCircleImages)
            {
                image.Opacity = 0;
            }

            // If the progress bar is indeterminate, and we have a valid value, apply that animation
            if (percentage.HasValue && IsIndeterminate)
            {
                m_indeterminateProgressImage.Opacity = 1d;
                // Cancelling before replacing stops the previous loop, so repeated refreshes do
                // not leave several loops spinning the same image.
                m_indeterminateProgressRotationToken?.Cancel();
                m_indeterminateProgressRotationToken = new CancellationTokenSource();
                // The task is not awaited; it runs on alongside until its token is cancelled.
                RotateImageIndefinitely(m_indeterminateProgressImage, 1000, m_indeterminateProgressRotationToken.Token);
            }
            else
            {
                m_indeterminateProgressImage.Opacity = 0d;

                if (m_indeterminateProgressRotationToken != null)
                {
                    m_indeterminateProgressRotationToken.Cancel();
                }
            }

            // If it's determinate and we have a valid value, apply that animation
            if (percentage.HasValue && !IsIndeterminate)
            {
                Image progressImage = GetProgressCircleImage(percentage.Value);
                progressImage.Opacity = 1d;
            }
        }
    }
}
