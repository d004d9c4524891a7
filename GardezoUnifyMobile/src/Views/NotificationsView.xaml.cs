/*
 * Binds a NotificationsViewModel and paints a watermark on a SkiaSharp surface. OnPainting clears
 * the surface on each paint, parses a fixed SVG path and fills it in the PageWatermarkColor
 * application resource, scaled to the surface width.
 */
using Gardezo.Platform;
using Gardezo.UnifyMobile.Views.Controls;
using static Gardezo.UnifyShared.AppResources;
using Gardezo.UnifyShared.ViewModels;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Gardezo.UnifyMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class NotificationsView : PageView
    {
        public NotificationsView(Page page, NotificationsViewModel vm) : base(page)
        {
            this.InitializeComponent();

            this.BindingContext = vm;
        }

        void OnPainting(object s, SKPaintSurfaceEventArgs e)
        {
            // Info holds the surface size in pixels. Only its Width is used: the canvas is scaled
            // uniformly by Width / 230, so a 460-pixel-wide surface draws the path at twice its
            // own units, whatever the height.
            SKImageInfo info = e.Info;
            // A new paint and path are created and disposed on every paint event, and the path
            // data is parsed again each time.
            SKCanvas canvas = e.Surface.Canvas;

            // With no argument the surface is cleared to transparent, so the previous frame's
            // drawing is removed before the path is drawn again.
            canvas.Clear();

            // Define color for watermark
            SKColor skColor = ((Color)Xamarin.Forms.Application.Current.Resources["PageWatermarkColor"]).ToSKColor();
            using SKPaint paint = new SKPaint() { Style = SKPaintStyle.Fill, StrokeCap = SKStrokeCap.Butt, Color = skColor };

            // Get svg path data and parse into SKPath object
            using SKPath canvasPath = SKPath.ParseSvgPathData(
"m 195, 167.74218 l -16.7747, -21.16725 c -1.64458, -2.35191 -2.63133, -5.03982 -2.63133, -8.06372" +
"l0, -43.67846c 0, -27.21504 -17.76145, -51.4062 -43.41687, -58.79793 l 0, -17.1354c" +
"0, -9.40767-7.56506, -16.79941 -16.44578, -16.79941 s -16.44578, 7.72773 -16.44578, 16.79941" +
"l0, 16.79941c -25.98434, 7.72773 -43.74579, 31.91888 -43.41687, 59.13392 l 0, 43.67846" +
"c 0, 3.02389-.98675, 5.7118-2.63133, 8.06372l -16.7747, 21.16725" +
"c -1.31566, 1.67994-2.30241, 4.03186-2.30241, 6.38378l 0, 26.54307" +
"l 163.8, 0 l 0, -26.54307 c -.65783-2.35191-1.64458-4.70383-2.96024-6.38378l 0, 0" +
"z m -86.17591, -148.84277 c 0, -3.69587 2.96024,-6.71976 6.57831,-6.71976" +
"s 6.57831, 3.02389 6.57831, 6.71976l0, 15.11947" +
"c -4.60481-.67198-8.88072-.67198-13.48554, 0l 0, -15.11947" +
"l .32892, 0z m 78.61084, 171.35398" +
"l -144.06506, 0 l 0,-16.12743l 16.7747, -21.16725" +
"c 3.28916-4.03186 4.93373-9.07168 4.93373-14.44749l0, -43.67846" +
"c 0, -28.22301 22.36626, -51.4062 50.3241, -51.4062" +
"s 50.3241, 22.84719 50.3241, 51.4062l0, 43.67846" +
"c 0, 5.37581 1.64458, 10.41563 4.93373, 14.44749" +
"l 16.7747, 21.16725" +
"l 0, 16.12743" +
"l 0, 0z m -78.61084, -135.40324" +
"l 0, 10.07965" +
"c 20.06386, 0 36.50964, 16.79941 36.50964, 37.29469" +
"c 0, 0 0, 0 0, 0" +
"l 9.86747, 0" +
"c 0 -26.20708-20.72168 -47.37433-46.3771 -47.37433" +
"c 0, 0 0, 0 0, 0 l 0, 0z" +
"m 6.57831, 164.9702" +
"c -9.53856, 0-17.10362-7.72773 -17.10362 -17.47139" +
"l -9.86747 , 0" +
"c 0, 15.11947 12.16988, 27.55103 26.97109, 27.55103" +
"c 14.8012, 0 26.97109 -12.43156 26.97109 -27.55103" +
"l -9.86747, 0c 0, 9.74365-7.56506, 17.47139-17.10362, 17.47139z");

            // Scale the SKPath so that it is contained by the canvas
            canvas.Scale(info.Width / 230f);

            // Draw path
            canvas.DrawPath(canvasPath, paint);
        }
    }
}
