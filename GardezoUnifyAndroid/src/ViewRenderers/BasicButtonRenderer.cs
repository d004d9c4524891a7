/*
 * Shows a BasicButton as an inflated native Button and turns touches into the element's Command
 * and LongPressCommand. Each touch goes first to a GestureDetector, which raises OnLongPress, and
 * then through OnTouch. There m_wasDown tracks a press that began on the button, and a release
 * inside the button's bounds runs Command. A long press runs LongPressCommand and clears
 * m_wasDown, so the release that follows does not also run Command. Padding is copied from the
 * element on attach and whenever it changes.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Gardezo.UnifyMobile.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;
using Android.Widget;
using View = Android.Views.View;

namespace Gardezo.UnifyAndroid.ViewRenderers
{
    public class BasicButtonRenderer : ViewRenderer<BasicButton, Android.Widget.Button>, Android.Views.View.IOnTouchListener
        , GestureDetector.IOnGestureListener
    {
        protected Android.Widget.Button RootLayout { get; set; }
        protected GestureDetector NativeGestureDetector { get; set; }
        /// <summary>
        /// Set on Down and cleared on Up or on a long press; a release only runs Command while this
        /// is set.
        /// </summary>
        bool m_wasDown;

        public BasicButtonRenderer(Context context) : base(context)
        {
            LayoutInflater inflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
            // Inflated without a parent, so the layout parameters on the root of the layout file
            // are not applied.
            RootLayout = (Android.Widget.Button)inflater.Inflate(Resource.Layout.basic_button, null, false);
            NativeGestureDetector = new GestureDetector(Context, this);
        }

        protected void ExecuteCommand(System.Windows.Input.ICommand command, object parameter)
        {
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<BasicButton> e)
        {
            base.OnElementChanged(e);
            this.RootLayout.SetOnTouchListener(this);

            SetNativeControl(RootLayout);
            // Convert.ToInt32 rounds halves to even, so padding of 2.5 becomes 2 pixels and 3.5
            // becomes 4.
            Control.SetPadding(Convert.ToInt32(Element.Padding.Left), Convert.ToInt32(Element.Padding.Top), Convert.ToInt32(Element.Padding.Right), Convert.ToInt32(Element.Padding.Bottom));
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender,e);

            if(e.PropertyName == Xamarin.Forms.Layout.PaddingProperty.PropertyName)
            {
                Control.SetPadding(Convert.ToInt32(Element.Padding.Left), Convert.ToInt32(Element.Padding.Top), Convert.ToInt32(Element.Padding.Right), Convert.ToInt32(Element.Padding.Bottom));
            }
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            // The detector sees every event first so it can time a long press; its return value is
            // ignored.
            this.NativeGestureDetector.OnTouchEvent(e);

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    m_wasDown = true;
                    break;
                case MotionEventActions.Up:
                    if(m_wasDown)
                    {
                        var rect = new Android.Graphics.Rect(RootLayout.Left, RootLayout.Top, RootLayout.Right, RootLayout.Bottom);
                        // Touch coordinates are relative to the view, so they are shifted by its
                        // Left and Top to match the rect in parent coordinates. For example, Left
                        // 10 and x 5 tests point 15.
                        if (rect.Contains(RootLayout.Left + (int)e.GetX(), v.Top + (int)e.GetY()))
                        {
                            ExecuteCommand(Element.Command, Element.CommandParameter);
                        }
                    }
                    m_wasDown = false;
                    break;
            }
            
            // Returning false leaves the event to the Button's own handling as well.
            return false;
        }

        public bool OnDown(MotionEvent e)
        {
            return true;
        }

        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            return false;
        }

        public void OnLongPress(MotionEvent e)
        {
            ExecuteCommand(Element.LongPressCommand, Element.LongPressCommandParameter);
            m_wasDown = false;
        }

        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            return false;
        }

        public void OnShowPress(MotionEvent e)
        {
        }

        public bool OnSingleTapUp(MotionEvent e)
        {
            return false;
        }
    }
}
