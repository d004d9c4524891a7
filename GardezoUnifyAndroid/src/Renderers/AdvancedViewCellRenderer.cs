/*
 * Hooks each list cell's native view into drag-and-drop reordering for the parent
 * AdvancedListView. GetCellCore subscribes to the view's Drag event and the cell's Disappearing
 * event. The first Entered event on any cell stores that cell's item index in the list's
 * DragStartIndex. A Drop then looks up the target index, resets DragStartIndex to -1 and runs
 * DragDropCommand with both indices. Dispose unhooks the handlers when the cell disappears or has
 * no parent list.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Gardezo.UnifyMobile.Views.Controls;
using Gardezo.UnifyShared;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Gardezo.UnifyAndroid.Renderers
{
    public class AdvancedViewCellRenderer : ViewCellRenderer, IDisposable
    {
        /// <summary>
        /// Only the view from the latest GetCellCore call is kept, so Dispose unhooks Drag from
        /// that view alone.
        /// </summary>
        Android.Views.View m_cellView;

        protected override Android.Views.View GetCellCore(Xamarin.Forms.Cell item, Android.Views.View convertView, ViewGroup parent, Context context)
        {
            m_cellView = base.GetCellCore(item, convertView, parent, context);

            // Removing before adding keeps a single subscription when the same view or cell comes
            // back through GetCellCore.
            m_cellView.Drag -= OnCellViewDrag;
            m_cellView.Drag += OnCellViewDrag;
            Cell.Disappearing -= OnCellDisappearing;
            Cell.Disappearing += OnCellDisappearing;

            Console.WriteLine("Creating cell {0} using renderer {1}", Cell.Id, this.GetHashCode());

            return m_cellView;
        }

        /// <summary>
        /// A null parent gives null here, but a parent of any other type makes the cast throw.
        /// </summary>
        AdvancedListView ParentList => (AdvancedListView)Cell.Parent;
        
        void OnCellViewDrag (object sender, Android.Views.View.DragEventArgs e)
        {
            if(ParentList == null)
            {
                Dispose();
                return;
            }

            switch (e.Event.Action)
            {
                case global::Android.Views.DragAction.Started:
                    // Marking Started as handled keeps this view receiving the later events of the
                    // same drag.
                    e.Handled = true;
                    break;
                case global::Android.Views.DragAction.Entered:
                    // -1 means no start has been recorded yet. Only the first cell entered sets
                    // it; for example, starting on the third item stores 2.
                    if(-1 == ParentList.DragStartIndex)
                    {
                        ParentList.DragStartIndex = ParentList.ItemsSource.Cast<object>().ToList().IndexOf(Cell.BindingContext);
                    }
                    break;
                case global::Android.Views.DragAction.Drop:
                    if(ParentList.DragDropCommand != null)
                    {
                        Console.WriteLine("ExecutingCommand of cell {0} with renderer {1}", Cell.Id, this.GetHashCode());
                        if (-1 != ParentList.DragStartIndex)
                        {
                            // Dropping onto the cell whose item is at index 5 after starting at 2
                            // passes ReorderArgs(2, 5).
                            ReorderArgs args = new ReorderArgs(ParentList.DragStartIndex, ParentList.ItemsSource.Cast<object>().ToList().IndexOf(Cell.BindingContext));
                            // The start index is reset before CanExecute, so a refused command
                            // still leaves the next drag starting fresh.
                            ParentList.DragStartIndex = -1;

                            if (ParentList.DragDropCommand.CanExecute(args))
                            {
                                ParentList.DragDropCommand.Execute(args);
                            }
                        }
                    }
                    break;
            }
        }

        void OnCellDisappearing(object sender, EventArgs e)
        {
            Dispose();
        }

        public void Dispose()
        {
            Cell.Disappearing -= OnCellDisappearing;
            if (m_cellView != null)
            {
                m_cellView.Drag -= OnCellViewDrag;
                Console.WriteLine("Disposing cell {0} with renderer {1}", Cell.Id, this.GetHashCode());
            }
        }
    }
}
