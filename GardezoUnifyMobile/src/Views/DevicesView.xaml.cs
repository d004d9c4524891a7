/*
 * Shows the devices page for a DevicesViewModel and paints a filled vector watermark behind its
 * content with SkiaSharp, in the page's watermark colour and scaled to the surface width.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Gardezo.UnifyShared.ViewModels;
using Gardezo.UnifyMobile.Views.Controls;

namespace Gardezo.UnifyMobile.Views
{
    [Gardezo.Platform.Preserve(AllMembers = true)]
    public partial class DevicesView : PageView
    {

        /// <summary>
        /// The hosting page goes to the PageView base, and the view model is set as the binding
        /// context after the XAML loads.
        /// </summary>
        public DevicesView(Page page, DevicesViewModel vm) : base(page)
        {
            InitializeComponent();
            BindingContext = vm;
        }


        // ***** Paint the background of page
        void OnPainting(object s, SKPaintSurfaceEventArgs e)
        {
            // Do ordinary drawing
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;
            // Clearing first wipes the previous frame, because the whole surface is redrawn on
            // each paint.
            canvas.Clear();

            // Create the SKPaint object
            var paintColor = ((Color)(Application.Current.Resources["PageWatermarkColor"])).ToSKColor();
            using SKPaint pathPaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                StrokeCap = SKStrokeCap.Butt,
                Color = paintColor
            };
            using SKPath path = SKPath.ParseSvgPathData("M 185.85, 65.12505 l -65.46024, -64.12505 l -11.48425, 0 l 0, 85.50006 l -52.82756, -51.75004l -16.07795, 15.75001 l 64.31181, 63.00004 l -64.31181, 63.00004 l 16.07795, 15.75001 l 52.82756, -51.75004l 0, 85.50006 l 11.48425, 0 l 65.46024, -64.12505 l -49.38228, -48.37503 l 49.38228, -48.37503l 0, 0 z m -53.97599, -21.37502 l 21.82008, 21.37502 l -21.82008, 21.37502 l 0, -42.75003l 0, 0 z m 21.82008, 118.12508 l -21.82008, 21.37457 l 0, -42.74959 l 21.82008, 21.37502 z");

            // Draw with a Scale transform 
            canvas.Scale(info.Width / 230f);
            // The canvas is scaled by width over 230 before drawing; a 345-pixel-wide surface
            // gives a scale of 1.5.
            canvas.DrawPath(path, pathPaint);
        }
    }
}
