/*
 * Shows a single input port as a caption, an icon and a small square colored by state. Setting
 * IsActive enables the caption, swaps the icon and, when cleared, also clears the on flag. IsOn is
 * ignored while inactive, and both flags repaint through __UpdateControls.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace _151_MFC_Emulator.Controls
{
    public class InPortIndicatorUI : UserControl
    {
        /// <summary>
        /// Equals both the MinimumSize and the default Size set in InitializeComponent.
        /// </summary>
        public static readonly Size RecommendedSize = new Size(65, 50);

        #region Properties

        #region Caption

        private string mCaption = "In1";

        public string Caption
        {
            get { return mCaption; }
            set
            {
                if (value == mCaption) return;
                mCaption = value;
                labelNamePort.Text = value;
            }
        }

        #endregion

        #region IsActive

        private bool mActive;

        public bool IsActive
        {
            get { return mActive; }
            set
            {
                if (value == mActive) return;
                mActive = value;
                labelNamePort.Enabled = value;
                // Clearing the field directly means a deactivated port never stays on, and it
                // starts off when reactivated.
                if (!value) mOn = false;
                __UpdateControls();
            }
        }

        #endregion

        #region IsOn

        private bool mOn;

        public bool IsOn
        {
            get { return mOn; }
            set
            {
                // Turning on an inactive port is discarded, not deferred.
                if (!mActive) return;
                if (value == mOn) return;
                mOn = value;
                __UpdateControls();
            }
        }

        #endregion

        #endregion

        #region Construction
        
        public InPortIndicatorUI()
        {
            InitializeComponent();
        }

        private void __UpdateControls()
        {
            // Inactive gives the control background, active and on gives SpringGreen, and active
            // and off gives DarkGray.
            panelIndicatorPort.BackColor = mActive ? mOn ? Color.SpringGreen : Color.DarkGray : SystemColors.Control;
            labelImagePort.Image = mActive ? Properties.Resources.PortIn_active : Properties.Resources.PortIn_inactive;
        }

        #endregion

        #region Component Designer generated code

        private IContainer components;
        private Panel panelIndicatorPort;
        private Label labelNamePort;
        private Label labelImagePort;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The label starts disabled and the icon starts inactive, matching the false initial flags
        /// until IsActive is first set.
        /// </summary>
        private void InitializeComponent()
        {
            panelIndicatorPort = new Panel();
            labelNamePort = new Label();
            labelImagePort = new Label();
            SuspendLayout();
            // 
            // panelIndicatorPort
            // 
            panelIndicatorPort.BorderStyle = BorderStyle.FixedSingle;
            panelIndicatorPort.Location = new Point(38, 24);
            panelIndicatorPort.Name = "panelIndicatorPort";
            panelIndicatorPort.Size = new Size(19, 19);
            panelIndicatorPort.TabIndex = 0;
            // 
            // labelNamePort
            // 
            labelNamePort.Enabled = false;
            labelNamePort.ForeColor = SystemColors.ControlText;
            labelNamePort.Location = new Point(32, 3);
            labelNamePort.Name = "labelNamePort";
            labelNamePort.Size = new Size(30, 20);
            labelNamePort.TabIndex = 1;
            labelNamePort.Text = "In1";
            labelNamePort.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // labelImagePort
            // 
            labelImagePort.Image = Properties.Resources.PortIn_inactive;
            labelImagePort.Location = new Point(8, 21);
            labelImagePort.Name = "labelImagePort";
            labelImagePort.Size = new Size(25, 25);
            labelImagePort.TabIndex = 2;
            // 
            // InPortIndicatorUI
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(labelImagePort);
            Controls.Add(labelNamePort);
            Controls.Add(panelIndicatorPort);
            MinimumSize = new Size(65, 50);
            Name = "InPortIndicator";
            Size = new Size(65, 50);
            ResumeLayout(false);
        }

        #endregion
    }
}
