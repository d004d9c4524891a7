/*
 * Renders a CustomPlotView with OxyPlot's Android plot view and hands the native control back to
 * the element as its IPlotView. Down, move and up positions are reported to the element before
 * normal touch handling.
 */
using System;
using Android.Content;
using Android.Views;
using Gardezo.UnifyMobile.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using OxyPlot;

namespace Gardezo.UnifyAndroid.ViewRenderers
{
    public class CustomPlotViewRenderer : OxyPlot.Xamarin.Forms.Platform.Android.PlotViewRenderer
    {
        CustomPlotView Element => (CustomPlotView)base.Element;

        protected override void OnElementChanged(ElementChangedEventArgs<OxyPlot.Xamarin.Forms.PlotView> e)
        {
            base.OnElementChanged(e);

            if (Element != null && Control != null)
            {
                Element.IPlotView = Control;
            }
        }

        /// <summary>
        /// Events are only observed here, and the base result still decides interception, so the
        /// plot keeps its usual touch handling; coordinates are in this view's pixels.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    Element.TouchDown(e.GetX(), e.GetY());
                    break;
                case MotionEventActions.Move:
                    Element.TouchMove(e.GetX(), e.GetY());
                    break;
                case MotionEventActions.Up:
                    Element.TouchUp(e.GetX(), e.GetY());
                    break;
            }

            return base.OnInterceptTouchEvent(e);
        }
    }
}
