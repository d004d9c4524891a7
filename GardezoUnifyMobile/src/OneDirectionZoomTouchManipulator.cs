using System;
using OxyPlot;

namespace Gardezo.UnifyMobile
{
    /// <summary>
    /// Pinch zoom along one axis only: the direction in which the fingers first spread or close,
    /// kept until the next touch.
    /// </summary>
    public class OneDirectionZoomTouchManipulator : TouchManipulator
    {
        private bool? m_isHorizontal;

        public OneDirectionZoomTouchManipulator(IPlotView plotView) : base(plotView)
        {
        }

        /// <summary>
        /// A new touch; the next pinch chooses the direction again.
        /// </summary>
        public void Touched(ScreenPoint point)
        {
            m_isHorizontal = null;
        }

        public override void Delta(OxyTouchEventArgs e)
        {
            if (m_isHorizontal == null && (e.DeltaScale.X != 1 || e.DeltaScale.Y != 1))
            {
                m_isHorizontal = Math.Abs(e.DeltaScale.X - 1) >= Math.Abs(e.DeltaScale.Y - 1);
            }

            e.DeltaScale = m_isHorizontal == true ? new ScreenVector(e.DeltaScale.X, 1) : new ScreenVector(1, e.DeltaScale.Y);
            base.Delta(e);
        }
    }
}
