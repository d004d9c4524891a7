/*
 * Feeds raw touch positions to a Wheel element. OnInterceptTouchEvent returns true
 * unconditionally, so child views never receive touches and every event reaches OnTouchEvent.
 * OnTouchEvent passes down, move and up coordinates to the element's Down, Move and Up, then
 * returns true to keep the rest of the gesture.
 */
using System;
using Android.Content;
using Android.Views;
using Gardezo.UnifyMobile.Views.Controls;
using Xamarin.Forms.Platform.Android;

namespace Gardezo.UnifyAndroid.ViewRenderers
{
    public class WheelRenderer : VisualElementRenderer<Wheel>
    {
        public WheelRenderer(Context context) : base(context)
        {
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return true;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    Element.Down(e.GetX(), e.GetY());
                    break;
                case MotionEventActions.Move:
                    Element.Move(e.GetX(), e.GetY());
                    break;
                case MotionEventActions.Up:
                    Element.Up(e.GetX(), e.GetY());
                    break;
            }

            return true;
        }
    }
}
