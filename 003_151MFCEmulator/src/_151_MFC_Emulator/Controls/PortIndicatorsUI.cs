/*
 * Shows a column of input and output activity lights for every configured port, grouped into
 * input, in-out and other panels under a caption. ReInit builds new indicator arrays from the
 * configuration and swaps them in under the lock mCS. BlinkInput and BlinkOutput light an
 * indicator on the UI thread and then signal a background thread. After about 250 ms, that thread
 * switches every indicator off through Invoke. Blinks that come in during that pause are cleared
 * together in the same pass.
 */
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace _151_MFC_Emulator.Controls
{
  /// <summary>
  /// Port activity indicators
  /// </summary>
  public class PortIndicatorsUI : UserControl
  {
    /// <summary>
    /// Creates indicators user control
    /// </summary>
    /// <param name="caption">Indicators control caption</param>
    /// <param name="cfg">Current emulator configuration</param>
    public PortIndicatorsUI(string caption, MfcConfiguration cfg)
    {
      __InitializeComponents(caption);
      // The blink thread is already running by this point, but the empty Indicator arrays make its
      // clearing loop do nothing until this call fills them.
      __ReInit(cfg);
    }

    ~PortIndicatorsUI()
    {
      try {
        // The finalizer is the only place that releases the event; any exception from it is
        // ignored.
        mEvent?.Dispose();
      }
      catch {
      }
    }

    /// <summary>
    /// Reinitializes indicators
    /// </summary>
    /// <param name="cfg">Emulator configuration</param>
    /// <returns>true if re-initialization was successful, otherwise - false</returns>
    public bool ReInit(MfcConfiguration cfg)
    {
      return __ReInit(cfg);
    }

    /// <summary>
    /// Activates input indicator
    /// </summary>
    /// <param name="portID">Indicator ID</param>
    public void BlinkInput(int portID)
    {
      this.Invoke(new MethodInvoker(() => {
        __BlinkInput(portID);
      }));
      // The indicator is already on when the flag is set, so the thread's next clearing pass is
      // sure to include it.
      mBlink = true;
      mEvent.Set();
    }

    /// <summary>
    /// Activates output indicator
    /// </summary>
    /// <param name="portID">Indicator ID</param>
    public void BlinkOutput(int portID)
    {
      this.Invoke(new MethodInvoker(() => {
        __BlinkOutput(portID);
      }));
      mBlink = true;
      mEvent.Set();
    }

    void __InitializeComponents(string caption)
    {
      mThr = new Thread(__EntryPoint);
      // As a background thread it does not keep the process alive, and its loop has no other exit
      // except disposal errors.
      mThr.IsBackground = true;
      mThr.Start();

      mCaptionLabel.Dock = DockStyle.Top;
      mCaptionLabel.BorderStyle = BorderStyle.FixedSingle;
      mCaptionLabel.BackColor = SystemColors.GradientActiveCaption;
      mCaptionLabel.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, (byte)204);
      mCaptionLabel.TextAlign = ContentAlignment.MiddleCenter;
      mCaptionLabel.Text = caption;

      this.Dock = DockStyle.Top;
    }
    void __BlinkInput(int portID)
    {
      lock(mCS) {

        // IDs index input indicators first, then in-out, then other ones; with 2 input, 3 in-out
        // and 1 other port, IDs 0 to 1 are input ports, 2 to 4 in-out ports and 5 the other port.
        // An ID at or past the end is ignored.
        if(portID < mAllInputIndicators.Length) {
          if(mAllInputIndicators[portID] is InPortIndicatorUI) {
            (mAllInputIndicators[portID] as InPortIndicatorUI).IsOn = true;
          }
          if(mAllInputIndicators[portID] is InOutPortIndicatorUI) {
            (mAllInputIndicators[portID] as InOutPortIndicatorUI).IsInputOn = true;
          }
        }

      }
    }
    void __BlinkOutput(int portID)
    {
      lock(mCS) {

        // Output IDs count only in-out and other ports, so in the example above IDs 0 to 2 are
        // in-out ports and 3 is the other port.
        if(portID >= mAllOutputIndicators.Length) {
          return;
        }
        (mAllOutputIndicators[portID] as InOutPortIndicatorUI).IsOutputOn = true;

      }
    }

    void __InitInPortIndicator(InPortIndicatorUI indicator, Port.Configuration portCfg)
    {
      indicator.Caption = portCfg.Name;
      indicator.Dock = DockStyle.Top;
      // Each direction is active only when its flag bit is set in the port state; the light always
      // starts off.
      indicator.IsActive = ((portCfg.State & Port.State.InputActive) == Port.State.InputActive);
      indicator.IsOn = false;
      indicator.Size = InPortIndicatorUI.RecommendedSize;
    }
    void __InitInOutPortIndicator(InOutPortIndicatorUI indicator, Port.Configuration portCfg)
    {
      indicator.Caption = portCfg.Name;
      indicator.Dock = DockStyle.Top;
      indicator.IsInputActive = ((portCfg.State & Port.State.InputActive) == Port.State.InputActive);
      indicator.IsInputOn = false;
      indicator.IsOutputActive = ((portCfg.State & Port.State.OutputActive) == Port.State.OutputActive);
      indicator.IsOutputOn = false;
      indicator.Size = InOutPortIndicatorUI.RecommendedSize;
    }
    bool __ReInit(MfcConfiguration cfg)
    {
      InPortIndicatorUI[] inPortIndicators = null;
      InOutPortIndicatorUI[] inOutPortIndicators = null;
      InOutPortIndicatorUI[] otherPortIndicators = null;
      UserControl[] allIndicators = null;
      UserControl[] allOutIndicators = null;

      // Everything is built into locals first, so if reading the configuration throws, the method
      // returns false and leaves the current indicators in place.
      try {

        inPortIndicators = new InPortIndicatorUI[cfg.Input.Count];
        for(int i = 0; i < inPortIndicators.Length; i++) {
          inPortIndicators[i] = new InPortIndicatorUI();
          __InitInPortIndicator(inPortIndicators[i], cfg.Input.PortConfiguration[i]);
        }

        inOutPortIndicators = new InOutPortIndicatorUI[cfg.InOut.Count];
        for(int i = 0; i < inOutPortIndicators.Length; i++) {
          inOutPortIndicators[i] = new InOutPortIndicatorUI();
          __InitInOutPortIndicator(inOutPortIndicators[i], cfg.InOut.PortConfiguration[i]);
        }

        otherPortIndicators = new InOutPortIndicatorUI[cfg.Other.Count];
        for(int i = 0; i < otherPortIndicators.Length; i++) {
          otherPortIndicators[i] = new InOutPortIndicatorUI();
          __InitInOutPortIndicator(otherPortIndicators[i], cfg.Other.PortConfiguration[i]);
        }

        System.Collections.Generic.List<UserControl> all = new System.Collections.Generic.List<UserControl>();
        all.AddRange(inPortIndicators);
        all.AddRange(inOutPortIndicators);
        all.AddRange(otherPortIndicators);
        allIndicators = all.ToArray();

        System.Collections.Generic.List<UserControl> allOut = new System.Collections.Generic.List<UserControl>();
        allOut.AddRange(inOutPortIndicators);
        allOut.AddRange(otherPortIndicators);
        allOutIndicators = allOut.ToArray();

      }
      catch {
        return false;
      }

      // The same lock is used by the blink methods, so they never index a half-replaced set of
      // arrays.
      lock(mCS) {
        mInPortIndicators.indicators = inPortIndicators;
        mInOutPortIndicators.indicators = inOutPortIndicators;
        mOtherPortIndicators.indicators = otherPortIndicators;
        mAllInputIndicators = allIndicators;
        mAllOutputIndicators = allOutIndicators;
      }

      mInPortIndicators.panel.SuspendLayout();
      mInOutPortIndicators.panel.SuspendLayout();
      mOtherPortIndicators.panel.SuspendLayout();

      mInPortIndicators.panel.Controls.Clear();
      mInOutPortIndicators.panel.Controls.Clear();
      mOtherPortIndicators.panel.Controls.Clear();

      // With DockStyle.Top the control added last is placed at the top, so adding in reverse shows
      // index 0 first.
      for(int i = mInPortIndicators.indicators.Length - 1; i >= 0; i--) {
        mInPortIndicators.panel.Controls.Add(mInPortIndicators.indicators[i]);
      }
      for(int i = mInOutPortIndicators.indicators.Length - 1; i >= 0; i--) {
        mInOutPortIndicators.panel.Controls.Add(mInOutPortIndicators.indicators[i]);
      }
      for(int i = mOtherPortIndicators.indicators.Length - 1; i >= 0; i--) {
        mOtherPortIndicators.panel.Controls.Add(mOtherPortIndicators.indicators[i]);
      }

      // A panel's height is the row height times the port count; for example, 3 input ports of
      // height h give 3h, and zero ports collapse the panel.
      mInPortIndicators.panel.Height = InPortIndicatorUI.RecommendedSize.Height * cfg.Input.Count;
      mInOutPortIndicators.panel.Height = InOutPortIndicatorUI.RecommendedSize.Height * cfg.InOut.Count;
      mOtherPortIndicators.panel.Height = InOutPortIndicatorUI.RecommendedSize.Height * cfg.Other.Count;
      this.Height = mCaptionLabel.Height +
                    mInPortIndicators.panel.Height +
                    mInOutPortIndicators.panel.Height +
                    mOtherPortIndicators.panel.Height;

      mInPortIndicators.panel.ResumeLayout();
      mInOutPortIndicators.panel.ResumeLayout();
      mOtherPortIndicators.panel.ResumeLayout();

      this.SuspendLayout();

      this.Controls.Clear();
      // Added in reverse for the same reason, which stacks the caption, input, in-out and other
      // panels from top to bottom.
      this.Controls.Add(mOtherPortIndicators.panel);
      this.Controls.Add(mInOutPortIndicators.panel);
      this.Controls.Add(mInPortIndicators.panel);
      this.Controls.Add(mCaptionLabel);
      
      this.ResumeLayout();

      return true;
    }

    void __EntryPoint()
    {
      while(true) {

        // Waits for a signal but wakes every 200 ms anyway, so a set flag is picked up even
        // without a signal.
        mEvent.WaitOne(200);
        if(mBlink) {
          mBlink = false;
          // The pause keeps the lights on long enough to be seen; blinks in this window only set
          // the flag again, which causes one more clearing pass.
          System.Threading.Thread.Sleep(250);
          try {
            this.Invoke(new MethodInvoker(() => {
              // This resets every indicator, not only the one that blinked.
              foreach(var c in mInPortIndicators.indicators) (c as InPortIndicatorUI).IsOn = false;
              foreach(var c in mInOutPortIndicators.indicators) {
                (c as InOutPortIndicatorUI).IsInputOn = false;
                (c as InOutPortIndicatorUI).IsOutputOn = false;
              }
              foreach(var c in mOtherPortIndicators.indicators) {
                (c as InOutPortIndicatorUI).IsInputOn = false;
                (c as InOutPortIndicatorUI).IsOutputOn = false;
              }
            }));
          }
          catch(System.ObjectDisposedException) {
            // Once the control is disposed, Invoke can no longer reach it, so the thread ends
            // here.
            return;
          }
          catch(System.InvalidOperationException) {
            // Invoke also throws this exception when the control has no handle; the thread ends
            // only if the control is being disposed, and otherwise it keeps looping.
            if(this.IsDisposed || this.Disposing) {
              return;
            }
          }
        }

      }
    }

    /// <summary>
    /// Pairs one group's panel with its indicators; the panel is kept across ReInit calls and only
    /// its children change.
    /// </summary>
    class Indicator
    {
      public Panel panel = new Panel();
      public UserControl[] indicators = new UserControl[0];

      public Indicator()
      {
        panel.Dock = DockStyle.Top;
        panel.BorderStyle = BorderStyle.FixedSingle;
      }
    }

    /// <summary>
    /// Set by the blink methods and cleared by the thread before its pause.
    /// </summary>
    bool mBlink = false;
    Thread mThr = null;
    object mCS = new object();

    Label mCaptionLabel = new Label();
    Indicator mInPortIndicators  = new Indicator();
    Indicator mInOutPortIndicators = new Indicator();
    Indicator mOtherPortIndicators = new Indicator();
    UserControl[] mAllInputIndicators = new UserControl[0];
    UserControl[] mAllOutputIndicators = new UserControl[0]; 
    /// <summary>
    /// Auto-reset, so each wait uses up one signal; several Set calls before a wait wake the thread
    /// only once.
    /// </summary>
    AutoResetEvent mEvent = new AutoResetEvent(false);
  }
}
