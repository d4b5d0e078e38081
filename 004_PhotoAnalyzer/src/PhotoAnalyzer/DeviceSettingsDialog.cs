/*
 * Dialog for a device's network settings (TCP port, HTTP request timeout, IP address) that reads
 * and writes its configuration through the MfcInterconnector singleton. The constructor subscribes
 * to the singleton's MessageEvent and TransactionEvent, and FormClosing unsubscribes them again.
 * Readout sends a GetConfiguration request, and the answer arrives later through TransactionEvent.
 * That handler stores the returned DeviceSettings, shows them in the parameter viewer, and enables
 * Write only when the result is Ok. Write then sends the stored settings back with
 * SetConfiguration.
 */
using System;
using System.Windows.Forms;

using CALLEREX;

namespace PhotoAnalyzer
{
    public partial class DeviceSettingsDialog : Form
    {
        /// <summary>
        /// Chooses whether __ConfigureEventHandlers subscribes to or unsubscribes from the
        /// interconnector's events.
        /// </summary>
        private enum EventHandlersCfg { Bind = 0, Unbind }
        /// <summary>
        /// Overwritten on every GetConfiguration transaction, whatever its result. Write is enabled
        /// only when that result is Ok.
        /// </summary>
        DeviceSettings mDevSettings;
        int mTcpPort;
        int mDevRequestTimeout;

        public DeviceSettingsDialog(string[] ipList, int selectedIpIndex, int tcpPort, int requestTimeout)
        {
            InitializeComponent();

            __ConfigureEventHandlers(EventHandlersCfg.Bind);

            __InitDeviceIpComboBox(ipList, selectedIpIndex);

            // Write starts disabled, so nothing can be sent before a readout has succeeded.
            __EnableWrite(false);

            // Both values are clamped to the spin boxes' ranges. Setting a spin box's Value raises
            // ValueChanged only if the value changes. So a timeout that clamps to the initial 1500
            // does not reach the interconnector's HttpRequestTimeout.
            TcpPort = tcpPort;
            DeviceRequestTimeout = requestTimeout;
        }

        public int TcpPort
        {
            get
            {
                return mTcpPort;
            }
            private set
            {
                // The port box has the default minimum of 0 and a maximum of 65535, so 70000
                // becomes 65535 and -1 becomes 0.
                mTcpPort = FitToLimits(value, (int)nudDevicePort.Minimum, (int)nudDevicePort.Maximum);
                nudDevicePort.Value = mTcpPort;
            }
        }

        public int DeviceRequestTimeout
        {
            get
            {
                return mDevRequestTimeout;
            }
            private set
            {
                mDevRequestTimeout = FitToLimits(value, (int)nudDevRequestTimeout.Minimum, (int)nudDevRequestTimeout.Maximum);
                nudDevRequestTimeout.Value = mDevRequestTimeout;
            }
        }

        /// <summary>
        /// Clamps value into [min, max]. With 1500..15000, an input of 500 gives 1500, 20000 gives
        /// 15000, and 3000 is unchanged.
        /// </summary>
        int FitToLimits(int value, int min, int max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        /// <summary>
        /// Unsubscribing stops the shared singleton from holding this form and calling its handlers
        /// after the form has closed.
        /// </summary>
        void DeviceSettingsDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            __ConfigureEventHandlers(EventHandlersCfg.Unbind);
        }

        void btnCloseOutput_Click(object sender, EventArgs e)
        {
            centralSplitContainer.Panel2Collapsed = true;
        }

        void btnReadout_Click(object sender, EventArgs e)
        {
            // The text is checked whether it was typed or picked from the list. An invalid address
            // only writes a message to the output; no request is sent.
            if (!MfcInterconnector.IsIpValid(cbDeviceIP.Text))
            {
                __AppendTextToOutput(MfcInterconnector.Messages.InvalidIP + System.Environment.NewLine, true);
                return;
            }

            // Disabling Write here means the previous settings cannot be written while a new
            // readout is pending.
            __EnableWrite(false);

            MfcInterconnector.Instance().GetConfiguration(cbDeviceIP.Text, TcpPort);
        }

        void btnWrite_Click(object sender, EventArgs e)
        {
            if (!MfcInterconnector.IsIpValid(cbDeviceIP.Text))
            {
                __AppendTextToOutput(MfcInterconnector.Messages.InvalidIP + System.Environment.NewLine, true);
                return;
            }

            MfcInterconnector.Instance().SetConfiguration(cbDeviceIP.Text, TcpPort, mDevSettings);
        }

        void onMfcMessage(MfcInterconnector.Transaction transaction, string message)
        {
            // The singleton is shared, so messages from other transaction types are ignored here.
            if ((transaction == MfcInterconnector.Transaction.GetConfiguration) || (transaction == MfcInterconnector.Transaction.SetConfiguration))
                __AppendTextToOutput(message + System.Environment.NewLine, true);
        }

        void onTransactionEvent(MfcInterconnector.Transaction transaction, MfcInterconnector.TransactionArgs args)
        {
            // Only readout results are handled. The outcome of a write is reported only through
            // MessageEvent.
            if (transaction == MfcInterconnector.Transaction.GetConfiguration)
            {
                mDevSettings = args.DeviceSettings;

                // BeginInvoke queues the viewer update and button change to run on the form's
                // thread, without blocking the caller.
                this.BeginInvoke((MethodInvoker)(() =>
                    {
                        entityParameterViewer.Object = mDevSettings;
                        __EnableWrite(args.Result == MfcInterconnector.Result.Ok);
                    }
                ));
            }
        }

        void __InitDeviceIpComboBox(string[] ipList, int selectedIpIndex)
        {
            // A null or empty list leaves the combo box as the designer created it.
            if (ipList == null || ipList.Length == 0)
                return;

            // An index out of range falls back to the first entry. For example, index 5 with three
            // addresses selects ipList[0].
            int index = (selectedIpIndex >= 0 && selectedIpIndex < ipList.Length) ? selectedIpIndex : 0;

            cbDeviceIP.Items.Clear();
            cbDeviceIP.Items.AddRange(ipList);

            cbDeviceIP.Text = ipList[index];
        }

        void __AppendTextToOutput(string text, bool prompt = true)
        {
            // With prompt set, each line is prefixed with the local time, as in "[ 14:03:22 ] ".
            // Without it, the text is appended bare.
            string header = (prompt) ? "[ " + System.DateTime.Now.ToLongTimeString() + " ] " : "";
            rtbOutput.AppendText(header + text);
            rtbOutput.ScrollToCaret();
        }

        void __ConfigureEventHandlers(EventHandlersCfg cfg)
        {
            if (cfg == EventHandlersCfg.Bind)
            {
                MfcInterconnector.Instance().MessageEvent += onMfcMessage;
                MfcInterconnector.Instance().TransactionEvent += onTransactionEvent;
            }
            else
            {
                MfcInterconnector.Instance().MessageEvent -= onMfcMessage;
                MfcInterconnector.Instance().TransactionEvent -= onTransactionEvent;
            }
        }

        void __EnableWrite(bool value)
        {
            btnWrite.Enabled = value;
        }

        void nudDevicePort_ValueChanged(object sender, EventArgs e)
        {
            mTcpPort = (int)nudDevicePort.Value;
        }

        void nudDevRequestTimeout_ValueChanged(object sender, EventArgs e)
        {
            mDevRequestTimeout = (int)nudDevRequestTimeout.Value;

            // The new timeout goes to the shared interconnector right away, so it affects all its
            // later requests, even if the dialog is cancelled.
            MfcInterconnector.Instance().HttpRequestTimeout = mDevRequestTimeout;
        }
    }
}
