/*
 * A message filter that reroutes mouse-wheel input to the window under the cursor instead of the
 * window that received it. Constructing the component registers it with the application, and
 * Dispose removes it. PreFilterMessage reads the cursor position from each wheel message. When a
 * different window lies at that position, it forwards the message there with SendMessage and
 * swallows the original.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace WellaDor
{
    public class MouseWheelBehaviorCorrector : Component, IMessageFilter
    {
        #region Windows API Declarations

        //--------------  API IMPORTS  -----------//

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr WindowFromPoint(Point p);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        #endregion

        #region Constants Declarations

        //--------------  MS CONSTANTS  -----------//

        const int WM_MOUSEWHEEL = 0x020A;
        /// <summary>
        /// Horizontal wheel messages get the same treatment as vertical WM_MOUSEWHEEL ones.
        /// </summary>
        const int WM_MOUSEHWHEEL = 0x020E;

        #endregion

        #region Event Handling

        private void __DetachFromApplication()
        {
            Application.RemoveMessageFilter(this);
        }

        private void __AttachToApplication()
        {
            Application.AddMessageFilter(this);
        }

        public bool PreFilterMessage(ref Message m)
        {
            int WM = m.Msg;
            bool bResult;
            if ((WM == WM_MOUSEWHEEL || WM == WM_MOUSEHWHEEL))
            {
                // For wheel messages, lParam packs screen x in its low 16 bits and y in the next
                // 16. Point(int) unpacks them, and the unchecked cast keeps the low 32 bits of a
                // 64-bit value.
                IntPtr hWinUnderMouse = WindowFromPoint(new Point(unchecked((int)m.LParam.ToInt64())));
                // When the target is already under the cursor, returning false lets normal
                // dispatch proceed.
                if (hWinUnderMouse == m.HWnd)
                    bResult = false;
                else
                {
                    UInt32 uiWM = Convert.ToUInt32(m.Msg);
                    SendMessage(hWinUnderMouse, uiWM, m.WParam, m.LParam);
                    // Returning true stops normal dispatch, so only the window under the cursor
                    // scrolls.
                    bResult = true;
                }
            }
            else
                bResult = false;

            return bResult;
        }

        #endregion

        #region Constructors

        public MouseWheelBehaviorCorrector()
        {
            InitializeComponent();
            this.__AttachToApplication();
        }

        public MouseWheelBehaviorCorrector(IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);

            InitializeComponent();

            __AttachToApplication();
        }

        #endregion

        #region Instance Property Declarations


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {

                if (components != null)
                {
                    components.Dispose();
                    // Both constructors call InitializeComponent, which sets components, so a
                    // normal Dispose reaches this removal.
                    this.__DetachFromApplication();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Auto-Generated Code

        //Required by the Windows.Forms Class Composition Designer
        private System.ComponentModel.IContainer components;

        //NOTE: The following procedure is required by the Windows.Forms Class Composition Designer
        //It can be modified using the Windows.Forms Class Composition Designer.  
        //Do not modify it using the code editor.
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
