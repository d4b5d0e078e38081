using System;
using System.Windows.Forms;

namespace PhotoAnalyzer
{
    /// <summary>
    /// A status label whose shown text changes at most once per UpdateInterval ms. It is set on
    /// every mouse move (cursor coordinates); a text that comes sooner is shown when the interval
    /// has passed, and only the last one of those is shown.
    /// </summary>
    public class ToolStripSlowLabel : ToolStripStatusLabel
    {
        const int UpdateInterval = 100; // ms

        Timer mTimer;
        string mPendingText;
        DateTime mLastUpdate = DateTime.MinValue;

        public override string Text
        {
            set
            {
                DateTime now = DateTime.Now;
                double elapsed = (now - mLastUpdate).TotalMilliseconds;
                if (elapsed >= UpdateInterval || elapsed < 0)
                {
                    mTimer?.Stop();
                    mLastUpdate = now;
                    base.Text = value;
                    return;
                }

                mPendingText = value;
                if (mTimer == null)
                {
                    mTimer = new Timer();
                    mTimer.Tick += mTimer_Tick;
                }
                if (!mTimer.Enabled)
                {
                    mTimer.Interval = Math.Max(1, UpdateInterval - (int)elapsed);
                    mTimer.Start();
                }
            }
        }

        void mTimer_Tick(object sender, EventArgs e)
        {
            mTimer.Stop();
            mLastUpdate = DateTime.Now;
            base.Text = mPendingText;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && mTimer != null)
            {
                mTimer.Dispose();
                mTimer = null;
            }
            base.Dispose(disposing);
        }
    }
}
