/*
 * Shows the calibration page for a CalibrationViewModel: taps on calibration collections in the
 * page's list run the view model's identify command, and a SkiaSharp paint handler draws a filled
 * vector watermark behind the content. The view model is passed in, kept in a field and set as the
 * binding context, so the XAML bindings and the tap handler use the same instance.
 */
using Gardezo.UnifyShared;
using Gardezo.UnifyShared.Models.Calibration;
using Gardezo.UnifyShared.ViewModels.Calibration;
using Gardezo.UnifyMobile.Views.Controls;
using OxyPlot;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using AppResources = Gardezo.UnifyShared.AppResources;

namespace Gardezo.UnifyMobile.Views
{
    [Gardezo.Platform.Preserve(AllMembers = true)]
	public partial class CalibrationView : PageView
	{
        /// <summary>
        /// Set once in the constructor and used by the tap handler to reach IdentifyCommand.
        /// </summary>
        CalibrationViewModel m_vm;

        /// <summary>
        /// The hosting page goes to the PageView base, and the view model supplied here becomes the
        /// binding context.
        /// </summary>
        public CalibrationView(Page page, CalibrationViewModel vm) : base(page)
        {


            // The XAML elements must exist before BindingContext is set so their bindings resolve
            // against the view model.
            InitializeComponent();

            m_vm = vm;
            BindingContext = m_vm;
        }

        /// <summary>
        /// Only tapped items that are CalCollection instances are passed to IdentifyCommand as its
        /// parameter; other item types are ignored.
        /// </summary>
        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The type test also keeps a null item out of the command.
            if (e.Item is CalCollection)
            {
                m_vm.IdentifyCommand.Execute(e.Item);
            }
        }

        // ***** Paint the background of page
        void OnPainting(object s, SKPaintSurfaceEventArgs e)
        {
            // Do ordinary drawing
            SKImageInfo info = e.Info;
            // The canvas belongs to the surface for this paint pass only, so it is not stored.
            SKCanvas canvas = e.Surface.Canvas;
            // Clearing first stops earlier frames showing through, since the whole surface is
            // redrawn on each paint.
            canvas.Clear();

            // Create the SKPaint object
            var paintColor = ((Color)(Application.Current.Resources["PageWatermarkColor"])).ToSKColor();
            using SKPaint pathPaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                StrokeCap = SKStrokeCap.Butt,
                Color = paintColor
            };
            using SKPath path = SKPath.ParseSvgPathData("m200.20991,85.29089l-54.48508,0l0,-2.8199c0,-2.49555 -2.41728,-0.92464 -2.41728,-0.92464l-3.36712,2.619c-2.62927,1.96788 -4.36376,0.51557 -4.36376,0.51557c-0.6057,-0.46716 -1.20038,-0.73826 -1.77304,-0.88591l-3.22671,-43.487c0,-1.08681 -0.26155,-1.90253 -0.63047,-2.51976c4.69414,-2.97482 7.74465,-7.68756 7.74465,-12.99817c0,-8.98254 -8.68898,-16.29008 -19.37125,-16.29008c-10.68227,0 -19.37125,7.30754 -19.37125,16.29008c0,5.16538 2.87981,9.76678 7.3537,12.75128c-0.45152,0.64386 -0.7874,1.52977 -0.7874,2.76665l-3.82139,51.54248c0,0 -0.51209,20.61796 -23.19539,42.3542c0,0 -25.99811,23.50806 -25.99811,46.38678c0,21.28844 10.69604,43.37566 47.39844,49.42453c0,0 0.14316,0 0.2175,0c0.79016,0 1.4344,-0.56156 1.4344,-1.25867c0,-0.97547 -0.97462,-1.18121 -0.97462,-1.18121c-42.31335,-9.85876 -40.68623,-44.29546 -40.68623,-44.29546c-0.00826,-23.56615 27.78216,-46.837 27.78216,-46.837c24.19754,-21.22309 24.97944,-43.69759 24.97944,-43.69759l0.23127,-3.47586l10.32711,0l0.23127,3.47586c0,0 0.7819,22.47692 24.97944,43.69759c0,0 27.79042,23.26843 27.78491,46.837c0,0 1.62437,34.43669 -40.68623,44.29546c0,0 -0.97462,0.20574 -0.97462,1.18121c0,0.69469 0.64149,1.25867 1.4344,1.25867c0.07158,0 0.21475,0 0.21475,0c36.70516,-6.04887 47.40395,-28.13609 47.40395,-49.42453c0,-22.88114 -25.99811,-46.38678 -25.99811,-46.38678c-22.68606,-21.73624 -23.19814,-42.3542 -23.19814,-42.3542l-0.09085,-1.24657c0.41573,-0.16217 0.83971,-0.39212 1.26645,-0.72131c0,0 1.73449,-1.45231 4.36376,0.51557l3.36712,2.61658c0,0 2.41728,1.57334 2.41728,-0.92464l0,-2.81748l54.48508,0c1.24994,0 2.2631,-0.89317 2.2631,-1.98966c0,-1.09891 -1.01316,-1.99209 -2.2631,-1.99209zm-81.8873,-70.81948c6.93522,0 12.58195,4.63045 12.58195,10.3235c0,4.3182 -3.25424,8.02159 -7.85753,9.55862c-1.1756,-1.16185 -2.88256,-1.89769 -4.7905,-1.89769c-1.89142,0 -3.58462,0.72373 -4.76022,1.86622c-4.55098,-1.55639 -7.75841,-5.24042 -7.75841,-9.52957c0.00275,-5.69306 5.64674,-10.32108 12.5847,-10.32108zm-5.1787,70.81948l2.76968,-41.94271c0.72959,0.24931 1.51699,0.39454 2.34569,0.39454c0.67452,0 1.32427,-0.09198 1.93547,-0.26142l2.75867,41.81201l-9.80952,0l0,-0.00242z");

            // Draw with a Scale transform 
            canvas.Scale(info.Width / 230f);
            // The path is drawn after the canvas is scaled by the surface width over 230, so its
            // coordinates grow with the view; for example, a 460-pixel-wide surface gives a scale
            // of 2 and each path unit covers two pixels.
            canvas.DrawPath(path, pathPaint);
        }


    }

}
