/*
 * Brings up an external core from one background thread: a configuration channel, a control pipe,
 * the core process and the data pipe ports. Each startup step runs only if the previous one
 * succeeded. The thread waits for both channels to connect and for a first configuration, starts
 * the ports from that configuration, then sends ConnectPorts over the control pipe. After that it
 * forwards each new configuration until a stop is flagged by Stop, Terminate or a sub-manager
 * error, then tears everything down and reports Stopped. Port messages pass through unchanged in
 * both directions.
 */
using System;
using System.Threading;

namespace _151_MFC_Emulator
{
	public class CoreInterconnector
	{		
		public delegate void CoreConfigUpdatedHandler(MfcConfiguration cfg);

		public enum State
		{
			Stopped,
			Starting,
			Started,
			Error,
			Message,
		}

		public delegate void StateChangedHandler(State state, string msg);

		private object mCS = new object();

		private bool mStarted;
		private bool mStopPending;

		private string mCoreName = string.Empty;

		private CoreConfigManager mCoreConfigManager = new CoreConfigManager();
		private CoreControlManager mCoreControlManager = new CoreControlManager();
		private CoreProcessManager mCoreProcessManager;
		private MfcConfiguration.ConfigurationHolder mMfcConfigHolder = new MfcConfiguration.ConfigurationHolder();
		private PipePorts mPipePorts = new PipePorts();

		public State CoreState { get; private set; }

		public event StateChangedHandler StateChangedEvent;
		public event CoreConfigUpdatedHandler CoreConfigUpdatedEvent;
		public event CorePortDataReceivedHandler CorePortDataReceivedEvent;

		private static readonly int CoreConfigManagerConnectionTimeout_ms = 3000;
		private static readonly int CoreControlManagerConnectionTimeout_ms = 500;
		private static readonly int FirstCoreConfigUpdateTimeout_ms = 1000;
		/// <summary>
		/// Besides bounding the wait for a new configuration, this also sets how often the running
		/// loop rechecks the stop flag.
		/// </summary>
		private static readonly int CoreConfigWaitTimeout_ms = 250;
		private static readonly int CoreControlMsgTimeout_ms = 250;
		private static readonly int PipePortsStartTimeout_ms = 1000;
		private static readonly int PipePortsConnectionTimeout_ms = 1000;

		private Thread mThr;

		public CoreInterconnector(bool memSaveOption)
		{
			mCoreProcessManager = new CoreProcessManager(memSaveOption);

			mCoreProcessManager.StateChangedEvent += __OnCoreProcessStateChanged; 
			mCoreConfigManager.StateChangedEvent += __OnCoreConfigManagerStateChanged;
			mCoreConfigManager.ConfigUpdatedEvent += __OnCoreConfigUpdated;
			mCoreControlManager.StateChangedEvent += __OnCoreControlManagerStateChanged;
			mPipePorts.MessageReceivedEvent += __OnMessageReceived;
		}

		public void Start(string core)
		{
			lock (mCS)
			{
				if (mStarted)
				{
					throw new InvalidOperationException("Core already started!");
				}

				try
				{
					mCoreName = core;

					// The flag is set before the thread starts, so a second Start throws even
					// while startup is still running.
					mStarted = true;

					mThr = new Thread(__EntryPoint);
					mThr.IsBackground = true;
					mThr.Start();
				}
				catch
				{
					mStarted = false;
					__ChangeState(State.Error, Messages.CoreStartError);
				}
			}
		}

		/// <summary>
		/// Only sets the flag and returns. The worker notices it within about 250 ms and does the
		/// shutdown itself.
		/// </summary>
		public void Stop()
		{
			lock (mCS)
			{
				if (!mStarted)
				{
					return;
				}

				mStopPending = true;
			}
		}

		public void Terminate()
		{
			lock (mCS)
			{
				if (!mStarted)
				{
					return;
				}

				mStopPending = true;

				// Waits up to one second for the worker to finish. If it has not, the core process
				// is killed directly. The lock stays held for the whole wait.
				if(!mThr.Join(1000))
				{
					mCoreProcessManager.Stop();
				}
			}
		}

		public bool SendMessage(int inputPortID, string message)
		{
			return mPipePorts.SendMessage(inputPortID, message);
		}

		private void __OnMessageReceived(int outputPortID, string message)
		{
			CorePortDataReceivedEvent?.Invoke(outputPortID, message);
		}

		private void __ChangeState(State state, string msg = null)
		{
			CoreState = state;
			StateChangedEvent?.Invoke(state, msg);
		}

		/// <summary>
		/// Shuts down in a fixed order: control pipe, configuration channel, ports, and the process
		/// last.
		/// </summary>
		private void __Stop()
		{
			mCoreControlManager.Stop();
			mCoreConfigManager.Stop();
			mPipePorts.Stop();
			mCoreProcessManager.Stop();			
			
		}

		private void __Reset()
		{
			mMfcConfigHolder.Reset();

			mStopPending = false;
			mStarted = false;
		}

		/// <summary>
		/// Process events never stop the interconnector. Only Error is passed on as Error, and
		/// every other state is passed on as Message.
		/// </summary>
		private void __OnCoreProcessStateChanged(CoreProcessManager.State state, string msg)
		{			
			__ChangeState(
				state == CoreProcessManager.State.Error 
				? 
				State.Error 
				: 
				State.Message
				,
				msg);
		}

		private void __OnCoreConfigManagerStateChanged(CoreConfigManager.State state, string msg)
		{
			if (state == CoreConfigManager.State.Error)
			{
				// Setting the flag makes the worker loop exit and run the full teardown.
				mStopPending = true;
				__ChangeState(State.Error, msg);
				return;
			}

			__ChangeState(State.Message, msg);
		}

		private void __OnCoreControlManagerStateChanged(CoreControlManager.State state, string msg)
		{
			if (state == CoreControlManager.State.Error)
			{
				mStopPending = true;
				__ChangeState(State.Error, msg);
				return;
			}

			__ChangeState(State.Message, msg);
		}

		/// <summary>
		/// A null configuration counts as a configuration failure and stops the core. Any other
		/// configuration is stored in the holder for the worker to pick up.
		/// </summary>
		private void __OnCoreConfigUpdated(MfcConfiguration cfg)
		{
			if (cfg == null)
			{
				mStopPending = true;
				__ChangeState(State.Error, Messages.CoreConfigError);
				return;
			}

			mMfcConfigHolder.Set(cfg);
		}

		private void __EntryPoint()
		{
			__ChangeState(State.Starting, Messages.CoreStarting);


			bool ok = mCoreConfigManager.Start();

			if (ok) ok = mCoreControlManager.Start();

			if(ok) ok = mCoreProcessManager.Start(mCoreName);				

			if(ok) ok = mCoreConfigManager.WaitForConnected(CoreConfigManagerConnectionTimeout_ms);

			if (ok) ok = mCoreControlManager.WaitForConnected(CoreControlManagerConnectionTimeout_ms);

			if (ok)
			{
				// The same configuration is used both to start the ports and, at the end, for the
				// first update notification.
				ok = mMfcConfigHolder.WaitForConfiguration(out MfcConfiguration cfg, FirstCoreConfigUpdateTimeout_ms);

				if(ok) ok = mPipePorts.Start(cfg, PipePortsStartTimeout_ms);

				// ConnectPorts is sent only after the port servers are started.
				if (ok) ok = mCoreControlManager.SendCommand(CoreControlManager.Command.ConnectPorts, CoreControlMsgTimeout_ms);

				if(ok)
				{
					ok = mPipePorts.WaitForAllPortsConnection(PipePortsConnectionTimeout_ms);
					
					if(!ok)
					{
						// Among the startup steps, only this timeout raises Error here. Other
						// failures just set the stop flag below.
						__ChangeState(State.Error, Messages.PipePortsConnectionTimeout);
					}
				}

				if(ok)
				{
					CoreConfigUpdatedEvent?.Invoke(cfg);
				}
			}

			if (ok)
			{
				__ChangeState(State.Started, Messages.CoreStarted);
			}
			else
			{
				// A failed startup goes straight to shutdown, because the loop breaks on its first
				// pass.
				mStopPending = true;
			}
			
			while (true)
			{
				if(mStopPending)
				{
					break;
				}

				if(mMfcConfigHolder.WaitForConfiguration(out MfcConfiguration cfg, CoreConfigWaitTimeout_ms))
				{
					CoreConfigUpdatedEvent?.Invoke(cfg);
				}
			}

			__Stop();

			// The holder is cleared before Stopped is raised, so a configuration from this run is
			// not replayed and a listener may call Start again.
			__Reset();

			__ChangeState(State.Stopped, Messages.CoreStopped);
		}
	}
}
