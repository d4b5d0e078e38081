/*
 * Launches the core executable as a hidden, windowless child process and kills it on request,
 * reporting each transition through StateChangedEvent. Start builds the path from the cores folder
 * and the core name, adds a "memsave" argument when the constructor option is set, and returns
 * whether the launch succeeded. Stop kills the process and waits up to three seconds. Both methods
 * run under one lock.
 */
using System;
using System.Diagnostics;

namespace _151_MFC_Emulator
{
	internal class CoreProcessManager
	{
		public enum State
		{
			Stopped,
			Started,
			Error,
		}

		public delegate void StateChangedHandler(State state, string msg);

		private object mCS = new object();

		public State ManagerState { get; private set; }

		public event StateChangedHandler StateChangedEvent;

		private bool mStarted;
		private bool mMemSaveOption;

		private Process mCoreProcess = new Process();

		private static readonly int CoreProcessStopTimeout_ms = 3000;

		public CoreProcessManager(bool memSaveOption)
		{
			mMemSaveOption = memSaveOption;
		}

		public bool Start(string core)
		{			
			lock (mCS)
			{
				if(mStarted)
				{
					throw new InvalidOperationException("Core process already started!");
				}

				try
				{
					// The handle from a previous run is disposed before a new Process replaces it.
					__DisposeProcessHandle();

					mCoreProcess = new Process();
					mCoreProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
					// No separator is inserted. For core "abc" the path is CoresFolder followed
					// directly by "abc.exe".
					mCoreProcess.StartInfo.FileName = Constants.CoresFolder + core + ".exe";
					if(mMemSaveOption)
					{
						mCoreProcess.StartInfo.Arguments = "memsave";
					}
					mCoreProcess.StartInfo.CreateNoWindow = true;

					// Exited is only raised when EnableRaisingEvents is true.
					mCoreProcess.EnableRaisingEvents = true;
					mCoreProcess.Exited += __OnCoreExited;

					mCoreProcess.Start();

					mStarted = true;

					__ChangeState(State.Started, Messages.CoreProcessStarted);
				}
				catch
				{
					// mStarted stays false here, so Start returns false.
					__ChangeState(State.Error, Messages.CoreProcessStartError);
				}

			

				return mStarted;
			}			
		}

		public void Stop()
		{
			lock (mCS)
			{
				if (!mStarted)
				{
					return;
				}

				try
				{
					mCoreProcess.Kill();

					// Waits at most three seconds for the killed process to exit.
					mCoreProcess.WaitForExit(CoreProcessStopTimeout_ms);

					__ChangeState(State.Stopped, Messages.CoreProcessStopped);
				}
				catch
				{
					__ChangeState(State.Error, Messages.CoreProcessStopError);
				}

				// Runs on both the success and the failure path, so a later Start is always
				// allowed.
				__Reset();
			}
		}
		~CoreProcessManager()
		{
			try
			{
				mCoreProcess?.Dispose();
			}
			catch { }

		}

		private void __ChangeState(State state, string msg = null)
		{
			ManagerState = state;
			StateChangedEvent?.Invoke(state, msg);
		}

		private void __Reset()
		{
			mStarted = false;
		}

		private void __DisposeProcessHandle()
		{
			if(mCoreProcess == null)
			{
				return;
			}

			try
			{
				mCoreProcess.Dispose();
			}
			catch {}

			mCoreProcess = null;
		}

		private void __OnCoreExited(object sender, EventArgs e)
		{
		}
	}
}
