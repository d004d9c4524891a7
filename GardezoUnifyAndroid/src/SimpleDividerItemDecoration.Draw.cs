/*
 * Draws the m_divider drawable after each child of a RecyclerView: below it for vertical lists, or
 * to its right for horizontal ones. The divider spans the parent's width or height inside its
 * padding.
 */
using Android.Graphics;
using AndroidX.RecyclerView.Widget;

namespace Gardezo.UnifyAndroid
{
    public partial class SimpleDividerItemDecoration
    {
        void DrawVertical(Canvas canvas, RecyclerView parent)
        {
            int left = parent.PaddingLeft;
            int right = parent.Width - parent.PaddingRight;
            for (int i = 0; i < parent.ChildCount; i++)
            {
                // For example, a child whose bottom is at 120 with a 2-pixel divider gets bounds
                // from 120 to 122; the last child gets a divider too.
                int top = parent.GetChildAt(i).Bottom;
                m_divider.SetBounds(left, top, right, top + m_divider.IntrinsicHeight);
                m_divider.Draw(canvas);
            }
        }

        void DrawHorizontal(Canvas canvas, RecyclerView parent)
        {
            int top = parent.PaddingTop;
            int bottom = parent.Height - parent.PaddingBottom;
            for (int i = 0; i < parent.ChildCount; i++)
            {
                int left = parent.GetChildAt(i).Right;
                m_divider.SetBounds(left, top, left + m_divider.IntrinsicWidth, bottom);
                m_divider.Draw(canvas);
            }
        }
    }
}
