using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace PhotoAnalyzer
{
    /// <summary>
    /// Device > Firmware update: the user picks a firmware file (*.bin holding the MFC firmware
    /// signature) and sends it to the device with MfcInterconnector.UpdateFirmware; the progress
    /// bar follows the sent part, Cancel stops a running update.
    /// </summary>
    public partial class FirmwareUpdateDialog : Form
    {
        private enum EventHandlersCfg { Bind = 0, Unbind }
        int mTcpPort;
        byte[] mFirmwareData;
        bool mUpdating;

        /// <summary>
        /// The address list and selection are shown as in DeviceSettingsDialog.
        /// </summary>
        public FirmwareUpdateDialog(string[] ipList, int selectedIpIndex, int tcpPort)
        {
            InitializeComponent();

            __ConfigureEventHandlers(EventHandlersCfg.Bind);

            __InitDeviceIpComboBox(ipList, selectedIpIndex);

            mTcpPort = tcpPort;

            __SetUpdating(false);
        }

        /// <summary>
        /// A running update is not left behind: closing asks it to stop and waits for its end.
        /// </summary>
        void FirmwareUpdateDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (mUpdating)
            {
                MfcInterconnector.Instance().CancelFirmwareUpdate();
                e.Cancel = true;
                return;
            }
            __ConfigureEventHandlers(EventHandlersCfg.Unbind);
        }

        void btnBrowse_Click(object sender, EventArgs e)
        {
            if (ofdFirmware.ShowDialog() != DialogResult.OK)
                return;

            tbFirmwareFile.Text = ofdFirmware.FileName;
            pbProgress.Value = 0;

            try
            {
                mFirmwareData = File.ReadAllBytes(ofdFirmware.FileName);
            }
            catch (Exception ex)
            {
                Logger.Instance().Write(ex.ToString());
                mFirmwareData = null;
            }

            if (mFirmwareData == null || !__HasSignature(mFirmwareData))
            {
                mFirmwareData = null;
                __SetStatus(Constants.Messages.IncorrectFirmwareFile);
                MessageBox.Show(Constants.Messages.IncorrectFirmwareFile, Constants.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                __SetStatus(Constants.Messages.ReadyToSendFirmware);
            }
            __SetUpdating(false);
        }

        void btnUpdate_Click(object sender, EventArgs e)
        {
            if (!MfcInterconnector.IsIpValid(cbDeviceIP.Text))
            {
                __SetStatus(MfcInterconnector.Messages.InvalidIP);
                return;
            }

            pbProgress.Value = 0;
            __SetUpdating(true);

            MfcInterconnector.Instance().UpdateFirmware(cbDeviceIP.Text, mTcpPort, mFirmwareData);
        }

        /// <summary>
        /// Stops a running update; otherwise closes the dialog.
        /// </summary>
        void btnCancel_Click(object sender, EventArgs e)
        {
            if (mUpdating)
            {
                MfcInterconnector.Instance().CancelFirmwareUpdate();
                btnCancel.Enabled = false;
                return;
            }
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Messages for other transactions of the shared instance are ignored. Busy means the
        /// update did not start (another transaction runs), and no transaction event follows.
        /// </summary>
        void onMfcMessage(MfcInterconnector.Transaction transaction, string message)
        {
            if (transaction != MfcInterconnector.Transaction.FirmwareUpdate)
                return;

            this.BeginInvoke((MethodInvoker)(() =>
                {
                    __SetStatus(message);
                    if (message == MfcInterconnector.Messages.Busy)
                        __SetUpdating(false);
                }
            ));
        }

        void onTransactionEvent(MfcInterconnector.Transaction transaction, MfcInterconnector.TransactionArgs args)
        {
            if (transaction != MfcInterconnector.Transaction.FirmwareUpdate)
                return;

            this.BeginInvoke((MethodInvoker)(() =>
                {
                    __SetUpdating(false);
                }
            ));
        }

        /// <summary>
        /// Raised from the sending thread, so the bar is set on the form's thread.
        /// </summary>
        void onFirmwareDownloadPercentChanged(int value)
        {
            this.BeginInvoke((MethodInvoker)(() =>
                {
                    pbProgress.Value = Math.Max(pbProgress.Minimum, Math.Min(pbProgress.Maximum, value));
                }
            ));
        }

        /// <summary>
        /// A null or empty list leaves the combo box as it is; an out-of-range index falls back to
        /// the first address.
        /// </summary>
        void __InitDeviceIpComboBox(string[] ipList, int selectedIpIndex)
        {
            if (ipList == null || ipList.Length == 0)
                return;

            int index = (selectedIpIndex >= 0 && selectedIpIndex < ipList.Length) ? selectedIpIndex : 0;

            cbDeviceIP.Items.Clear();
            cbDeviceIP.Items.AddRange(ipList);

            cbDeviceIP.Text = ipList[index];
        }

        /// <summary>
        /// A firmware file holds the MFC firmware signature (ASCII) somewhere in its bytes.
        /// </summary>
        static bool __HasSignature(byte[] data)
        {
            byte[] signature = Encoding.ASCII.GetBytes(MfcInterconnector.Configuration.MfcFirmwareSignature);
            for (int i = 0; i + signature.Length <= data.Length; ++i)
            {
                int j = 0;
                while (j < signature.Length && data[i + j] == signature[j])
                    ++j;
                if (j == signature.Length)
                    return true;
            }
            return false;
        }

        void __SetStatus(string text)
        {
            lblStatus.Text = text;
        }

        /// <summary>
        /// While an update runs only Cancel is available; Update needs a checked firmware file.
        /// </summary>
        void __SetUpdating(bool value)
        {
            mUpdating = value;
            cbDeviceIP.Enabled = !value;
            btnBrowse.Enabled = !value;
            btnUpdate.Enabled = !value && mFirmwareData != null;
            btnCancel.Enabled = true;
        }

        void __ConfigureEventHandlers(EventHandlersCfg cfg)
        {
            if (cfg == EventHandlersCfg.Bind)
            {
                MfcInterconnector.Instance().MessageEvent += onMfcMessage;
                MfcInterconnector.Instance().TransactionEvent += onTransactionEvent;
                MfcInterconnector.Instance().FirmwareDownloadPercentChangedEvent += onFirmwareDownloadPercentChanged;
            }
            else
            {
                MfcInterconnector.Instance().MessageEvent -= onMfcMessage;
                MfcInterconnector.Instance().TransactionEvent -= onTransactionEvent;
                MfcInterconnector.Instance().FirmwareDownloadPercentChangedEvent -= onFirmwareDownloadPercentChanged;
            }
        }
    }
}
