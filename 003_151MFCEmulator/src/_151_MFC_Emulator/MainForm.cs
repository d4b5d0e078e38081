/*
 * Main window of the emulator: it connects a CoreInterconnector, which runs the core chosen in the
 * toolbar, to three port views: indicators in the centre, input port groups on the left and output
 * port groups on the right. The constructor builds the designer layout, creates these helpers,
 * applies the default port configuration, fills the core list from files on disk and subscribes to
 * the interconnector's events. Event handlers marshal onto the UI thread with Invoke and return
 * early once the form starts closing. mMfcCfg holds the configuration last applied to all three
 * port views. When requested on the command line, a FunctionalTester receives output port data,
 * sends messages through the input ports and stops the core when it finishes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Threading;

using _151_MFC_Emulator.Controls;

namespace _151_MFC_Emulator
{
  using Resources = Properties.Resources;

  // ==================================================
  public partial class mainForm : Form
  {
    // ------------------------------------------------
    private static readonly string mCoreMask      = "core.v*";
    /// <summary>
    /// Placeholder entry shown when no core files are found; selecting it keeps the start button
    /// disabled.
    /// </summary>
    private static readonly string mCoreUnknown   = "no.cores.available";
    private static readonly MfcConfiguration mDefaultMfcCfg =
                            MfcConfiguration.DefaultConfiguration();

    public delegate void EnablePortHandler();

    // ------------------------------------------------
    private                   MfcConfiguration  mMfcCfg             =
                              mDefaultMfcCfg;
    private                   CmdOptions        mCmdOpts;
    private                   CoreInterconnector mCoreInterconnector;
    private                   PortIndicatorsUI  mPortIndicatorsUI;
    private                   GroupedPortsUI    mInputPortsUI;
    private                   GroupedPortsUI    mOutputPortsUI;
    /// <summary>
    /// Set at the start of FormClosing and checked by every background event handler, so that none
    /// of them calls Invoke on a form being torn down.
    /// </summary>
    private                   bool              mFormClosing        = false;
    /// <summary>
    /// Stays null unless a functional test was requested; __OnCorePortDataReceived relies on this
    /// through the null-conditional call.
    /// </summary>
    private                   FunctionalTester  mFuncTester         = null;

    // =========================================
    public mainForm(string[] cmdOptions)
    {
      // Must run first, because __InitializeComponents adds its controls to panels that the
      // designer code creates.
      InitializeComponent();

      __InitializeComponents(cmdOptions);
    }

    // ------------------------------------------------
    private void tscCoreSelection_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Start is enabled only for a real core name. Stop is cleared because the selection box is
      // enabled only while no core is running.
      tsbStartCore.Enabled = (tscCoreSelection.Text != mCoreUnknown);
      tsbStopCore.Enabled  = false;
    }

    // ------------------------------------------------
    private void tsbStartCore_Click(object sender, EventArgs e)
    {
      // The selected text is a core file name without its extension; the resulting state changes
      // arrive through StateChangedEvent.
      mCoreInterconnector.Start(tscCoreSelection.Text);
    }

    // ------------------------------------------------
    private void tsbStopCore_Click(object sender, EventArgs e)
    {
      mInputPortsUI   .StopAll();
      mOutputPortsUI  .StopAll();
      mCoreInterconnector.Stop();
    }

    // ------------------------------------------------
    private void __InitializeComponents(string[] cmdOptions)
    {
      mCmdOpts = new CmdOptions(cmdOptions);
      // The interconnector is shared by both port groups, so they send and receive through the
      // same core.
      mCoreInterconnector = new CoreInterconnector(mCmdOpts.EmulMemSaveOption);
      mPortIndicatorsUI   = new PortIndicatorsUI(Constants.AppName,
                                                 mDefaultMfcCfg);
      mInputPortsUI       = new GroupedPortsUI(GroupedPortsUI.Type.Inputs,
                                               mDefaultMfcCfg,
                                               mCoreInterconnector,
                                               mPortIndicatorsUI,
                                               240);
      mOutputPortsUI      = new GroupedPortsUI(GroupedPortsUI.Type.Outputs,
                                               mDefaultMfcCfg,
                                               mCoreInterconnector,
                                               mPortIndicatorsUI,
                                               150);

      Text = Constants.AppName  +  " (" + Constants.AppVersion + ")";

      // Layout is suspended so that adding the three port views causes one layout pass per panel
      // instead of several.
      panelLeft    .SuspendLayout();
      panelRight   .SuspendLayout();
      panelCentral .SuspendLayout();

      panelCentral .Controls.Add(mPortIndicatorsUI);
      panelLeft    .Controls.Add(mInputPortsUI);
      panelRight   .Controls.Add(mOutputPortsUI);

      panelCentral .ResumeLayout();
      panelLeft    .ResumeLayout();
      panelRight   .ResumeLayout();

      // Subscribed before __UpdateCoreList, so that setting SelectedIndex there fires this handler
      // and sets the initial start and stop state.
      tscCoreSelection.SelectedIndexChanged += tscCoreSelection_SelectedIndexChanged;

      __UpdatePortConfiguration(mDefaultMfcCfg);
      __UpdateCoreList();

      mCoreInterconnector.StateChangedEvent    += __OnCoreStateChanged;
      mCoreInterconnector.CoreConfigUpdatedEvent += __OnCoreConfigurationUpdate;
      mCoreInterconnector.CorePortDataReceivedEvent += __OnCorePortDataReceived;

      if (mCmdOpts.FunctionalTestRequired)
      {
        try
        {
          // If creating the tester throws, the catch prints the error and no starter thread is
          // created.
          __InitializeFunctionaltester();

          // Starts the core from a background thread after waiting, in 500 ms steps, until the
          // form's window handle exists, then marshals back with
          // Invoke. Invoke needs the form's window handle, and the constructor is still running at
          // this point. IsBackground keeps this thread from holding the process open on exit.
          new Thread(() =>
          {
            do Thread.Sleep(500); while (!IsHandleCreated);

            Invoke(new MethodInvoker(() =>
            {
              mCoreInterconnector.Start(tscCoreSelection.Text);
            }));
          })
          { IsBackground = true }.Start();
        }
        catch (Exception ex)
        {
          __Output(Messages.TestStartFailed, true);
          __Output(ex.ToString(),            true);
        }
      }
    }

    // ------------------------------------------------
    private void __OnCorePortDataReceived(int    outputPortID,
                                          string message)
    {
      // Each message from an output port is shown in its group, blinks that port's indicator and,
      // during a functional test, goes to the tester.
      mOutputPortsUI .ShowCorePortRxData(outputPortID, message);
      mPortIndicatorsUI.BlinkOutput(outputPortID);
      mFuncTester?.SetData(outputPortID, message);
    }

    // ------------------------------------------------
    private void __EnableStartControls(bool  startEnable,
                                       bool  stopEnable,
                                       bool  coreSelectionEnable)
    {
      tsbStartCore .Enabled       = startEnable;
      tsbStopCore  .Enabled       = stopEnable;
      tscCoreSelection.Enabled    = coreSelectionEnable;
    }

    // ------------------------------------------------
    private void __OnCoreStateChanged(CoreInterconnector.State state,
                                      string                   msg)
    {
      // Invoke blocks the raising thread until the UI thread runs the lambda, so it is skipped
      // once closing has begun.
      if (mFormClosing)
        return;

      Invoke(new MethodInvoker(() =>
      {
        bool testingStarted = false;
        switch (state)
        {
          // While starting, all three controls are disabled, so no second start or core change can
          // happen.
          case CoreInterconnector.State.Starting :
            __EnableStartControls(false, false, false);
            break;
          case CoreInterconnector.State.Started :
            __EnableStartControls(false, true, false);
            if (mFuncTester != null)
            {
              // The tester receives the result of Clone rather than mMfcCfg itself, built from the
              // configuration in use when the core started.
              testingStarted = mFuncTester.Start(mCmdOpts.FunctionalTestFolder, (MfcConfiguration)mMfcCfg.Clone());
              if (!testingStarted)
                MessageBox.Show(Messages.TestStartFailed, Constants.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            break;
          // Port views return to the default configuration, because the configuration the core
          // reported no longer applies.
          case CoreInterconnector.State.Stopped :
            __EnableStartControls(true, false, true);
            __UpdatePortConfiguration(mDefaultMfcCfg);
            break;
        }
        // An Error state matches no case above, so the controls keep their state; only its message
        // is highlighted.
        __Output(msg, state == CoreInterconnector.State.Error);
        if (testingStarted)
          __Output(Messages.TestingStarted, true);
      }));
    }

    // ------------------------------------------------
    private void __AppendOutputPrefix()
    {
      // Each output line starts with the local long time, like "[ 14:03:07 ]  ", followed by the
      // message.
      rtbOutput.AppendText("[ ");
      rtbOutput.AppendText(DateTime.Now.ToLongTimeString());
      rtbOutput.AppendText(" ]  ");
    }

    // ------------------------------------------------
    private void __Output(string message, bool highlight)
    {
      if (message == null)
        return;

      __AppendOutputPrefix();
      // Setting SelectionColor at the end of the text colours the text appended next. It is then
      // restored so that later lines use the normal colour.
      if (highlight)
        rtbOutput.SelectionColor = SystemColors.Highlight;
      rtbOutput.AppendText(message);
      if (highlight)
        rtbOutput.SelectionColor = rtbOutput.ForeColor;
      rtbOutput.AppendText(Environment.NewLine);
      rtbOutput.ScrollToCaret();
    }

    // ------------------------------------------------
    private void __UpdateCoreList()
    {
      toolStrip.SuspendLayout();
      string[]  corelist = __LoadCoreList();
      // A null result (load failed) and an empty list both lead to the placeholder, so the list
      // always has an item and index 0 is valid.
      if ((corelist == null)  ||  (corelist.Length == 0))
        tscCoreSelection.Items.Add(mCoreUnknown);
      else
        tscCoreSelection.Items.AddRange(corelist);
      tscCoreSelection.SelectedIndex = 0;
      toolStrip.ResumeLayout();
    }

    // ------------------------------------------------
    private string[] __LoadCoreList()
    {
      try
      {
        List<string>  corelist = new List<string>();
        // Looks in the cores folder under the current working directory, not the executable's
        // folder, for files matching "core.v*". For example "core.v2.dll" becomes "core.v2".
        string[]      fnames   = Directory.GetFiles(Directory.GetCurrentDirectory()
                                                    + "\\"
                                                    + Constants.CoresFolder,
                                                    mCoreMask);
        foreach (string fname in fnames)
          corelist.Add(Path.GetFileNameWithoutExtension(fname));
        // Sorted in descending order so that the greatest name is first and selected by default.
        // The comparison works on text, so "core.v9" comes before "core.v10".
        corelist.Sort((lhs, rhs) => rhs.CompareTo(lhs));
        return corelist.ToArray();
      }
      catch (Exception)
      {
        // Any failure, such as a missing cores folder, is reported as null instead of an
        // exception.
        return null;
      }
    }

    // ------------------------------------------------
    private void __OnCoreConfigurationUpdate(MfcConfiguration cfg)
    {
      if (mFormClosing)
        return;

      Invoke(new MethodInvoker(() =>
      {
        __UpdatePortConfiguration(cfg);
      }));
    }

    // ------------------------------------------------
    private void __UpdatePortConfiguration(MfcConfiguration cfg)
    {
      // Each later ReInit runs only if the earlier ones succeeded. On failure mMfcCfg falls back
      // to the default, while the views that already re-initialised keep cfg.
      bool ok = mPortIndicatorsUI .ReInit(cfg);

      if (ok)
        ok = mInputPortsUI   .ReInit(cfg);
      if (ok)
        ok = mOutputPortsUI  .ReInit(cfg);

      if (! ok)
      {
        mMfcCfg = mDefaultMfcCfg;
        MessageBox.Show(Messages.PortConfigurationUpdateError,
                        Constants.AppName,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
        return;
      }

      mMfcCfg = cfg;
    }

    // ------------------------------------------------
    private void buttonOutputHeader_Click(object sender, EventArgs e)
    {
      panelOutputBottom.Visible = !panelOutputBottom.Visible;
    }

    // ------------------------------------------------
    private void mainForm_FormClosing(object                 sender,
                                      FormClosingEventArgs   e)
    {
      // Set before stopping anything, so core events raised during Terminate return without
      // calling Invoke.
      mFormClosing = true;

      // Closing stops the port groups first, as the stop button does, then calls Terminate rather
      // than Stop.
      mInputPortsUI   .StopAll();
      mOutputPortsUI  .StopAll();
      mCoreInterconnector.Terminate();
    }

    // ------------------------------------------------
    private void tsbCollapseAll_Click(object sender, EventArgs e)
    {
      mInputPortsUI  .CollapseAll();
      mOutputPortsUI .CollapseAll();
    }

    // ------------------------------------------------
    private void tsbUncollapseAll_Click(object sender, EventArgs e)
    {
      mInputPortsUI  .UncollapseAll();
      mOutputPortsUI .UncollapseAll();
    }

    // ------------------------------------------------
    private void tsbClearOutput_Click(object sender, EventArgs e)
    {
      // Only Yes clears the log; No, Cancel and closing the dialog all keep it.
      if (MessageBox.Show(Messages.OutputClearAck,
                          Constants.AppName,
                          MessageBoxButtons.YesNoCancel,
                          MessageBoxIcon.Question) != DialogResult.Yes)
        return;

      rtbOutput.Clear();
    }

    // ------------------------------------------------
    private void __InitializeFunctionaltester()
    {
      mFuncTester = new FunctionalTester();

      // The tester's send request goes to the input port group, and the value SendTestMessage
      // returns is passed back to the tester.
      mFuncTester.OnTransferEvent  += (int    portID,
                                       string msg) =>
                                      {
                                        return mInputPortsUI.SendTestMessage(portID, msg);
                                      };

      // Test results are written to the log highlighted, on the UI thread.
      mFuncTester.OnMessageEvent    += (string result) =>
                                      {
                                        if (mFormClosing)
                                          return;

                                        Invoke(new MethodInvoker(() =>
                                        {
                                          __Output(result, true);
                                        }));
                                      };

      // When the test finishes the core is stopped, which leads through __OnCoreStateChanged to
      // the Stopped state and the default port configuration.
      mFuncTester.OnTestDoneEvent   += () =>
                                      {
                                        if (mFormClosing)
                                          return;

                                        Invoke(new MethodInvoker(() =>
                                        {
                                          mCoreInterconnector.Stop();
                                        }));
                                      };
    }

    // ------------------------------------------------
    private void tsmiAbout_Click(object sender, EventArgs e)
    {
      // The using block disposes the dialog after its modal display closes.
      using (AboutBox ab = new AboutBox())
        ab.ShowDialog();
    }
  }
}
