/*
 * Extends the Xamarin.Forms PlotView with a bindable long-press command and a one-direction zoom.
 * Raw touch coordinates arrive through TouchDown, TouchMove and TouchUp and go to a long-press
 * helper, which raises GestureLongPress. A custom controller adds the zoom manipulator on each
 * touch-down, once IPlotView has been set.
 */
using System;
using OxyPlot;
using OxyPlot.Xamarin.Forms;
using Xamarin.Forms;
using Point = Xamarin.Forms.Point;

using AppResources = Gardezo.UnifyShared.AppResources;
using System.Windows.Input;
using Xamarin.Essentials;

namespace Gardezo.UnifyMobile.Views
{
    [Gardezo.Platform.Preserve(AllMembers = true)]
    public class CustomPlotView : PlotView
    {

        /// <summary>
        /// Stays null until IPlotView is assigned, and until then touches cause no zoom.
        /// </summary>
        OneDirectionZoomTouchManipulator m_oneDirZoomer;

        #region LongPressCommand

        /// <summary>
        /// Defaults to null, so a long press does nothing until a command is bound.
        /// </summary>
        public static BindableProperty LongPressCommandProperty =
            BindableProperty.Create(
                nameof(LongPressCommand),
                typeof(ICommand),
                typeof(CustomPlotView),
                null,
                propertyChanging: null);

        #endregion

        LongPressPlotViewAddon m_longPressAddon;
        public CustomPlotView()
        {
            m_longPressAddon = new LongPressPlotViewAddon();
            m_longPressAddon.LongPress += (s, e) => GestureLongPress();

            // The controller's touch-down binding adds the one-direction manipulator only if it
            // exists when the touch starts.
            Controller = new PlotController();
            var command = new DelegatePlotCommand<OxyTouchEventArgs>((view, controller, args) =>
            {
                if (m_oneDirZoomer != null)
                    controller.AddTouchManipulator(view, m_oneDirZoomer, args);
            });

            Controller.BindTouchDown(command);
        }

        OxyPlot.IPlotView m_iplotView;
        public IPlotView IPlotView
        {
            get { return m_iplotView; }
            // Each assignment builds a new zoom manipulator for the new view, replacing the old
            // one.
            set
            {
                m_iplotView = value;
                m_oneDirZoomer = new OneDirectionZoomTouchManipulator(value);
            }
        }

        /// <summary>
        /// Marshalled to the main thread through the dispatcher; the command runs only if bound and
        /// CanExecute(null) returns true.
        /// </summary>
        public void GestureLongPress()
        {
            AppResources.MainThreadDispatcher.Invoke(() =>
            {
                Console.WriteLine("Long Press");
                if (LongPressCommand != null && LongPressCommand.CanExecute(null))
                    LongPressCommand.Execute(null);
            });
        }
        public ICommand LongPressCommand
        {
            get { return (ICommand)GetValue(LongPressCommandProperty); }
            set { SetValue(LongPressCommandProperty, value); }
        }



        /// <summary>
        /// TouchDown, TouchMove and TouchUp feed the helper in order; TouchDown also passes the
        /// start point to the zoom manipulator.
        /// </summary>
        public void TouchDown(float x, float y)
        {
            m_longPressAddon.Started(new ScreenPoint(x, y));

            if (m_oneDirZoomer != null)
                m_oneDirZoomer.Touched(new ScreenPoint(x, y));
        }
        public void TouchMove(float x, float y)
        {
            m_longPressAddon.Delta(new ScreenPoint(x, y));
        }
        public void TouchUp(float x, float y)
        {
            m_longPressAddon.Completed(new ScreenPoint(x, y));
        }



    }
}
