/*
 * Scroll view renderer that clips each draw to the canvas's current clip bounds before drawing the
 * content.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;

namespace Gardezo.UnifyAndroid.ViewRenderers
{
    public class ClippingScrollViewRenderer : ScrollViewRenderer
    {
        public ClippingScrollViewRenderer(Context context) : base(context)
        {
        }
        
        public override void Draw(Canvas canvas)
        {
            canvas.ClipRect(canvas.ClipBounds);
            base.Draw(canvas);
        }
    }
}
