using System;
using System.Linq;
using Android.Content;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;
using Gardezo.UnifyMobile.Views.Controls;
using Android.Widget;
using Android.Content.Res;
using View = Android.Views.View;
using ListView = Xamarin.Forms.ListView;

namespace Gardezo.UnifyAndroid.ViewRenderers
{
    public class AdvancedListViewRenderer : ListViewRenderer
    {
        /// <summary>
        /// Fires every 2000 ms while a drag sits in the lower part of the list; it stays disabled
        /// until then.
        /// </summary>
        System.Timers.Timer m_scrollTimer = new System.Timers.Timer(2000) { AutoReset = true, Enabled = false };

        public AdvancedListViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);

            // Detach old event handlers
            if (e.OldElement != null)
            {
                // Control belongs to the old element here, so the handler is removed before it is
                // added again for the new one.
                Control.ItemLongClick -= OnItemLongClick;
            }

            // Attach new event handlers
            if (e.NewElement != null)
            {
                Control.ItemLongClick += OnItemLongClick;
            }
        }

        void OnDrag(object sender, Android.Views.View.DragEventArgs e)
        {
            View senderView = (View)sender;

            switch (e.Event.Action)
            {
                // When the drag ends, stop auto-scroll and detach both drag handlers so the next
                // long press starts clean.
                case global::Android.Views.DragAction.Ended:
                    m_scrollTimer.Stop();
                    m_scrollTimer.Elapsed -= OnScrollDownElapsed;
                    m_scrollTimer.Enabled = false;
                    Control.Drag -= OnListViewDrag;
                    senderView.Drag -= OnDrag;
                    break;
                // The list-wide drag listener is attached once the dragged view reports Entered;
                // removing it first keeps one subscription however often the drag re-enters.
                case DragAction.Entered:
                    Control.Drag -= OnListViewDrag;
                    Control.Drag += OnListViewDrag;
                    break;
            }
        }

        void OnListViewDrag(object sender, Android.Views.View.DragEventArgs e)
        {
            global::Android.Graphics.Rect hitRect = new global::Android.Graphics.Rect();
            this.GetHitRect(hitRect);
            Console.WriteLine("Touch Location: {0}, {1} | Rect: {2}", e.Event.GetX(), e.Event.GetY(), hitRect.FlattenToString());

            // Auto-scroll starts when the touch is below 70% of the hit rect's bottom, for example
            // y greater than 700 when Bottom is 1000; the Enabled check keeps Elapsed from being
            // subscribed twice.
            if (e.Event.GetY() > hitRect.Bottom*0.7 && !m_scrollTimer.Enabled)
            {
                // Begin timer that scrolls the list down.
                m_scrollTimer.Elapsed += OnScrollDownElapsed;
                m_scrollTimer.Enabled = true;
                m_scrollTimer.Start();
            }
        }

        public new AdvancedListView Element
        {
            get { return (AdvancedListView)base.Element; }
        }

        void OnScrollDownElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Scrolls to the last item in the source, on the main thread since the timer runs on a
            // pool thread; this fails if ItemsSource is empty or null.
            Device.BeginInvokeOnMainThread(() => Element.ScrollTo(Element.ItemsSource.Cast<object>().Last(), ScrollToPosition.End, true));
        }

        void OnItemLongClick(object sender, AdapterView.ItemLongClickEventArgs args)
        {
            // The drag payload carries the long-pressed row position as text.
            var dragData = ClipData.NewPlainText("Position", args.Position.ToString());
            args.View.Drag += OnDrag;
            args.View.StartDrag(dragData, new View.DragShadowBuilder(args.View), null, 0);
        }
    }
}
