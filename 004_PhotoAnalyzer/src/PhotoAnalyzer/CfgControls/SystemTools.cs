/*
 * A WinForms control that runs a timed low-level device search through an MndpObserver, lists the
 * devices that answer, and sends network reconfiguration or reboot commands to a chosen one.
 * Search clears the shared reply list, starts a countdown timer and sends a refresh request.
 * Observer callbacks keep only "MFC" replies: Ok replies are merged into the list under a lock and
 * redrawn on the UI thread through Invoke, and other states are raised as text through
 * MessageDisplayEvent. Selecting a device copies its settings into a one-row grid, which the
 * Reconfigure and Reboot buttons read. Double-clicking a device offers its IP address to
 * IPAddressAddingEvent.
 */
using System;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using MfcControls.Core;
using MfcControls.Help;
using MNDP;
using PhotoAnalyzer;
using PhotoAnalyzer.Configurations;

namespace PhotoAnalyzer.CfgControls
{
    public class SystemTools : UserControl, IConfigurationDialog, IIPAddressAdding
    {
        #region Constants
        /// <summary>
        /// With 10 s over 40 attempts the timer ticks every 250 ms, and 40 / 5 = 8 makes the
        /// request repeat every 8 ticks.
        /// </summary>
        private static readonly int UpdateTimeout_s = 10;
        private static readonly int UpdateAttempts = 40;
        private static readonly int RequestCount = 5;
        private static readonly int AttemptNumberToSendRequest = (UpdateAttempts / RequestCount);
        private static readonly string Info =
            "     1. If you do not know the IP address of the device, or the device " +
            "is located on a different subnet, you can perform a low-level device search. " +
            "The found devices will be displayed in the top window." + 
            Environment.NewLine + Environment.NewLine +
            "     2. If the found device is located in your subnet, you can change the " +
            "network settings of the device in the usual way in the \"Network\" section." +
            Environment.NewLine + Environment.NewLine +
            "     3. If the found device is located in a different subnet, highlight the device and use " +
            "the low-level control (reconfiguration and reboot) located in the bottom window.";

        /// <summary>
        /// These strings are both the list view subitem names and the grid column names, so the
        /// selection and button handlers can look values up by the same key in either control.
        /// </summary>
        private class DeviceProperties
        {
            public static readonly string Interface = "Interface";
            public static readonly string Board = "Board";
            public static readonly string Version = "Version";
            public static readonly string MacAaddress = "MAC address";
            public static readonly string UnicastAddress = "Unicast address";
            public static readonly string IpAddress = "IP address";
            public static readonly string NetworkMask = "Network mask";
            public static readonly string Gateway = "Gateway";
        }
        #endregion

        #region Fields
        /// <summary>
        /// Lock object for mMndpMessages, which the observer callback and the UI-thread redraw and
        /// Search handler all touch.
        /// </summary>
        private object mCS = new object();
        /// <summary>
        /// Set by __StartUpdate and cleared by __StopUpdate, so IsReadyToClose reports false while
        /// a search is counting down.
        /// </summary>
        private bool mSearchInProgress;
        private MndpObserver mMndpObserver = new MndpObserver();
        private Credentials mCredentials = new Credentials();
        /// <summary>
        /// Holds at most one reply per MAC address, kept in arrival order, which is the order the
        /// list view shows.
        /// </summary>
        private List<MndpMessageEx> mMndpMessages = new List<MndpMessageEx>();
        /// <summary>
        /// One buffer reused by every __BuildDisplayMessage call instead of a new builder per
        /// message.
        /// </summary>
        private StringBuilder mSB = new StringBuilder(128);
        private bool mMfcEventProcessingEn;
        /// <summary>
        /// SubItems[0] is the item text, so the column index 4 returned here also addresses the IP
        /// subitem in the double-click handler.
        /// </summary>
        private int mIpAddressColumnIdx;
        /// <summary>
        /// Ticks left in the current search; counts down from UpdateAttempts to 0.
        /// </summary>
        private int mUpdateCounter;
        #endregion

        #region Event Handling
        public event MessageDisplayHandler MessageDisplayEvent;
        public event IPAddressAddingHandler IPAddressAddingEvent;
        #endregion

        #region Properties
        /// <summary>
        /// Routes the control's Text to the header label, which is how the constructor's name
        /// argument becomes the visible caption.
        /// </summary>
        public override string Text
        {
            get { return labelHeader.Text; }
            set { labelHeader.Text = value; }
        }
        #endregion

        #region Interface IConfigurationDialog
        /// <summary>
        /// The stored username and password are later sent with every reconfigure and reboot
        /// command.
        /// </summary>
        public void UpdateCredentials(bool loggedIn, string username, string password)
        {
            mCredentials.Update(loggedIn, username, password);
        }
        public void UpdateMfcNetworkConfiguration(MfcNetworkCfg cfg)
        {
        }
        public void EnableMfcTransactionEventProcessing(bool enable)
        {
            mMfcEventProcessingEn = enable;
        }
        /// <summary>
        /// Returns false only while a search is running; stopping or timing out makes the control
        /// closable again.
        /// </summary>
        public bool IsReadyToClose()
        {
            return !mSearchInProgress;
        }
        #endregion
     
        #region Auxiliary Methods
        /// <summary>
        /// InitializeComponent must run first because __Initialize configures the controls it
        /// creates. Search starts enabled and Reconfigure and Reboot start disabled until a device
        /// is selected.
        /// </summary>
        public SystemTools(string name, DockStyle dockStyle)
        {
            InitializeComponent();
            __Initialize();
            __EnableSearchControls(true);
            __EnableConfigurationControls(false);
            Dock = dockStyle;
            Text = name;
            labelInfo.Text = Info;
            this.Name = name;
        }
        private void __Initialize()
        {
            this.DoubleBuffered = true;
            // (10 * 1000) / 40 = 250 ms, which replaces the 500 ms interval set by the designer
            // code.
            tmrUpdate.Interval = ((UpdateTimeout_s * 1000) / UpdateAttempts);
            // One progress step per tick, so the bar is full when the countdown ends.
            progressBarUpdate.Maximum = UpdateAttempts;
            __InitializeListViewDevices();
            __InitializeDvgConfiguration();
            mMndpObserver.OnMessageEvent += new MndpObserver.MessageHandler(__OnMndpMessage);
        }
        private void __InitializeListViewDevices()
        {
            listViewDevices.View = View.Details;
            listViewDevices.ShowItemToolTips = true;
            listViewDevices.FullRowSelect = true;
            listViewDevices.GridLines = true;
            listViewDevices.MultiSelect = false;
            // Only five columns are shown, but each item carries eight subitems; unicast address,
            // mask and gateway stay hidden and are read by name on selection.
            listViewDevices.Columns.Add("Interface name", 140);
            listViewDevices.Columns.Add("Board name", 140);
            listViewDevices.Columns.Add("Version", 100);
            listViewDevices.Columns.Add("MAC address", 140);
            mIpAddressColumnIdx = listViewDevices.Columns.Add("IP address", 140).Index;
        }
        private void __InitializeDvgConfiguration()
        {
            DataGridView dgv = dgvConfiguration;
            dgv.AllowUserToAddRows = false;
            dgv.AllowUserToDeleteRows = false;
            dgv.AllowUserToResizeRows = false;
            dgv.RowHeadersVisible = false;
            dgv.BackgroundColor = SystemColors.Window;
            // The first argument is the column name used as the key in Cells[...], and the second
            // is the header text.
            dgv.Columns.Add(DeviceProperties.MacAaddress, "MAC address");
            dgv.Columns.Add(DeviceProperties.IpAddress, "IP address");
            dgv.Columns.Add(DeviceProperties.NetworkMask, "Network mask");
            dgv.Columns.Add(DeviceProperties.Gateway, "Gateway");
            // Only the MAC column is read-only because it identifies the target device; IP, mask
            // and gateway cells stay editable so new settings can be typed before Reconfigure.
            dgv.Columns[0].ReadOnly = true;
            dgv.Columns[dgv.Columns.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            foreach (DataGridViewColumn col in dgv.Columns)
            {
                col.Width = 165;
                col.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
        }

        /// <summary>
        /// Null or empty fields appear as "unknown" in the display text.
        /// </summary>
        private string __NormalizeString(string value)
        {
            return (String.IsNullOrEmpty(value)) ? ("unknown") : (value);
        }
        /// <summary>
        /// Any state not listed falls through to "[ UNKNOWN STATE ]"; Ok never reaches here because
        /// __OnMndpMessage handles it first.
        /// </summary>
        private string __PropriataryStateToString(MndpMessage.ProprietaryFrame.State state)
        {
            switch (state)
            {
                case MndpMessage.ProprietaryFrame.State.UnknownError: return "[ UNKNOWN ERROR ]";
                case MndpMessage.ProprietaryFrame.State.UnknownCommand: return "[ UNKNOWN COMMAND ]";
                case MndpMessage.ProprietaryFrame.State.AccessDenied: return "[ ACCESS DENIED ]";
                case MndpMessage.ProprietaryFrame.State.NetReconfigurationOk: return "[ Network reconfiguration OK ]";
                case MndpMessage.ProprietaryFrame.State.NetReconfigurationError: return "[ Network recnfiguration ERROR ]";
                case MndpMessage.ProprietaryFrame.State.RebootOk: return "[ Reboot OK ]";
            }
            return "[ UNKNOWN STATE ]";
        }
        /// <summary>
        /// Any exception thrown while reading the message fields makes this return null, and that
        /// null is what MessageDisplayEvent then receives.
        /// </summary>
        private string __BuildDisplayMessage(MndpMessageEx msg)
        {
            try
            {
                mSB.Clear();
                mSB.Append("Board: ");
                mSB.Append(__NormalizeString(msg.BoardName));
                mSB.Append(", MAC: ");
                mSB.Append(__NormalizeString(msg.MacAddressDelimited));
                mSB.Append(", State: ");
                mSB.Append(__PropriataryStateToString(msg.State));
                return mSB.ToString();
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Replies whose Identity is not "MFC" are ignored. Ok replies update the device list, and
        /// every other state is reported as text through MessageDisplayEvent.
        /// </summary>
        private void __OnMndpMessage(MndpMessageEx msg)
        {
            if ((msg.Identity == null) || (msg.Identity != "MFC"))
            {
                return;
            }
            
            if (msg.State == MndpMessage.ProprietaryFrame.State.Ok)
            {
                __UpdateDeviceInfo(msg);
                return;
            }

            if (MessageDisplayEvent != null)
            {
                MessageDisplayEvent(__BuildDisplayMessage(msg), true);
            }
        }
        /// <summary>
        /// Merges a reply by MAC address. A first reply from a MAC is appended. A reply equal to
        /// the stored one returns without a redraw. A changed reply replaces the old one at the
        /// same index, so row order holds. Redraw happens only while the search timer is enabled,
        /// and replies after that are just stored.
        /// </summary>
        private void __UpdateDeviceInfo(MndpMessageEx msg)
        {
            bool msgUpdated = false;
            lock (mCS)
            {
                MndpMessageEx foundMsg = mMndpMessages.Find
                (
                    delegate(MndpMessageEx innerMsg)
                    {
                        return innerMsg.MacAddress == msg.MacAddress;
                    }
                );
                if (foundMsg != null)
                {
                    if (foundMsg.Equals(msg))
                    {
                        return;
                    }
                    mMndpMessages[mMndpMessages.IndexOf(foundMsg)] = msg;
                    msgUpdated = true;
                }
                else
                {
                    mMndpMessages.Add(msg);
                    msgUpdated = true;
                }
            }
            if (msgUpdated && tmrUpdate.Enabled)
            {
                // Invoke runs the redraw on the UI thread and waits for it. It sits outside the
                // lock on purpose: the redraw takes mCS itself, so calling Invoke while holding
                // the lock would leave both threads waiting on each other.
                Invoke
                (
                    new MethodInvoker
                    (
                        delegate()
                        {
                            __UpdateDeviceListView();
                        }
                    )
               );
            }
        }
        /// <summary>
        /// Rebuilds every row from mMndpMessages under the lock, suspending layout so the
        /// clear-and-refill does not repaint row by row.
        /// </summary>
        private void __UpdateDeviceListView()
        {
            this.SuspendLayout();
            listViewDevices.SuspendLayout();
            listViewDevices.Items.Clear();
            lock (mCS)
            {
                foreach (MndpMessageEx msg in mMndpMessages)
                {
                    listViewDevices.Items.Add(__MakeListViewItem(msg));
                }
            }
            listViewDevices.ResumeLayout();
            this.ResumeLayout();
        }
        /// <summary>
        /// Start and Stop are always in opposite states. The device list is disabled during a
        /// search so the selection cannot change while rows are being rebuilt.
        /// </summary>
        private void __EnableSearchControls(bool enable)
        {
            btnDeviceSearchStart.Enabled = enable;
            listViewDevices.Enabled = enable;
            btnDeviceSearchStop.Enabled = (!enable);
        }
        private void __EnableConfigurationControls(bool enable)
        {
            btnReconfigure.Enabled = enable;
            btnReboot.Enabled = enable;
        }
        /// <summary>
        /// The counter is reset before the timer is enabled so the first tick counts from the full
        /// value. The first request goes out immediately rather than on a tick.
        /// </summary>
        private void __StartUpdate()
        {
            mUpdateCounter = UpdateAttempts;
            tmrUpdate.Enabled = true;
            mMndpObserver.ExecuteRefreshCommand(null);
            mSearchInProgress = true;
        }
        /// <summary>
        /// Stopping sends nothing to devices; it only halts the countdown, empties the progress bar
        /// and makes the control closable.
        /// </summary>
        private void __StopUpdate()
        {
            tmrUpdate.Enabled = false;
            progressBarUpdate.Value = 0;
            mSearchInProgress = false;
        }
        /// <summary>
        /// The counter is already decremented when this runs, so the request repeats at counts 32,
        /// 24, 16 and 8. Counting the one sent at start, that gives 5 requests. At 0 the tick
        /// handler stops before reaching here.
        /// </summary>
        private void __ResendRequestIfRequired()
        {
            if (mUpdateCounter % AttemptNumberToSendRequest == 0)
            {
                mMndpObserver.ExecuteRefreshCommand(null);
            }
        }
        /// <summary>
        /// Each subitem gets a DeviceProperties name so it can be found by key later; the item text
        /// itself is named Interface.
        /// </summary>
        private ListViewItem __MakeListViewItem(MndpMessageEx mndpItem)
        {
            ListViewItem item = new ListViewItem()
            {
                Text = mndpItem.InterfaceName,
                Name = DeviceProperties.Interface
            };
            item.SubItems.Add(mndpItem.BoardName).Name = DeviceProperties.Board;
            item.SubItems.Add(mndpItem.Version).Name = DeviceProperties.Version;
            item.SubItems.Add(mndpItem.MacAddressDelimited).Name = DeviceProperties.MacAaddress;
            item.SubItems.Add(mndpItem.IpAddress).Name = DeviceProperties.IpAddress;
            item.SubItems.Add(mndpItem.UnicastAddress).Name = DeviceProperties.UnicastAddress;
            item.SubItems.Add(mndpItem.NetworkMask).Name = DeviceProperties.NetworkMask;
            item.SubItems.Add(mndpItem.Gateway).Name = DeviceProperties.Gateway;
            item.ToolTipText = "Double-click to add IP address to Device IP list";
            return item;
        }
        /// <summary>
        /// Returns the observer's success flag, and btnReconfigure_Click shows an error message
        /// when it is false.
        /// </summary>
        private bool __SendNetReconfigurationRewuest(string mac, string ip, string networkMask, string gateway)
        {
            return mMndpObserver.ReconfigureNet
            (
                mac,
                ip,
                networkMask, 
                gateway,
                mCredentials.Username, 
                mCredentials.Password
            );
        }
        private bool __SendDeviceRebootCmd(string mac)
        {
            return mMndpObserver.RebootDevice(mac, mCredentials.Username, mCredentials.Password);
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// Starting from 40, the 40th tick brings the counter to 0, which ends the search and
        /// re-enables Search. Otherwise the bar shows the ticks used, for example counter 39 gives
        /// 1.
        /// </summary>
        private void tmrUpdate_Tick(object sender, EventArgs e)
        {
            mUpdateCounter--;
            if (mUpdateCounter <= 0)
            {
                __StopUpdate();
                __EnableSearchControls(true);
                return;
            }
            progressBarUpdate.Value = (UpdateAttempts - mUpdateCounter);
            __ResendRequestIfRequired();
        }
        /// <summary>
        /// The view, grid and stored replies are all cleared before starting so devices from an
        /// earlier search do not linger. Configuration buttons stay off until a new device is
        /// selected.
        /// </summary>
        private void btnDeviceSearchStart_Click(object sender, EventArgs e)
        {
            listViewDevices.Items.Clear();
            dgvConfiguration.Rows.Clear();
            lock (mCS)
            {
                mMndpMessages.Clear();
            }
            __EnableSearchControls(false);
            __EnableConfigurationControls(false);
            __StartUpdate();
        }
        /// <summary>
        /// The event also fires when a row is deselected; then the count is 0 and the grid keeps
        /// its previous row. Any exception while reading the subitems by key is shown as an
        /// internal error instead of reaching the caller.
        /// </summary>
        private void listViewDevices_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (sender == (object)listViewDevices)
            {
                if (listViewDevices.SelectedItems.Count != 1)
                {
                    return;
                }
                try
                {
                    string mac = listViewDevices.SelectedItems[0].SubItems[DeviceProperties.MacAaddress].Text;
                    string ip = listViewDevices.SelectedItems[0].SubItems[DeviceProperties.IpAddress].Text;
                    string mask = listViewDevices.SelectedItems[0].SubItems[DeviceProperties.NetworkMask].Text;
                    string gateway = listViewDevices.SelectedItems[0].SubItems[DeviceProperties.Gateway].Text;
                    // The grid always holds exactly one row, the selected device, which the Reboot
                    // and Reconfigure handlers rely on.
                    dgvConfiguration.Rows.Clear();
                    dgvConfiguration.Rows.Add(mac, ip, mask, gateway);
                    __EnableConfigurationControls(true);
                }
                catch
                {
                    MessageBox.Show
                    (
                        MfcInterconnector.Messages.InternalError, 
                        Constants.AppName, 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Warning
                    );
                }
            }
        }
        private void btnDeviceSearchStop_Click(object sender, EventArgs e)
        {
            __StopUpdate();
            __EnableSearchControls(true);
        }
        /// <summary>
        /// Does nothing unless the grid holds exactly one row. The MAC comes from the read-only
        /// cell, so it matches the selected device.
        /// </summary>
        private void btnReboot_Click(object sender, EventArgs e)
        {
            if ((dgvConfiguration.Rows == null) || (dgvConfiguration.Rows.Count != 1))
            {
                return;
            }
            string mac = dgvConfiguration.Rows[0].Cells[DeviceProperties.MacAaddress].Value as string;
            if (!__SendDeviceRebootCmd(mac))
            {
                MessageBox.Show
                (
                    MfcInterconnector.Messages.MndpCommandError,
                    Constants.AppName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );
            }
        }
        /// <summary>
        /// Checks IP, then mask, then gateway, and stops at the first invalid value with its own
        /// message. The MAC is passed on unchecked. Edited cell values are read with "as string",
        /// so a non-string value arrives as null.
        /// </summary>
        private void btnReconfigure_Click(object sender, EventArgs e)
        {
            if ((dgvConfiguration.Rows == null) || (dgvConfiguration.Rows.Count != 1))
            {
                return;
            }
            var networkCfg = dgvConfiguration.Rows[0];
            string mac = networkCfg.Cells[DeviceProperties.MacAaddress].Value as string;
            string ip = networkCfg.Cells[DeviceProperties.IpAddress].Value as string;
            string mask = networkCfg.Cells[DeviceProperties.NetworkMask].Value as string;
            string gateway = networkCfg.Cells[DeviceProperties.Gateway].Value as string;
            if (!MfcInterconnector.IsIpValid(ip))
            {
                MessageBox.Show
                (
                    MfcInterconnector.Messages.InvalidIP,
                    Constants.AppName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );
                return;
            }
            if (!MfcInterconnector.IsIpValid(mask))
            {
                MessageBox.Show
                (
                    MfcInterconnector.Messages.InvalidNetworkMask,
                    Constants.AppName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );
                return;
            }
            if (!MfcInterconnector.IsIpValid(gateway))
            {
                MessageBox.Show
                (
                    MfcInterconnector.Messages.InvalidGateway,
                    Constants.AppName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );
                return;
            }
            if (!__SendNetReconfigurationRewuest(mac, ip, mask, gateway))
            {
                MessageBox.Show
                (
                    MfcInterconnector.Messages.NetReconfigurationError,
                    Constants.AppName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );
            }
        }
        /// <summary>
        /// Reads the IP by column index rather than by name. The event is raised only after the
        /// user answers Yes and only if someone subscribed. Any exception becomes an internal-error
        /// message.
        /// </summary>
        private void listViewDevices_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                if (listViewDevices.SelectedItems.Count == 1)
                {
                    string ipAddress = listViewDevices.SelectedItems[0].SubItems[mIpAddressColumnIdx].Text;
                    if 
                    (
                        MessageBox.Show
                        (
                            Constants.Confirmations.AddNewIpAddress + 
                            Environment.NewLine +
                            Environment.NewLine + 
                            "IP address:   " + ipAddress,
                            Constants.AppName,
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question
                        )
                        == System.Windows.Forms.DialogResult.Yes
                    )
                    {
                        if (IPAddressAddingEvent != null)
                        {
                            IPAddressAddingEvent(ipAddress);
                        }
                    }
                }
            }
            catch
            {
                MessageBox.Show
                (
                    MfcInterconnector.Messages.InternalError, 
                    Constants.AppName, 
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Warning
                );
            }
        }
        #endregion

        #region Component Designer
        /// <summary>
        /// Container that owns the timer, so Dispose releases the timer through it.
        /// </summary>
        private IContainer components;
        private Label labelHeader;
        private Panel panel1;
        private GroupBox groupBox1;
        private Panel panel2;
        private GroupBox groupBox2;
        private Panel panel3;
        private Button btnDeviceSearchStop;
        private ListView listViewDevices;
        private ProgressBar progressBarUpdate;
        private Panel panel5;
        private Button btnDeviceSearchStart;
        private Panel panel4;
        private Button btnReboot;
        private Button btnReconfigure;
        private Timer tmrUpdate;
        private Panel panel6;
        private Panel panel7;
        private DataGridView dgvConfiguration;
        private Label labelInfo;

        /// <summary>
        /// Disposing the container stops and frees tmrUpdate along with any other components it
        /// holds.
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
        /// Designer layout. The header, search group and control group dock to the top in that
        /// order, as their locations 5, 25 and 193 show. The info label fills what is left below.
        /// The 500 ms timer interval set here is replaced in __Initialize.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.labelHeader = new Label();
            this.panel1 = new Panel();
            this.groupBox1 = new GroupBox();
            this.listViewDevices = new ListView();
            this.panel3 = new Panel();
            this.progressBarUpdate = new ProgressBar();
            this.panel5 = new Panel();
            this.btnDeviceSearchStart = new Button();
            this.panel4 = new Panel();
            this.btnDeviceSearchStop = new Button();
            this.panel2 = new Panel();
            this.groupBox2 = new GroupBox();
            this.dgvConfiguration = new DataGridView();
            this.panel6 = new Panel();
            this.btnReboot = new Button();
            this.panel7 = new Panel();
            this.btnReconfigure = new Button();
            this.tmrUpdate = new Timer(this.components);
            this.labelInfo = new Label();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((ISupportInitialize)(this.dgvConfiguration)).BeginInit();
            this.panel6.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelHeader
            // 
            this.labelHeader.BackColor = SystemColors.ActiveCaption;
            this.labelHeader.BorderStyle = BorderStyle.FixedSingle;
            this.labelHeader.Dock = DockStyle.Top;
            this.labelHeader.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.labelHeader.Location = new Point(0, 5);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new Size(682, 20);
            this.labelHeader.TabIndex = 7;
            this.labelHeader.Text = "Header";
            this.labelHeader.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Location = new Point(0, 25);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new Padding(10, 10, 10, 5);
            this.panel1.Size = new Size(682, 168);
            this.panel1.TabIndex = 8;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.listViewDevices);
            this.groupBox1.Controls.Add(this.panel3);
            this.groupBox1.Dock = DockStyle.Fill;
            this.groupBox1.Location = new Point(10, 10);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new Padding(5, 5, 5, 3);
            this.groupBox1.Size = new Size(662, 153);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Low-level device search";
            // 
            // listViewDevices
            // 
            this.listViewDevices.Dock = DockStyle.Fill;
            this.listViewDevices.Location = new Point(5, 18);
            this.listViewDevices.Name = "listViewDevices";
            this.listViewDevices.Size = new Size(652, 99);
            this.listViewDevices.TabIndex = 1;
            this.listViewDevices.UseCompatibleStateImageBehavior = false;
            this.listViewDevices.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(this.listViewDevices_ItemSelectionChanged);
            this.listViewDevices.DoubleClick += new EventHandler(this.listViewDevices_DoubleClick);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.progressBarUpdate);
            this.panel3.Controls.Add(this.panel5);
            this.panel3.Controls.Add(this.btnDeviceSearchStart);
            this.panel3.Controls.Add(this.panel4);
            this.panel3.Controls.Add(this.btnDeviceSearchStop);
            this.panel3.Dock = DockStyle.Bottom;
            this.panel3.Location = new Point(5, 117);
            this.panel3.Name = "panel3";
            this.panel3.Padding = new Padding(0, 5, 0, 5);
            this.panel3.Size = new Size(652, 33);
            this.panel3.TabIndex = 0;
            // 
            // progressBarUpdate
            // 
            this.progressBarUpdate.Dock = DockStyle.Fill;
            this.progressBarUpdate.Location = new Point(0, 5);
            this.progressBarUpdate.Name = "progressBarUpdate";
            this.progressBarUpdate.Size = new Size(492, 23);
            this.progressBarUpdate.TabIndex = 6;
            // 
            // panel5
            // 
            this.panel5.Dock = DockStyle.Right;
            this.panel5.Location = new Point(492, 5);
            this.panel5.Name = "panel5";
            this.panel5.Size = new Size(5, 23);
            this.panel5.TabIndex = 3;
            // 
            // btnDeviceSearchStart
            // 
            this.btnDeviceSearchStart.Dock = DockStyle.Right;
            this.btnDeviceSearchStart.Location = new Point(497, 5);
            this.btnDeviceSearchStart.Name = "btnDeviceSearchStart";
            this.btnDeviceSearchStart.Size = new Size(75, 23);
            this.btnDeviceSearchStart.TabIndex = 2;
            this.btnDeviceSearchStart.Text = "Search";
            this.btnDeviceSearchStart.UseVisualStyleBackColor = true;
            this.btnDeviceSearchStart.Click += new EventHandler(this.btnDeviceSearchStart_Click);
            // 
            // panel4
            // 
            this.panel4.Dock = DockStyle.Right;
            this.panel4.Location = new Point(572, 5);
            this.panel4.Name = "panel4";
            this.panel4.Size = new Size(5, 23);
            this.panel4.TabIndex = 1;
            // 
            // btnDeviceSearchStop
            // 
            this.btnDeviceSearchStop.Dock = DockStyle.Right;
            this.btnDeviceSearchStop.Location = new Point(577, 5);
            this.btnDeviceSearchStop.Name = "btnDeviceSearchStop";
            this.btnDeviceSearchStop.Size = new Size(75, 23);
            this.btnDeviceSearchStop.TabIndex = 0;
            this.btnDeviceSearchStop.Text = "Stop";
            this.btnDeviceSearchStop.UseVisualStyleBackColor = true;
            this.btnDeviceSearchStop.Click += new EventHandler(this.btnDeviceSearchStop_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.groupBox2);
            this.panel2.Dock = DockStyle.Top;
            this.panel2.Location = new Point(0, 193);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new Padding(10, 5, 10, 5);
            this.panel2.Size = new Size(682, 123);
            this.panel2.TabIndex = 9;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.dgvConfiguration);
            this.groupBox2.Controls.Add(this.panel6);
            this.groupBox2.Dock = DockStyle.Fill;
            this.groupBox2.Location = new Point(10, 5);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new Padding(5, 5, 5, 3);
            this.groupBox2.Size = new Size(662, 113);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Low-level control of device configuration";
            // 
            // dgvConfiguration
            // 
            this.dgvConfiguration.BackgroundColor = SystemColors.Window;
            this.dgvConfiguration.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvConfiguration.Dock = DockStyle.Fill;
            this.dgvConfiguration.Location = new Point(5, 18);
            this.dgvConfiguration.Name = "dgvConfiguration";
            this.dgvConfiguration.Size = new Size(652, 59);
            this.dgvConfiguration.TabIndex = 25;
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.btnReboot);
            this.panel6.Controls.Add(this.panel7);
            this.panel6.Controls.Add(this.btnReconfigure);
            this.panel6.Dock = DockStyle.Bottom;
            this.panel6.Location = new Point(5, 77);
            this.panel6.Name = "panel6";
            this.panel6.Padding = new Padding(0, 5, 0, 5);
            this.panel6.Size = new Size(652, 33);
            this.panel6.TabIndex = 26;
            // 
            // btnReboot
            // 
            this.btnReboot.Dock = DockStyle.Right;
            this.btnReboot.Location = new Point(497, 5);
            this.btnReboot.Name = "btnReboot";
            this.btnReboot.Size = new Size(75, 23);
            this.btnReboot.TabIndex = 24;
            this.btnReboot.Text = "Reboot";
            this.btnReboot.UseVisualStyleBackColor = true;
            this.btnReboot.Click += new EventHandler(this.btnReboot_Click);
            // 
            // panel7
            // 
            this.panel7.Dock = DockStyle.Right;
            this.panel7.Location = new Point(572, 5);
            this.panel7.Name = "panel7";
            this.panel7.Size = new Size(5, 23);
            this.panel7.TabIndex = 24;
            // 
            // btnReconfigure
            // 
            this.btnReconfigure.Dock = DockStyle.Right;
            this.btnReconfigure.Location = new Point(577, 5);
            this.btnReconfigure.Name = "btnReconfigure";
            this.btnReconfigure.Size = new Size(75, 23);
            this.btnReconfigure.TabIndex = 23;
            this.btnReconfigure.Text = "Reconfigure";
            this.btnReconfigure.UseVisualStyleBackColor = true;
            this.btnReconfigure.Click += new EventHandler(this.btnReconfigure_Click);
            // 
            // tmrUpdate
            // 
            this.tmrUpdate.Interval = 500;
            this.tmrUpdate.Tick += new EventHandler(this.tmrUpdate_Tick);
            // 
            // labelInfo
            // 
            this.labelInfo.Dock = DockStyle.Fill;
            this.labelInfo.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(204)));
            this.labelInfo.Location = new Point(0, 316);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Padding = new Padding(15, 15, 160, 0);
            this.labelInfo.Size = new Size(682, 139);
            this.labelInfo.TabIndex = 10;
            // 
            // SystemTools
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.labelHeader);
            this.Name = "SystemTools";
            this.Padding = new Padding(0, 5, 0, 0);
            this.Size = new Size(682, 455);
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            ((ISupportInitialize)(this.dgvConfiguration)).EndInit();
            this.panel6.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
