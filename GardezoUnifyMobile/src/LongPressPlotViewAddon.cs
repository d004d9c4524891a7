/*
 * Detects a long press on an OxyPlot view from touch start, move and end calls. Started arms a
 * one-shot 600 ms timer, Delta tracks the latest point and Completed cancels the timer. The
 * timeout raises LongPress if the finger stayed near its starting point.
 */
using OxyPlot;
using System;
using System.Threading;

namespace Gardezo.UnifyMobile
{
    public class LongPressPlotViewAddon
    {
        /// <summary>
        /// Time before 'long press' notification will be emitted
        /// </summary>
        private const int TIME_THRESHOLD_MS = 600;

        private const double MOVEMENT_THRESHOLD = 10;

        private Timer m_timer;

        private ScreenPoint m_startPosition;
        private ScreenPoint m_endPosition;


        public event EventHandler<ScreenPoint> LongPress;


        public LongPressPlotViewAddon()
        {
        }

        public void Started(ScreenPoint p)
        {
            m_endPosition = m_startPosition = p;
            m_timer = new Timer(OnTimeout, null, TIME_THRESHOLD_MS, Timeout.Infinite);
        }

        public void Delta(ScreenPoint p)
        {
            m_endPosition = p;
        }

        void OnTimeout(object state)
        {
            StopTimer();

            // A start of (100,100) and an end of (106,108) are exactly 10 apart, which is not
            // below the threshold, so no event fires. The timer callback runs on a thread-pool
            // thread, so LongPress handlers do too.
            if (m_endPosition.DistanceTo(m_startPosition) < MOVEMENT_THRESHOLD)
            {
                LongPress?.Invoke(this, m_endPosition);
            }
        }

        public void Completed(ScreenPoint p)
        {
            StopTimer();
        }

        void StopTimer()
        {
            if (m_timer != null)
            {
                m_timer.Dispose();
                m_timer = null;
            }
        }
    }
}
