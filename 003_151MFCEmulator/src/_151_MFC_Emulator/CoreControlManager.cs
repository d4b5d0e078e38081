/*
 * Runs a one-way named pipe server on a background thread that waits for one client and then
 * passes it one-byte commands. Start creates the pipe and the thread. Once a client attaches, the
 * thread sets the connected event and then polls every 100 ms for a command that SendCommand hands
 * over through a pair of auto-reset events. A failed write, or a Stop request, ends the loop,
 * raises Stopped and clears the flags so Start can run again.
 */
using System;
using System.IO.Pipes;
using System.Threading;

namespace _151_MFC_Emulator
{
	internal class CoreControlManager
	{
		public enum State
		{
			Stopped,
			Started,
			Error,
		}

		public enum Command : byte
		{
			Unknown = 0x00,
			ConnectPorts = 0x01,
			Shutdown = 0x02
		}

		public delegate void StateChangedHandler(State state, string msg);

		private object mCS = new object();

		public State ManagerState { get; private set; }

		public event StateChangedHandler StateChangedEvent;

		private bool mStarted;
		private bool mStopPending;
		private bool mExternalStopRequest;

		/// <summary>
		/// A client has to open this exact pipe name to receive commands.
		/// </summary>
		private static readonly string CoreControlManagerPipeServerName = "Mfc.151.Emulator.CoreControlManager";

		private NamedPipeServerStream mPipeServer;
		private AutoResetEvent mConnectedEvent = new AutoResetEvent(false);

		private AutoResetEvent mCommandSentEvent = new AutoResetEvent(false);
		private AutoResetEvent mRequestToSendCommandEvent = new AutoResetEvent(false);
		private Command mCmd;

		private Thread mThr;

		public bool Start()
		{
			lock (mCS)
			{
				if (mStarted)
				{
					throw new InvalidOperationException("Core control manager already started!");
				}

				try 
				{ 
					__DisposePipeServer();

					// The server only writes (Out), and allows one instance, so a second server
					// with this name cannot be created while this one exists.
					mPipeServer = new NamedPipeServerStream(CoreControlManagerPipeServerName, PipeDirection.Out, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
				
					mThr = new Thread(__EntryPoint);
					mThr.IsBackground = true;

					// A zero timeout drains any signal left over from an earlier run, so an old
					// connect, send or request is not taken as new.
					mConnectedEvent.WaitOne(0);
					mCommandSentEvent.WaitOne(0);
					mRequestToSendCommandEvent.WaitOne(0);

					mThr.Start();

					mStarted = true;
				
					return true;				
				}
				catch
				{
					return false;
				}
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

				// This flag tells the worker that a write failure after the pipe is closed is
				// expected and must not be reported as Error.
				mExternalStopRequest = true;
				mStopPending = true;

				mPipeServer.Close();

				// Join is called inside the lock, so Stop returns only after the worker has raised
				// Stopped and reset the flags.
				mThr.Join();
			}
		}

		public bool WaitForConnected(int timeout_ms)
		{ 
			return mConnectedEvent.WaitOne(timeout_ms);
		}

		/// <summary>
		/// Drains any stale confirmation, stores the command, wakes the worker, then waits for its
		/// confirmation. The result is false on timeout, which also happens when no client is
		/// connected or the worker has already exited.
		/// </summary>
		public bool SendCommand(Command cmd, int timeout_ms)
		{
			mCommandSentEvent.WaitOne(0);

			mCmd = cmd;
			mRequestToSendCommandEvent.Set();

			return mCommandSentEvent.WaitOne(timeout_ms);
		}

		~CoreControlManager()
		{
			try
			{
				mPipeServer?.Dispose();
				mConnectedEvent?.Dispose();
				mCommandSentEvent?.Dispose();
				mRequestToSendCommandEvent?.Dispose();
			}
			catch {}

		}

		private void __ChangeState(State state, string msg = null)
		{
			ManagerState = state;
			StateChangedEvent?.Invoke(state, msg);
		}

		private void __DisposePipeServer()
		{
			if (mPipeServer == null)
			{
				return;
			}

			try
			{
				mPipeServer.Close();
			}
			catch { }

			try
			{
				mPipeServer.Dispose();
			}
			catch { }

			mPipeServer = null;
		}

		private void __Reset()
		{
			mExternalStopRequest = false;
			mStopPending = false;

			mStarted = false;
		}

		private void __EntryPoint()
		{
			try
			{
				mPipeServer.WaitForConnection();
				mConnectedEvent.Set();

				__ChangeState(State.Started, Messages.CoreControlManagerStarted);
			}
			catch
			{
				__ChangeState(State.Error, Messages.CoreControlManagerError);

				mStopPending = true;
			}
					
			while (true)
			{
				if(mStopPending)
				{
					break;
				}

				// The 100 ms timeout means the stop flag is rechecked at least that often while no
				// command is pending.
				if (mRequestToSendCommandEvent.WaitOne(100))
				{
					if (__SendCommand())
					{
						mCommandSentEvent.Set();
					}
					else
					{
						if (!mExternalStopRequest)
						{
							__ChangeState(State.Error, Messages.CoreControlManagerError);
						}
						
						mStopPending = true;
					}
				}
			}

			// Stopped is raised on every exit path, including after a failed connection wait.
			__ChangeState(State.Stopped, Messages.CoreControlManagerStopped);

			__Reset();
		}

		private bool __SendCommand()
		{
			try
			{
				// The command goes out as its single byte value, so ConnectPorts is sent as 0x01.
				byte[] data = new byte[] { (byte)mCmd };
				mPipeServer.Write(data, 0, data.Length);

				return true;
			}
			catch {}

			return false;
		}
	}
}
