/*
 * Extends the list view so that each cell learns its row position, and exposes a bindable reorder
 * command and a drag start position. SetupContent stamps the index onto each cell as the list sets
 * it up for an item. The drag command and start position are only stored here.
 */
using System;
using GalaSoft.MvvmLight.Command;
using Gardezo.Platform;
using Gardezo.UnifyShared;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Controls
{
    [Gardezo.Platform.PreserveAttribute(AllMembers = true)]
    public class AdvancedListView : ListView
    {
        public static BindableProperty DragDropCommandProperty = BindableProperty.Create("DragDropCommand", typeof(RelayCommand<ReorderArgs>), typeof(AdvancedListView), null);
        public RelayCommand<ReorderArgs> DragDropCommand
        {
            get { return (RelayCommand<ReorderArgs>)GetValue(DragDropCommandProperty); }
            set { SetValue(DragDropCommandProperty, value); }
        }

        public int DragStartIndex { get; set; }

        public AdvancedListView()
        {
            // -1 lies outside the range of row indices, which start at 0.
            DragStartIndex = -1;
        }

        protected override void SetupContent(Cell content, int index)
        {
            // The cast on the next line requires every cell this list produces to be an
            // AdvancedViewCell; any other cell type throws InvalidCastException here.
            base.SetupContent(content, index);
            ((AdvancedViewCell)content).Index = index;
        }

        protected override void UnhookContent(Cell content)
        {
            Console.Write("UnhookContent -- ");
            base.UnhookContent(content);
        }
    }
}
