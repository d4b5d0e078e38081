/*
 * Hosts a fixed-size settings window that shows one of six configuration panels at a time in the
 * right pane, chosen by buttons in the left column, under a header of device IP, port, timeout and
 * login state and above a timestamped output log. The constructor builds the panels, subscribes to
 * their events and to MfcInterconnector messages, then fills the header. Change events from the
 * Network and Authorization panels update this form's fields and are then broadcast, as an
 * MfcNetworkCfg or as credentials, to every panel implementing IConfigurationDialog. Both the
 * window's close and the Exit button are refused while any such panel reports it is not ready.
 */
using PhotoAnalyzer.CfgControls;
using PhotoAnalyzer.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PhotoAnalyzer
{
    /// <summary>
    /// Receives the IP text forwarded unchanged from a panel's IPAddressAddingEvent.
    /// </summary>
    public delegate void IPAddressAddingHandler(string ip);

    /// <summary>
    /// Read-only snapshot of device address, port and HTTP timeout, rebuilt and sent to each
    /// configuration panel whenever any of the three changes; a null IP is stored as an empty
    /// string.
    /// </summary>
    public class MfcNetworkCfg
    {
        public string IP { get; private set; }
        public int Port { get; private set; }
        public int HttpTimeout { get; private set; }

        public MfcNetworkCfg(string ip, int port, int httpTimeout)
        {
            IP = ip != null ? ip : string.Empty;
            Port = port;
            HttpTimeout = httpTimeout;
        }
    }

    public class DeviceSettings : Form
    {
        /// <summary>
        /// Port shown in the header; seeded by the constructor and replaced whenever the Network
        /// panel reports a port change.
        /// </summary>
        public int TcpPort { get; set; }
        /// <summary>
        /// Timeout shown in the header; on a Network panel change it is also pushed to
        /// MfcInterconnector.Instance().HttpRequestTimeout.
        /// </summary>
        public int HttpTimeout { get; set; }
        public event IPAddressAddingHandler IPAddressAddingEvent;

        /// <summary>
        /// Fallback shown and broadcast when the Network panel reports an IP that
        /// MfcInterconnector.IsIpValid rejects.
        /// </summary>
        private static readonly string DefaultIP = "0.0.0.0";
        private static readonly string LoggedInStr = "logged in";
        private static readonly string LoggedOutStr = "logged out";

        /// <summary>
        /// All settings panels in creation order, which is also the order that broadcasts and
        /// readiness checks visit them.
        /// </summary>
        private List<Control> mDialogs = new List<Control>();
        /// <summary>
        /// Login state copied from the Authorization panel for the header; the username is cleared
        /// on logout.
        /// </summary>
        private bool mIsLoggedIn = false;
        private string mUsername = string.Empty;
        private string mDeviceIP = DefaultIP;

        private IContainer components = null;
        private SplitContainer splitContainer1;
        private ButtonEx btnOutputHeader;
        private RichTextBox rtbOutput;
        private Panel panelHeader;
        private Panel panelRight;
        private Panel panelLeft;
        private Panel panelNetParams;
        private Label labelHttpTimeout;
        private Label label2;
        private Label labelTcpPort;
        private Label label3;
        private Label labelDeviceIP;
        private Label label1;
        private Panel panelAuthorizationInfo;
        private Label labelAuthorizationState;
        private Label label5;
        private Label labelUsername;
        private Label label4;

        /// <summary>
        /// Order matters: InitializeComponent must create panelLeft, panelRight and the header
        /// labels before __Initialize adds buttons to them and __UpdateHeader writes into them.
        /// </summary>
        public DeviceSettings(string[] ipList, string activeIP, int tcpPort, int requestTimeout)
        {
            InitializeComponent();

            __Initialize(ipList, activeIP, tcpPort, requestTimeout);
            __InitializeMfcInterconnector();
            __UpdateHeader();
        }

        /// <summary>
        /// Opens the form modally with the panel whose Name matches already in the right pane and
        /// its button highlighted. If no panel has that name, or no button is tagged with it,
        /// nothing is shown and DialogResult.None is returned.
        /// </summary>
        public DialogResult ShowDialog(string dialogName)
        {
            Control dialogToShow = mDialogs.Find(dlg => dlg.Name == dialogName);
            if (dialogToShow != null)
            {
                ButtonEx dialogButton = __FindDialogButton(dialogToShow);
                if (dialogButton != null)
                {
                    __SwitchToDialog(dialogToShow);
                    __SelectDialogButton(dialogButton);
                    return ShowDialog();
                }
            }

            return DialogResult.None;
        }

        /// <summary>
        /// Each panel's button carries that panel in Tag, so the button is found by reference
        /// comparison; Exit and Clear output have a null Tag and cannot match a non-null panel.
        /// </summary>
        private ButtonEx __FindDialogButton(Control dialog)
        {
            foreach (object control in panelLeft.Controls)
            {
                if (control is ButtonEx)
                {
                    ButtonEx button = control as ButtonEx;
                    if (button.Tag == dialog)
                    {
                        return button;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The change handlers are attached before IP is assigned, so any change event that
        /// assignment raises already reaches this form.
        /// </summary>
        private Control __CreateNetworkDialog(string name, string[] ipList, string activeIP, int tcpPort, int requestTimeout)
        {
            Network network = new Network(name, DockStyle.Fill, ipList, tcpPort, requestTimeout);
            network.DeviceIpChanged += __OnDeviceIpChanged;
            network.DevicePortChanged += __OnDevicePortChanged;
            network.HttpTimeoutChanged += __OnHttpTimeoutChanged;
            network.IP = activeIP;
            return network;
        }

        private Control __CreateAuthorizationDialog(string name)
        {
            Authorization auth = new Authorization(name, DockStyle.Fill);
            auth.OnLoginEvent += __OnLoginEvent;
            return auth;
        }

        private void __Initialize(string[] ipList, string activeIP, int tcpPort, int requestTimeout)
        {
            TcpPort = tcpPort;
            HttpTimeout = requestTimeout;

            // Each panel's Name comes from Constants.SettingsDialogNames, the same names
            // ShowDialog(string) looks up.
            mDialogs.Add(new Reboot(Constants.SettingsDialogNames.Reboot, DockStyle.Fill));
            mDialogs.Add(new SystemTools(Constants.SettingsDialogNames.SystemTools, DockStyle.Fill));
            mDialogs.Add(new FirmwareUpdate(Constants.SettingsDialogNames.FirmwareUpdate, DockStyle.Fill));
            mDialogs.Add(new Security(Constants.SettingsDialogNames.Security, DockStyle.Fill));
            mDialogs.Add(__CreateNetworkDialog(Constants.SettingsDialogNames.Network, ipList, activeIP, tcpPort, requestTimeout));
            mDialogs.Add(__CreateAuthorizationDialog(Constants.SettingsDialogNames.Authorization));

            // Subscriptions go by interface, so a panel implementing neither interface sends
            // nothing to the output log or the IP relay.
            for (int i = 0; i < mDialogs.Count; i++)
            {
                if (mDialogs[i] is IConfigurationDialog)
                {
                    (mDialogs[i] as IConfigurationDialog).MessageDisplayEvent += __OnMessageDisplayEvent;
                }

                if (mDialogs[i] is IIPAddressAdding)
                {
                    (mDialogs[i] as IIPAddressAdding).IPAddressAddingEvent += __OnIPAddressAddingEvent;
                }
            }

            // Layout is suspended on the form and both side panels while buttons are added, then
            // resumed without forcing an immediate layout pass.
            SuspendLayout();
            panelLeft.SuspendLayout();
            panelRight.SuspendLayout();

            // All these buttons dock to the top, and WinForms places a later-added top-docked
            // control above earlier ones, so the panel buttons appear above Clear output and Exit,
            // in reverse order of mDialogs.
            __CreateLogoutButton();
            __CreateClearOutputButton();
            __CreateOpenDialogButtons();

            panelLeft.ResumeLayout(false);
            panelRight.ResumeLayout(false);
            ResumeLayout(false);
        }

        private void __InitializeMfcInterconnector()
        {
            // The subscription lasts for the form's lifetime; messages arriving while the form is
            // hidden are dropped in __OnMfcMessage rather than unsubscribed.
            MfcInterconnector.Instance().MessageEvent += __OnMfcMessage;
        }

        private bool __IsMfcTransactionEventProcessingEnable()
        {
            return Visible;
        }

        private void __OnMfcMessage(MfcInterconnector.Transaction transaction, string message)
        {
            if (!__IsMfcTransactionEventProcessingEnable())
            {
                return;
            }

            // Only these six transaction kinds are written to the output with a timestamp prompt;
            // any other kind is ignored.
            switch (transaction)
            {
                case MfcInterconnector.Transaction.GetConfiguration:
                case MfcInterconnector.Transaction.SetConfiguration:
                case MfcInterconnector.Transaction.GetVersion:
                case MfcInterconnector.Transaction.FirmwareUpdate:
                case MfcInterconnector.Transaction.Reboot:
                case MfcInterconnector.Transaction.SetSecurityCfg:
                    __OnMessageDisplayEvent(message, true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds a top-docked, left-aligned 100x23 button; the tag links a panel button to its
        /// panel and is null for the command buttons.
        /// </summary>
        private ButtonEx __CreateButtonEx(string text, object tag = null)
        {
            ButtonEx button = new ButtonEx()
            {
                Dock = DockStyle.Top,
                Size = new Size(100, 23),
                Text = text,
                TextAlign = ContentAlignment.MiddleLeft,
                Tag = tag,
            };

            return button;
        }

        private void __CreateOpenDialogButtons()
        {
            foreach (Control dialog in mDialogs)
            {
                ButtonEx button = __CreateButtonEx(dialog.Text, dialog);
                button.Click += __OnDialogButtonClick;
                panelLeft.Controls.Add(button);

                // The Authorization panel alone is placed in the right pane during setup, so it is
                // what shows until another panel button is clicked.
                if (dialog is Authorization)
                {
                    panelRight.Controls.Add(dialog);
                    button.Enabled = true;
                }

                if (dialog is Network)
                {
                    (dialog as Network).DeviceIpChanged += __OnDeviceIpChanged;
                }
            }
        }

        private void __CreateLogoutButton()
        {
            ButtonEx button = __CreateButtonEx("Exit");
            // Refuses to exit while a panel is not ready, naming the first such panel. Only a Yes
            // confirmation proceeds: it logs out through the Authorization panel and hides the
            // form. No and Cancel leave the form open, and without an Authorization panel the form
            // also stays open.
            button.Click += (object sender, EventArgs e) =>
            {
                string notReadyDialogName;
                if (!__IsReadyToClose(out notReadyDialogName))
                {
                    MessageBox.Show(Constants.Messages.NotReadyToCloseDialog + Environment.NewLine + notReadyDialogName, Constants.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                if (MessageBox.Show(Constants.Confirmations.ExitConfirmation, Constants.AppName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    Control authDialog = mDialogs.Find((Control dialog) => { return dialog is Authorization; });
                    if (authDialog != null)
                    {
                        (authDialog as Authorization).Logout();
                        Hide();
                    }
                }
            };
            panelLeft.Controls.Add(button);
        }

        private void __CreateClearOutputButton()
        {
            ButtonEx button = __CreateButtonEx("Clear output");
            // Only an explicit Yes clears the log; No and Cancel both keep it.
            button.Click += (object sender, EventArgs e) =>
            {
                if (MessageBox.Show(Constants.Messages.OutputClearAck, Constants.AppName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    rtbOutput.Clear();
                }
            };
            panelLeft.Controls.Add(button);
        }

        /// <summary>
        /// Rewrites every header label from the current fields rather than only the changed one, so
        /// each handler can simply call it after any change.
        /// </summary>
        private void __UpdateHeader()
        {
            labelDeviceIP.Text = mDeviceIP;
            labelTcpPort.Text = TcpPort.ToString();
            labelHttpTimeout.Text = HttpTimeout.ToString();
            labelAuthorizationState.Text = mIsLoggedIn ? LoggedInStr : LoggedOutStr;
            labelUsername.Text = mUsername;
        }

        private void __AppendTextToOutput(string text, bool prompt = true)
        {
            // With a prompt the line reads "[ <long local time> ] text"; without one the text is
            // appended bare. Scrolling to the caret keeps the newest line in view.
            string promptStr = prompt ? "[ " + DateTime.Now.ToLongTimeString() + " ] " : "";
            rtbOutput.AppendText(promptStr + text);
            rtbOutput.ScrollToCaret();
        }

        private void __OnIPAddressAddingEvent(string ip)
        {
            IPAddressAddingEvent?.Invoke(ip);
        }

        /// <summary>
        /// Invoke runs the append on the form's UI thread, so callers on other threads can log. Any
        /// exception from Invoke, such as when the window handle does not exist, is swallowed and
        /// the message is lost.
        /// </summary>
        private void __OnMessageDisplayEvent(string message, bool promptRequired)
        {
            try
            {
                Invoke(new MethodInvoker(() =>
                {
                    __AppendTextToOutput(message + Environment.NewLine, promptRequired);
                }));
            }
            catch { }
        }

        /// <summary>
        /// Replaces the right pane's content only if the pane is empty or holds a single different
        /// control. Selecting the panel already shown does nothing, and a pane holding more than
        /// one control is left as it is.
        /// </summary>
        private void __SwitchToDialog(Control dialog)
        {
            if (panelRight.Controls.Count == 0 || (panelRight.Controls.Count == 1 && panelRight.Controls[0] != dialog))
            {
                SuspendLayout();
                panelRight.SuspendLayout();
                panelRight.Controls.Clear();
                panelRight.Controls.Add(dialog);
                panelRight.ResumeLayout();
                ResumeLayout();
            }
        }

        /// <summary>
        /// Highlights exactly the given button and clears the flag on every other ButtonEx in the
        /// left column, including Exit and Clear output.
        /// </summary>
        private void __SelectDialogButton(ButtonEx button)
        {
            foreach (object control in panelLeft.Controls)
            {
                if (control is ButtonEx)
                {
                    (control as ButtonEx).IsHighlighted = ((control as ButtonEx == button) ? true : false);
                }
            }
        }

        /// <summary>
        /// The clicked button's Tag supplies the panel to show.
        /// </summary>
        private void __OnDialogButtonClick(object sender, EventArgs e)
        {
            if (sender is ButtonEx)
            {
                ButtonEx button = sender as ButtonEx;
                Control dialog = button.Tag as Control;
                __SwitchToDialog(dialog);
                __SelectDialogButton(button);
            }
        }

        /// <summary>
        /// Each panel receives its own new MfcNetworkCfg built from the current IP, port and
        /// timeout.
        /// </summary>
        private void __NotifyAllNetCfgChanged()
        {
            foreach (Control dialog in mDialogs)
            {
                if (dialog is IConfigurationDialog)
                {
                    (dialog as IConfigurationDialog).UpdateMfcNetworkConfiguration(new MfcNetworkCfg(mDeviceIP, TcpPort, HttpTimeout));
                }
            }
        }

        private void __OnDeviceIpChanged(string ip)
        {
            mDeviceIP = MfcInterconnector.IsIpValid(ip) ? ip : DefaultIP;
            __UpdateHeader();
            __NotifyAllNetCfgChanged();
        }

        private void __OnDevicePortChanged(int port)
        {
            TcpPort = port;
            __UpdateHeader();
            __NotifyAllNetCfgChanged();
        }

        /// <summary>
        /// Unlike IP and port, the timeout is also written to
        /// MfcInterconnector.Instance().HttpRequestTimeout before the broadcast.
        /// </summary>
        private void __OnHttpTimeoutChanged(int timeout)
        {
            HttpTimeout = timeout;
            MfcInterconnector.Instance().HttpRequestTimeout = timeout;
            __UpdateHeader();
            __NotifyAllNetCfgChanged();
        }

        /// <summary>
        /// The header shows the username only while logged in, but panels receive the username and
        /// password exactly as passed, even on logout.
        /// </summary>
        private void __OnLoginEvent(bool loggedIn, string username, string password)
        {
            mIsLoggedIn = loggedIn;
            mUsername = loggedIn ? username : string.Empty;
            __UpdateHeader();

            foreach (Control dialog in mDialogs)
            {
                if (dialog is IConfigurationDialog)
                {
                    (dialog as IConfigurationDialog).UpdateCredentials(loggedIn, username, password);
                }
            }
        }

        /// <summary>
        /// Switched on when the form loads and off once a close is accepted, so panels are told to
        /// process transactions between those two points.
        /// </summary>
        private void __EnableMfcEventProcessingForAllDialogs(bool enable)
        {
            foreach (Control dialog in mDialogs)
            {
                if (dialog is IConfigurationDialog)
                {
                    (dialog as IConfigurationDialog).EnableMfcTransactionEventProcessing(enable);
                }
            }
        }

        /// <summary>
        /// Returns false with the Name of the first panel, in mDialogs order, whose IsReadyToClose
        /// is false. Otherwise it returns true with an empty name. Panels without
        /// IConfigurationDialog are not asked.
        /// </summary>
        private bool __IsReadyToClose(out string dialogNameThatIsNotReady)
        {
            foreach (Control dialog in mDialogs)
            {
                if (dialog is IConfigurationDialog)
                {
                    IConfigurationDialog settingsDialog = dialog as IConfigurationDialog;
                    if (!settingsDialog.IsReadyToClose())
                    {
                        dialogNameThatIsNotReady = dialog.Name;
                        return false;
                    }
                }
            }

            dialogNameThatIsNotReady = string.Empty;
            return true;
        }

        /// <summary>
        /// A close is cancelled and explained while a panel is not ready; transaction processing is
        /// disabled only once the close goes ahead.
        /// </summary>
        private void DeviceSettings_FormClosing(object sender, FormClosingEventArgs e)
        {
            string notReadyDialogName;
            if (!__IsReadyToClose(out notReadyDialogName))
            {
                e.Cancel = true;
                MessageBox.Show(Constants.Messages.NotReadyToCloseDialog + Environment.NewLine + notReadyDialogName, Constants.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            __EnableMfcEventProcessingForAllDialogs(false);
        }

        /// <summary>
        /// Enables panel transaction processing each time the form is loaded.
        /// </summary>
        private void DeviceSettings_Load(object sender, EventArgs e)
        {
            __EnableMfcEventProcessingForAllDialogs(true);
        }

        /// <summary>
        /// Disposes designer components first, then the base form and its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a horizontal split: header, left button column and right panel pane on top, and a
        /// disabled "Output" title with a read-only log box below. It also wires the FormClosing
        /// and Load handlers. The header label texts set here are overwritten by __UpdateHeader
        /// during construction.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new SplitContainer();
            this.panelRight = new Panel();
            this.panelLeft = new Panel();
            this.panelHeader = new Panel();
            this.panelAuthorizationInfo = new Panel();
            this.labelUsername = new Label();
            this.label4 = new Label();
            this.labelAuthorizationState = new Label();
            this.label5 = new Label();
            this.panelNetParams = new Panel();
            this.labelHttpTimeout = new Label();
            this.label2 = new Label();
            this.labelTcpPort = new Label();
            this.label3 = new Label();
            this.labelDeviceIP = new Label();
            this.label1 = new Label();
            this.rtbOutput = new RichTextBox();
            this.btnOutputHeader = new ButtonEx();
            ((ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panelHeader.SuspendLayout();
            this.panelAuthorizationInfo.SuspendLayout();
            this.panelNetParams.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.panelRight);
            this.splitContainer1.Panel1.Controls.Add(this.panelLeft);
            this.splitContainer1.Panel1.Controls.Add(this.panelHeader);
            this.splitContainer1.Panel2.Controls.Add(this.rtbOutput);
            this.splitContainer1.Panel2.Controls.Add(this.btnOutputHeader);
            this.splitContainer1.Size = new Size(917, 662);
            this.splitContainer1.SplitterDistance = 511;
            this.splitContainer1.TabIndex = 0;
            // 
            // panelRight
            // 
            this.panelRight.BorderStyle = BorderStyle.FixedSingle;
            this.panelRight.Dock = DockStyle.Fill;
            this.panelRight.Location = new Point(200, 50);
            this.panelRight.Name = "panelRight";
            this.panelRight.Size = new Size(717, 461);
            this.panelRight.TabIndex = 2;
            // 
            // panelLeft
            // 
            this.panelLeft.BackColor = SystemColors.ControlLight;
            this.panelLeft.BorderStyle = BorderStyle.FixedSingle;
            this.panelLeft.Dock = DockStyle.Left;
            this.panelLeft.Location = new Point(0, 50);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Padding = new Padding(0, 10, 0, 0);
            this.panelLeft.Size = new Size(200, 461);
            this.panelLeft.TabIndex = 1;
            // 
            // panelHeader
            // 
            this.panelHeader.BackColor = SystemColors.ActiveCaption;
            this.panelHeader.BorderStyle = BorderStyle.FixedSingle;
            this.panelHeader.Controls.Add(this.panelAuthorizationInfo);
            this.panelHeader.Controls.Add(this.panelNetParams);
            this.panelHeader.Dock = DockStyle.Top;
            this.panelHeader.Location = new Point(0, 0);
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Padding = new Padding(0, 3, 0, 0);
            this.panelHeader.Size = new Size(917, 50);
            this.panelHeader.TabIndex = 0;
            // 
            // panelAuthorizationInfo
            // 
            this.panelAuthorizationInfo.Controls.Add(this.labelUsername);
            this.panelAuthorizationInfo.Controls.Add(this.label4);
            this.panelAuthorizationInfo.Controls.Add(this.labelAuthorizationState);
            this.panelAuthorizationInfo.Controls.Add(this.label5);
            this.panelAuthorizationInfo.Dock = DockStyle.Top;
            this.panelAuthorizationInfo.Location = new Point(0, 23);
            this.panelAuthorizationInfo.Name = "panelAuthorizationInfo";
            this.panelAuthorizationInfo.Size = new Size(915, 20);
            this.panelAuthorizationInfo.TabIndex = 1;
            // 
            // labelUsername
            // 
            this.labelUsername.Dock = DockStyle.Left;
            this.labelUsername.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.labelUsername.Location = new Point(270, 0);
            this.labelUsername.Name = "labelUsername";
            this.labelUsername.Size = new Size(100, 20);
            this.labelUsername.TabIndex = 3;
            this.labelUsername.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.Dock = DockStyle.Left;
            this.label4.Location = new Point(200, 0);
            this.label4.Name = "label4";
            this.label4.Size = new Size(70, 20);
            this.label4.TabIndex = 2;
            this.label4.Text = "Username:";
            this.label4.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelAuthorizationState
            // 
            this.labelAuthorizationState.Dock = DockStyle.Left;
            this.labelAuthorizationState.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.labelAuthorizationState.Location = new Point(80, 0);
            this.labelAuthorizationState.Name = "labelAuthorizationState";
            this.labelAuthorizationState.Size = new Size(120, 20);
            this.labelAuthorizationState.TabIndex = 1;
            this.labelAuthorizationState.Text = "not performed";
            this.labelAuthorizationState.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label5
            // 
            this.label5.Dock = DockStyle.Left;
            this.label5.Location = new Point(0, 0);
            this.label5.Name = "label5";
            this.label5.Size = new Size(80, 20);
            this.label5.TabIndex = 0;
            this.label5.Text = "Authorization:";
            this.label5.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // panelNetParams
            // 
            this.panelNetParams.Controls.Add(this.labelHttpTimeout);
            this.panelNetParams.Controls.Add(this.label2);
            this.panelNetParams.Controls.Add(this.labelTcpPort);
            this.panelNetParams.Controls.Add(this.label3);
            this.panelNetParams.Controls.Add(this.labelDeviceIP);
            this.panelNetParams.Controls.Add(this.label1);
            this.panelNetParams.Dock = DockStyle.Top;
            this.panelNetParams.Location = new Point(0, 3);
            this.panelNetParams.Name = "panelNetParams";
            this.panelNetParams.Size = new Size(915, 20);
            this.panelNetParams.TabIndex = 0;
            // 
            // labelHttpTimeout
            // 
            this.labelHttpTimeout.Dock = DockStyle.Left;
            this.labelHttpTimeout.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.labelHttpTimeout.Location = new Point(360, 0);
            this.labelHttpTimeout.Name = "labelHttpTimeout";
            this.labelHttpTimeout.Size = new Size(100, 20);
            this.labelHttpTimeout.TabIndex = 5;
            this.labelHttpTimeout.Text = "1500";
            this.labelHttpTimeout.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Dock = DockStyle.Left;
            this.label2.Location = new Point(300, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(60, 20);
            this.label2.TabIndex = 4;
            this.label2.Text = "Timeout:";
            this.label2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelTcpPort
            // 
            this.labelTcpPort.Dock = DockStyle.Left;
            this.labelTcpPort.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.labelTcpPort.Location = new Point(240, 0);
            this.labelTcpPort.Name = "labelTcpPort";
            this.labelTcpPort.Size = new Size(60, 20);
            this.labelTcpPort.TabIndex = 3;
            this.labelTcpPort.Text = "80";
            this.labelTcpPort.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            this.label3.Dock = DockStyle.Left;
            this.label3.Location = new Point(200, 0);
            this.label3.Name = "label3";
            this.label3.Size = new Size(40, 20);
            this.label3.TabIndex = 2;
            this.label3.Text = "Port:";
            this.label3.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelDeviceIP
            // 
            this.labelDeviceIP.Dock = DockStyle.Left;
            this.labelDeviceIP.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.labelDeviceIP.Location = new Point(80, 0);
            this.labelDeviceIP.Name = "labelDeviceIP";
            this.labelDeviceIP.Size = new Size(120, 20);
            this.labelDeviceIP.TabIndex = 1;
            this.labelDeviceIP.Text = "0.0.0.0";
            this.labelDeviceIP.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Dock = DockStyle.Left;
            this.label1.Location = new Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(80, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Device IP:";
            this.label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // rtbOutput
            // 
            this.rtbOutput.Dock = DockStyle.Fill;
            this.rtbOutput.Location = new Point(0, 23);
            this.rtbOutput.Name = "rtbOutput";
            this.rtbOutput.ReadOnly = true;
            this.rtbOutput.Size = new Size(917, 124);
            this.rtbOutput.TabIndex = 1;
            this.rtbOutput.Text = "";
            // 
            // btnOutputHeader
            // 
            this.btnOutputHeader.BottomColor = SystemColors.Control;
            this.btnOutputHeader.Dock = DockStyle.Top;
            this.btnOutputHeader.Enabled = false;
            this.btnOutputHeader.Image = null;
            this.btnOutputHeader.IsHighlighted = false;
            this.btnOutputHeader.Location = new Point(0, 0);
            this.btnOutputHeader.Name = "btnOutputHeader";
            this.btnOutputHeader.Size = new Size(917, 23);
            this.btnOutputHeader.TabIndex = 0;
            this.btnOutputHeader.Text = "Output";
            this.btnOutputHeader.TextAlign = ContentAlignment.MiddleLeft;
            this.btnOutputHeader.TopColor = SystemColors.ControlDark;
            // 
            // DeviceSettings
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(917, 662);
            this.Controls.Add(this.splitContainer1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceSettings";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Device Settings";
            this.FormClosing += new FormClosingEventHandler(this.DeviceSettings_FormClosing);
            this.Load += new EventHandler(this.DeviceSettings_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.panelAuthorizationInfo.ResumeLayout(false);
            this.panelNetParams.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
