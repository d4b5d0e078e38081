/*
 * Builds and hosts one scrollable column of collapsible port views from an MfcConfiguration,
 * either all inputs or all outputs. Each port is a header button stacked above a panel. The panel
 * holds either an InputPortUI wired to a CorePortWriter or an OutputPortUI tagged with its port
 * ID. __ReInit builds a complete new set, disables the old one, swaps the array under mCS and then
 * replaces the child controls. The other public methods read a snapshot of that array to route
 * received data, toggle visibility, disable ports or send a test message.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace _151_MFC_Emulator.Controls
{
    internal class GroupedPortsUI : UserControl
    {
        public enum Type
        {
            Inputs,
            Outputs
        }

        private struct PortUI
        {
            public ButtonEx header;
            public Panel panel;
            public UserControl control;
        }

        /// <summary>
        /// Fixed at construction, this decides how ports are built and whether SendTestMessage
        /// works.
        /// </summary>
        private Type mType;
        private CoreInterconnector mCore;
        private PortIndicatorsUI mIndicators;

        /// <summary>
        /// Guards only the swap and snapshot reads of mPorts, not the controls inside it.
        /// </summary>
        private object mCS = new object();

        private PortUI[] mPorts = new PortUI[0];

        /// <summary>
        /// Read by __ReInit, so a change applies only to ports built by the next ReInit.
        /// </summary>
        public int PortUiHeight
        {
            get;
            set;
        }

        public GroupedPortsUI(Type type, MfcConfiguration cfg, CoreInterconnector core, PortIndicatorsUI indicators, int portUiHeight)
        {
            mType = type;
            mCore = core;
            mIndicators = indicators;
            this.PortUiHeight = portUiHeight;

            this.Dock = DockStyle.Fill;
            this.AutoScroll = true;

            __ReInit(cfg);
        }

        /// <summary>
        /// Returns false if building the new ports threw; the old ports then stay shown and
        /// enabled.
        /// </summary>
        public bool ReInit(MfcConfiguration cfg)
        {
            return __ReInit(cfg);
        }

        /// <summary>
        /// Routes text to the output view whose PortID matches. Nothing happens when none matches,
        /// as in an inputs group, and exceptions from the view are discarded.
        /// </summary>
        public void ShowCorePortRxData(int outputPortID, string message)
        {
            OutputPortUI port = null;

            lock(mCS)
            {
                port = __FindOutputPort(outputPortID);
            }

            try
            {
                port?.ShowReceivedData(message);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Disables each port control in the current snapshot; an exception ends the loop and is
        /// discarded.
        /// </summary>
        public void StopAll()
        {
            PortUI[] ports = null;

            lock (mCS)
            {
                ports = mPorts;
            }

            if (ports != null)
            {
                try
                {
                    foreach (PortUI p in ports)
                    {
                        (p.control as IBasePort).SetDisabled(true);
                    }
                }
                catch
                {
                }
            }
        }

        public void CollapseAll()
        {
            PortUI[] ports = null;

            lock (mCS)
            {
                ports = mPorts;
            }

            if (ports != null)
            {
                try
                {
                    foreach (PortUI p in ports)
                    {
                        p.panel.Visible = false;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Shows only panels whose header is enabled, so ports that were inactive at build time
        /// stay hidden.
        /// </summary>
        public void UncollapseAll()
        {
            PortUI[] ports = null;

            lock (mCS)
            {
                ports = mPorts;
            }

            if (ports != null)
            {
                try
                {
                    foreach (PortUI p in ports)
                    {
                        if (p.header.Enabled)
                        {
                            p.panel.Visible = true;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// portID here is the position in mPorts, which follows GetInputs order, not the port's own
        /// ID. Collapsed or inactive ports refuse the message.
        /// </summary>
        public bool SendTestMessage(int portID, string msg)
        {
            if (mType != Type.Inputs)
            {
                return false;
            }

            if (portID < 0 || portID >= mPorts.Length)
            {
                return false;
            }

            if (!mPorts[portID].panel.Visible)
            {
                return false;
            }

            return (mPorts[portID].control as InputPortUI).SendTestMessage(msg);
        }

        /// <summary>
        /// Returns the first output view with this PortID by linear scan; callers hold mCS around
        /// it.
        /// </summary>
        private OutputPortUI __FindOutputPort(int portID)
        {
            foreach (PortUI p in mPorts)
            {
                if (p.control is OutputPortUI && (p.control as OutputPortUI).PortID == portID)
                {
                    return p.control as OutputPortUI;
                }
            }

            return null;
        }

        /// <summary>
        /// Toggles the panel paired with the clicked header, found by comparing the sender with
        /// each stored header.
        /// </summary>
        private void header_Click(object sender, EventArgs e)
        {
            foreach (PortUI p in mPorts)
            {
                if (sender == p.header)
                {
                    p.panel.Visible = !p.panel.Visible;
                }
            }
        }

        /// <summary>
        /// Builds the header, panel and view but leaves the view outside the panel; __ReInit adds
        /// it there.
        /// </summary>
        private void __CreatePort(out PortUI portUI, int portID, string name, bool enabled, int portUiHeight)
        {
            portUI = new PortUI();

            var panel = new Panel();
            panel.Dock = DockStyle.Top;
            panel.Size = new Size(100, portUiHeight);
            panel.Visible = enabled;

            var header = new ButtonEx();
            header.Dock = DockStyle.Top;
            header.Size = new Size(100, 23);
            header.Text = name;
            header.Click += new EventHandler(header_Click);
            header.Enabled = enabled;

            UserControl ui = null;

            if (mType == Type.Inputs)
            {
                var iport = new InputPortUI();
                iport.SetCorePortWriter(new CorePortWriter(mCore, mIndicators, portID));

                ui = iport;
            }
            else
            {
                ui = new OutputPortUI() { PortID = portID };
            }

            ui.Dock = DockStyle.Fill;

            portUI.header = header;
            portUI.panel = panel;
            portUI.control = ui;
        }

        /// <summary>
        /// True only when every bit of the group's active flag is set. For example, a state with
        /// InputActive but not OutputActive counts as active for an inputs group only.
        /// </summary>
        private bool __IsActive(Port.State state)
        {
            Port.State st = (mType == Type.Inputs) ? Port.State.InputActive : Port.State.OutputActive;
            return (state & st) == st;
        }

        /// <summary>
        /// If the configuration yields more ports than its total, the index overflows; if it yields
        /// fewer, an unfilled entry has a null panel. Either case throws and returns false before
        /// mPorts changes.
        /// </summary>
        private bool __ReInit(MfcConfiguration configuration)
        {
            PortUI[] newPorts = null;

            try
            {
                if (mType == Type.Inputs)
                {
                    newPorts = new PortUI[configuration.TotalInputs];

                    int i = 0;
                    foreach (var input in configuration.GetInputs())
                    {
                        __CreatePort(out newPorts[i++], input.ID, input.Configuration.Name + " (input)", __IsActive(input.Configuration.State), PortUiHeight);
                    }
                }

                if (mType == Type.Outputs)
                {
                    newPorts = new PortUI[configuration.TotalOutputs];

                    int i = 0;
                    foreach (var output in configuration.GetOutputs())
                    {
                        __CreatePort(out newPorts[i++], output.ID, output.Configuration.Name + " (output)", __IsActive(output.Configuration.State), PortUiHeight);
                    }
                }

                for (int i = newPorts.Length - 1; i >= 0; --i)
                {
                    newPorts[i].panel.Controls.Add(newPorts[i].control);
                }
            }
            catch
            {
                return false;
            }

            // Old ports are disabled before the swap, and a failure there does not stop the
            // rebuild.
            var oldPorts = mPorts;

            try
            {
                foreach (PortUI p in oldPorts)
                {
                    (p.control as IBasePort).SetDisabled(true);
                }
            }
            catch
            {
            }

            lock (mCS)
            {
                mPorts = newPorts;
            }

            SuspendLayout();
            Controls.Clear();

            // Top-docked controls added later sit higher. Adding in reverse therefore puts port
            // 0's header at the top with its panel beneath, in configuration order.
            for (int i = mPorts.Length - 1; i >= 0; --i)
            {
                Controls.Add(mPorts[i].panel);
                Controls.Add(mPorts[i].header);
            }

            ResumeLayout();

            return true;
        }
    }
}
