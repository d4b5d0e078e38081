/*
 * Parses command-line switches and runs a background listener that receives port configurations
 * from one client over an inbound named pipe. Start creates the pipe server and a background
 * thread. The thread waits for a client and signals the event that WaitForConnected waits on. It
 * then keeps decoding configurations from the byte stream and raises ConfigUpdatedEvent for each
 * one. Stop closes the pipe to end the blocked wait or read and joins the thread, which reports
 * Stopped and resets the shared state so Start can run again.
 */
using System;
using System.Threading;
using System.IO.Pipes;

namespace _151_MFC_Emulator
{
	/// <summary>
	/// Recognizes "memsave" anywhere and "-t &lt;folder&gt;"; all other arguments are ignored.
	/// </summary>
	internal class CmdOptions
	{
		public CmdOptions(string[] cmdArgs)
		{
			if (cmdArgs == null)
				return;

			for (int idx = 0; idx < cmdArgs.Length; ++idx)
			{
				if (cmdArgs[idx] == "memsave")
				{
					EmulMemSaveOption = true;
					continue;
				}
				if (cmdArgs[idx] == "-t")
				{
					int idx2 = idx + 1;
					// If the next argument is missing or is not an existing directory, "-t" is
					// dropped and that argument is examined on the next pass.
					if (idx2 < cmdArgs.Length && System.IO.Directory.Exists(cmdArgs[idx2]))
					{
						FunctionalTestRequired = true;
						FunctionalTestFolder = cmdArgs[idx2];
						// Skips the folder argument so it is not parsed as a switch.
						++idx;
					}
					continue;
				}
			}
		}

		public bool EmulMemSaveOption { get; private set; } = false;
		public bool FunctionalTestRequired { get; private set; } = false;
		public string FunctionalTestFolder { get; private set; } = string.Empty;
	}

	internal class CoreConfigManager
	{
		public enum State { Stopped, Started, Error, };
		public delegate void StateChangedHandler(State state, string msg);
		public event StateChangedHandler StateChangedEvent;
		public delegate void ConfigUpdatedHandler(MfcConfiguration cfg);
		public event ConfigUpdatedHandler ConfigUpdatedEvent;

		private static readonly string CoreConfigManagerPipeServerName = "Mfc.151.Emulator.CoreConfigManager";

		private bool mStarted;
		private bool mStopPending;
		private bool mExternalStopRequest;
		private NamedPipeServerStream mPipeServer;
		private Thread mThr;

		public State ManagerState { get; private set; }

		public bool Start()
		{
			lock (mCS)
			{
				if (mStarted)
					throw new System.InvalidOperationException("Core config manager already started!");

				try
				{
					__DisposePipeServer();

					// Only one server instance with this name may exist; if creation throws, the
					// catch returns false and mStarted stays false.
					mPipeServer = new NamedPipeServerStream(CoreConfigManagerPipeServerName, PipeDirection.In, /*maxNumberOfServerInstances*/1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
					mThr = new Thread(__EntryPoint);
					mThr.IsBackground = true;
					// Consumes any signal left from a previous run, so WaitForConnected cannot
					// return true before this run connects.
					mConnectedEvent.WaitOne(0);	// nonblock reset

					mThr.Start();
					mStarted = true;
					return true;
				}
				catch { return false; }
			}
		}

		public void Stop()
		{
			lock (mCS)
			{
				if (!mStarted)
					return;

				// Marks the stop as requested from outside, so the failure caused by closing the
				// pipe is reported as Stopped rather than Error.
				mExternalStopRequest = true;
				mStopPending = true;

				// Closing the pipe ends the worker's blocked WaitForConnection or Read, so Join
				// can return.
				mPipeServer.Close();
				mThr.Join();
			}
		}

		public bool WaitForConnected(int timeout_ms) => mConnectedEvent.WaitOne(timeout_ms);

		~CoreConfigManager()
		{
			mPipeServer?.Dispose();
			mConnectedEvent?.Dispose();
		}

		private void __ChangeState(State state, string msg = null)
		{
			ManagerState = state;
			StateChangedEvent?.Invoke(state, msg);
		}

		private void __DisposePipeServer()
		{
			if (mPipeServer == null)
				return;

			try { mPipeServer.Close(); } catch { }
			try { mPipeServer.Dispose(); } catch { }
			mPipeServer = null;
		}

		private void __Reset()
		{
			mCfgDescr.Reset();
			mExternalStopRequest = false;
			mStopPending = false;
			mStarted = false;
		}

		/// <summary>
		/// Returns true once a whole configuration has been decoded into cfg, and false on end of
		/// stream or any exception. It first retries decoding what is already buffered and reads
		/// only when that is incomplete. With MissingBytes at 0 it reads up to 128 bytes; otherwise
		/// it reads until the reported shortfall is filled. For example, if a port name of length
		/// 10 has only 4 bytes buffered, MissingBytes is 6, so at most 6 bytes are read before
		/// decoding restarts from the buffer's start.
		/// </summary>
		private bool __WaitForConfigUpdate(ref MfcConfiguration cfg)
		{
			int readBytes;
			try
			{
				do
				{
					if (!mCfgDescr.SmartBuffer.IsEmpty)
					{
						int missingBytes;
						bool extracted = mCfgDescr.SmartBuffer.TryExtractConfiguration(ref cfg, out missingBytes);

						mCfgDescr.MissingBytes = missingBytes; 

						if (extracted)
							return true;
						
						if (missingBytes == 0)
							return false;
					}

					readBytes = 0;

					// cfg update request
					if (mCfgDescr.MissingBytes == 0)
					{
						readBytes = mPipeServer.Read(mCfgDescr.Buffer, 0, mCfgDescr.Buffer.Length);
						mCfgDescr.SmartBuffer.Add(mCfgDescr.Buffer, 0, readBytes);
					}
					else
					{
						do
						{
							readBytes = mPipeServer.Read(mCfgDescr.Buffer, 0, Math.Min(mCfgDescr.MissingBytes, mCfgDescr.Buffer.Length));
							// A zero-byte read means the stream ended; it also ends the outer
							// loop.
							if (readBytes == 0) break;

							mCfgDescr.SmartBuffer.Add(mCfgDescr.Buffer, 0, readBytes);
							mCfgDescr.MissingBytes -= readBytes;
						} while (mCfgDescr.MissingBytes != 0);
					}

				} while (readBytes != 0);

				return false;
			}
			catch { return false; }
		}

		private void __EntryPoint()
		{
			try
			{
				// The worker blocks here until a client connects or the pipe is closed by Stop.
				mPipeServer.WaitForConnection();
				mConnectedEvent.Set();

				__ChangeState(State.Started, Messages.CoreConfigManagerStarted);
			}
			catch
			{
				__ChangeState(State.Error, Messages.CoreConfigManagerConnectionError);
				// On a failed connection the loop below exits at once.
				mStopPending = true;
			}

			MfcConfiguration cfg = null;
			while (true)
			{
				if (mStopPending)
					break;

				// The same cfg object is refilled by every decode and passed to each handler, so a
				// handler must copy it to keep it.
				if (__WaitForConfigUpdate(ref cfg))
					ConfigUpdatedEvent?.Invoke(cfg);
				else
				{
					if (!mExternalStopRequest)
						__ChangeState(State.Error, Messages.CoreConfigError);

					mStopPending = true;
				}
			}

			__ChangeState(State.Stopped, Messages.CoreConfigManagerStopped);
			__Reset();
		}

		private object mCS = new object();
		private System.Threading.AutoResetEvent mConnectedEvent = new System.Threading.AutoResetEvent(false);
		private ConfigDescriptor mCfgDescr = new ConfigDescriptor(); 

		/// <summary>
		/// Holds a 128-byte read buffer that feeds a 1024-byte accumulating buffer, and
		/// MissingBytes, which carries the decoder's shortfall between read attempts.
		/// </summary>
		private class ConfigDescriptor
		{
			public byte[] Buffer { get; private set; } = new byte[128];
			public MfcConfiguration.SmartBuffer SmartBuffer { get; private set; } = new MfcConfiguration.SmartBuffer(1024);
			public int MissingBytes { get; set; }

			public void Reset()
			{
				MissingBytes = 0;
				SmartBuffer.Reset();
			}
		}
	}
}
