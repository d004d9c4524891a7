// Stand-in for OxyPlot.Xamarin.Forms.Platform.Android (PlotViewRenderer) and OxyPlot.Xamarin.Android (PlotView): the plot model is attached and updated, not drawn.
using System.ComponentModel;
using OxyPlot;
using Xamarin.Forms.Platform.Android;

namespace OxyPlot.Xamarin.Android
{
    public class PlotView : global::Android.Views.View, IPlotView
    {
        private PlotModel m_model;

        public PlotView(global::Android.Content.Context context) : base(context)
        {
        }

        public PlotModel Model
        {
            get => m_model;
            set
            {
                if (m_model != value)
                {
                    ((IPlotModel)m_model)?.AttachPlotView(null);
                    m_model = value;
                    ((IPlotModel)value)?.AttachPlotView(this);
                    InvalidatePlot();
                }
            }
        }

        public IPlotController Controller { get; set; }

        public PlotModel ActualModel => m_model;

        Model IView.ActualModel => m_model;

        public IController ActualController => Controller ??= new PlotController();

        public OxyRect ClientArea => new OxyRect(0, 0, Width, Height);

        /// <summary>
        /// This stub only updates the model under its SyncRoot; the OxyPlot view would also
        /// invalidate itself so the plot is redrawn.
        /// </summary>
        public void InvalidatePlot(bool updateData = true)
        {
            if (m_model != null)
            {
                lock (m_model.SyncRoot)
                {
                    ((IPlotModel)m_model).Update(updateData);
                }
            }
        }

        /// <summary>
        /// These tracker, zoom rectangle, cursor and clipboard methods have empty bodies in this
        /// stub, so nothing is shown or changed, unlike the OxyPlot view.
        /// </summary>
        public void HideTracker()
        {
        }

        public void ShowTracker(TrackerHitResult trackerHitResult)
        {
        }

        public void HideZoomRectangle()
        {
        }

        public void ShowZoomRectangle(OxyRect rectangle)
        {
        }

        public void SetCursorType(CursorType cursorType)
        {
        }

        public void SetClipboardText(string text)
        {
        }
    }
}

namespace OxyPlot.Xamarin.Forms.Platform.Android
{
    public class PlotViewRenderer : ViewRenderer<global::OxyPlot.Xamarin.Forms.PlotView, global::OxyPlot.Xamarin.Android.PlotView>
    {
        public PlotViewRenderer() : base(global::Android.App.Application.Context)
        {
        }

        public static void Init()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<global::OxyPlot.Xamarin.Forms.PlotView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new global::OxyPlot.Xamarin.Android.PlotView(Context));
                }
                Control.Model = Element.Model;
                Control.Controller = Element.Controller;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == nameof(Element.Model))
            {
                Control.Model = Element.Model;
            }
            else if (e.PropertyName == nameof(Element.Controller))
            {
                Control.Controller = Element.Controller;
            }
        }
    }
}
