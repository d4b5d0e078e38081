/*
 * Shows the state of a paired input and output port as two indicator squares joined by a dotted
 * line, each side with a caption label and an icon. Both sides follow one rule: the active flag
 * enables the caption and swaps the icon, while the on flag colors the square but is ignored while
 * that side is inactive. Deactivating a side forces its on flag to false. Each change of an active
 * or on flag ends in __UpdateControls, which repaints both sides from all four flags.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace _151_MFC_Emulator.Controls
{
    public class InOutPortIndicatorUI : UserControl
    {
        /// <summary>
        /// Equals the MinimumSize set in InitializeComponent; the designer's default Size is wider,
        /// at 200 by 50.
        /// </summary>
        public static readonly Size RecommendedSize = new Size(155, 50);

        #region Properties

        #region Caption

        private string mCaption = "Ch1";

        public string Caption
        {
            get { return mCaption; }
            set
            {
                if (value == mCaption) return;
                mCaption = value;
                // A single caption is written to both the input and output name labels.
                labelNamePortIn.Text = value;
                labelNamePortOut.Text = value;
            }
        }

        #endregion

        #region IsInputActive

        private bool mInputActive;

        public bool IsInputActive
        {
            get { return mInputActive; }
            set
            {
                if (value == mInputActive) return;
                mInputActive = value;
                labelNamePortIn.Enabled = value;
                // The field is cleared directly, so an inactive side never reports on, and a later
                // reactivation starts in the off state.
                if (!value) mInputOn = false;
                __UpdateControls();
            }
        }

        #endregion

        #region IsOutputActive

        private bool mOutputActive;

        public bool IsOutputActive
        {
            get { return mOutputActive; }
            set
            {
                if (value == mOutputActive) return;
                mOutputActive = value;
                labelNamePortOut.Enabled = value;
                if (!value) mOutputOn = false;
                __UpdateControls();
            }
        }

        #endregion

        #region IsInputOn

        private bool mInputOn;

        public bool IsInputOn
        {
            get { return mInputOn; }
            set
            {
                // The active check comes first, so turning on an inactive input is dropped, not
                // remembered until activation.
                if (!mInputActive) return;
                if (value == mInputOn) return;
                mInputOn = value;
                __UpdateControls();
            }
        }

        #endregion

        #region IsOutputOn

        private bool mOutputOn;
        public bool IsOutputOn
        {
            get { return mOutputOn; }
            set
            {
                // Same rule as the input: while the output is inactive, any value is ignored.
                if (!mOutputActive) return;
                if (value == mOutputOn) return;
                mOutputOn = value;
                __UpdateControls();
            }
        }

        #endregion

        #endregion

        #region Construction

        public InOutPortIndicatorUI()
        {
            InitializeComponent();
        }

        private void __UpdateControls()
        {
            // Three states per side: inactive shows the plain control background, active and on
            // shows SpringGreen, active and off shows DarkGray; for example active true with on
            // false gives DarkGray.
            panelIndicatorPortIn.BackColor = mInputActive ? mInputOn ? Color.SpringGreen : Color.DarkGray : SystemColors.Control;
            labelImagePortIn.Image = mInputActive ? Properties.Resources.PortInOut_ActiveIn : Properties.Resources.PortInOut_InactiveIn;

            panelIndicatorPortOut.BackColor = mOutputActive ? mOutputOn ? Color.SpringGreen : Color.DarkGray : SystemColors.Control;
            labelImagePortOut.Image = mOutputActive ? Properties.Resources.PortInOut_ActiveOut : Properties.Resources.PortInOut_InactiveOut;
        }

        #endregion

        #region Component Designer generated code

        private IContainer components;
        private Panel panelLeft;
        private Panel panelRight;
        private Panel panelTop;
        private Panel panelMiddle;
        private Label labelImagePortIn;
        private Panel panelIndicatorPortIn;
        private Label labelImagePortOut;
        private Panel panelIndicatorPortOut;
        private Label labelNamePortIn;
        private Label labelNamePortOut;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The left and right panels dock to the edges at 65 pixels each, leaving 70 pixels between
        /// them for the top spacer and the dotted-line panel. The name labels start disabled and
        /// the icons start inactive, matching the false initial flags.
        /// </summary>
        private void InitializeComponent()
        {
            panelLeft = new Panel();
            labelNamePortIn = new Label();
            labelImagePortIn = new Label();
            panelIndicatorPortIn = new Panel();
            panelRight = new Panel();
            labelNamePortOut = new Label();
            labelImagePortOut = new Label();
            panelIndicatorPortOut = new Panel();
            panelTop = new Panel();
            panelMiddle = new Panel();
            panelLeft.SuspendLayout();
            panelRight.SuspendLayout();
            SuspendLayout();
            // 
            // panelLeft
            // 
            panelLeft.Controls.Add(labelNamePortIn);
            panelLeft.Controls.Add(labelImagePortIn);
            panelLeft.Controls.Add(panelIndicatorPortIn);
            panelLeft.Dock = DockStyle.Left;
            panelLeft.Location = new Point(0, 0);
            panelLeft.Name = "panelLeft";
            panelLeft.Size = new Size(65, 50);
            panelLeft.TabIndex = 0;
            // 
            // labelNamePortIn
            // 
            labelNamePortIn.Enabled = false;
            labelNamePortIn.Location = new Point(33, 3);
            labelNamePortIn.Name = "labelNamePortIn";
            labelNamePortIn.Size = new Size(30, 20);
            labelNamePortIn.TabIndex = 2;
            labelNamePortIn.Text = "Ch1";
            labelNamePortIn.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // labelImagePortIn
            // 
            labelImagePortIn.Image = Properties.Resources.PortInOut_InactiveIn;
            labelImagePortIn.Location = new Point(8, 21);
            labelImagePortIn.Name = "labelImagePortIn";
            labelImagePortIn.Size = new Size(25, 25);
            labelImagePortIn.TabIndex = 1;
            // 
            // panelIndicatorPortIn
            // 
            panelIndicatorPortIn.BorderStyle = BorderStyle.FixedSingle;
            panelIndicatorPortIn.Location = new Point(38, 24);
            panelIndicatorPortIn.Name = "panelIndicatorPortIn";
            panelIndicatorPortIn.Size = new Size(19, 19);
            panelIndicatorPortIn.TabIndex = 0;
            // 
            // panelRight
            // 
            panelRight.Controls.Add(labelNamePortOut);
            panelRight.Controls.Add(labelImagePortOut);
            panelRight.Controls.Add(panelIndicatorPortOut);
            panelRight.Dock = DockStyle.Right;
            panelRight.Location = new Point(135, 0);
            panelRight.Name = "panelRight";
            panelRight.Size = new Size(65, 50);
            panelRight.TabIndex = 1;
            // 
            // labelNamePortOut
            // 
            labelNamePortOut.Enabled = false;
            labelNamePortOut.Location = new Point(3, 3);
            labelNamePortOut.Name = "labelNamePortOut";
            labelNamePortOut.Size = new Size(30, 20);
            labelNamePortOut.TabIndex = 2;
            labelNamePortOut.Text = "Ch1";
            labelNamePortOut.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // labelImagePortOut
            // 
            labelImagePortOut.Image = Properties.Resources.PortInOut_InactiveOut;
            labelImagePortOut.Location = new Point(32, 21);
            labelImagePortOut.Name = "labelImagePortOut";
            labelImagePortOut.Size = new Size(25, 25);
            labelImagePortOut.TabIndex = 1;
            // 
            // panelIndicatorPortOut
            // 
            panelIndicatorPortOut.BorderStyle = BorderStyle.FixedSingle;
            panelIndicatorPortOut.Location = new Point(7, 24);
            panelIndicatorPortOut.Name = "panelIndicatorPortOut";
            panelIndicatorPortOut.Size = new Size(19, 19);
            panelIndicatorPortOut.TabIndex = 0;
            // 
            // panelTop
            // 
            panelTop.Dock = DockStyle.Top;
            panelTop.Location = new Point(65, 0);
            panelTop.Name = "panelTop";
            panelTop.Size = new Size(70, 22);
            panelTop.TabIndex = 2;
            // 
            // panelMiddle
            // 
            panelMiddle.BackgroundImage = Properties.Resources.DottedLine;
            panelMiddle.Dock = DockStyle.Top;
            panelMiddle.Location = new Point(65, 22);
            panelMiddle.Name = "panelMiddle";
            panelMiddle.Size = new Size(70, 25);
            panelMiddle.TabIndex = 3;
            // 
            // InOutPortIndicatorUI
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panelMiddle);
            Controls.Add(panelTop);
            Controls.Add(panelRight);
            Controls.Add(panelLeft);
            MinimumSize = new Size(155, 50);
            Name = "InOutPortIndicator";
            Size = new Size(200, 50);
            panelLeft.ResumeLayout(false);
            panelRight.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
