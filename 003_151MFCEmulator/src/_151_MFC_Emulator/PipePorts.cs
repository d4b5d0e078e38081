/*
 * Runs one named-pipe server per configured input and output. Input connectors write queued
 * strings to their client, and output connectors read from theirs and forward each read through
 * MessageReceivedEvent. Start builds the connectors, starts each one's worker thread waiting for a
 * client, then starts a background supervisor. The supervisor polls mStopPending and, once it is
 * set, stops every connector and reports Stopped. Connector state changes arrive on the connector
 * threads through __OnPortConnectorStateChanged, which counts connections for
 * WaitForAllPortsConnection and turns any error into a stop request. Stop sets the same flag,
 * joins the supervisor and clears the flags.
 */
using System;
using System.Threading;
using System.IO.Pipes;
using System.Text;
using System.Windows.Forms;

namespace _151_MFC_Emulator
{
    internal class PipePorts
    {
        /// <summary>
        /// Shared by the owner and every connector. A connector reports Started when a client
        /// connects, Error on failure, and Stopped when its worker ends.
        /// </summary>
        public enum State
        {
            Stopped = 0,
            Started,
            Error
        }

        public State PortsState { get; private set; }
        public delegate void StateChangedHandler(State state, string msg);
        public event StateChangedHandler StateChangedEvent;
        public delegate void MessageReceivedHandler(int outputPortID, string message);
        public event MessageReceivedHandler MessageReceivedEvent;

        private bool mStarted = false;
        private bool mStopPending = false;
        private object mCS = new object();
        /// <summary>
        /// A value of -1 means not counting, either idle or after an error. __Start sets it to the
        /// port count and each connection subtracts one, so 0 means all ports are connected.
        /// </summary>
        private int mUnconnectedPortsCount = -1; // \ref __Reset

        /// <summary>
        /// Inputs occupy the first slots and outputs the rest, in the order the configuration
        /// yields them.
        /// </summary>
        private PipePorts.BasePortConnector[] mPorts = null;
        private Thread mMainThr = null;

        /// <summary>
        /// Holds mCS for the whole start. Throws when already started, and returns false for an
        /// invalid configuration or a connector that fails to start. mStarted is set last, so
        /// SendMessage keeps returning false until the supervisor is running.
        /// </summary>
        public bool Start(MfcConfiguration cfg, int timeout_ms)
        {
            lock (mCS)
            {
                if (mStarted) throw new InvalidOperationException("Pipe ports already started!");
                if (!__IsValidConfig(cfg)) return false;
                if (!__Start(cfg))
                {
                    mPorts = null;
                    return false;
                }

                // Start main thread
                try
                {
                    mMainThr = new Thread(__MainEntryPoint);
                    mMainThr.IsBackground = true;
                    mMainThr.Start();
                }
                catch
                {
                    // The error is reported first; then the connectors already running are stopped
                    // and the flags cleared.
                    __ChangeState(State.Error, Messages.PipePortsStartError);
                    __Stop();
                    __Reset();
                    return false;
                }

                // Reached only when the supervisor thread has started.
                __ChangeState(State.Started, Messages.PipePortsStarted);
                mStarted = true;
                return true;
            }
        }

        /// <summary>
        /// Polls the counter every 20 ms. After an error sets it to -1, later connections push it
        /// lower but never to 0, so the call waits out the full timeout and returns false. The
        /// TickCount difference stays correct across wraparound because int subtraction wraps too.
        /// </summary>
        public bool WaitForAllPortsConnection(int timeout_ms)
        {
            int ticks = Environment.TickCount;
            for (; ; )
            {
                if (mUnconnectedPortsCount == 0) return true;
                if ((Environment.TickCount - ticks) >= timeout_ms) return false;
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Returns true only when started and cfg passes __IsValidConfig. The running connectors
        /// are left as they are.
        /// </summary>
        public bool UpdateConfig(MfcConfiguration cfg)
        {
            lock (mCS)
            {
                if (!mStarted) return false;
                if (!__IsValidConfig(cfg)) return false;


                return true; 
            }            
        }

        /// <summary>
        /// Joins the supervisor while holding mCS, so Start, SendMessage and UpdateConfig wait
        /// until every connector has stopped. If the supervisor already ended after a connector
        /// error, Join returns at once and only the flags are reset.
        /// </summary>
        public void Stop()
        {
            lock (mCS)
            {
                if (!mStarted) return;
                mStopPending = true;
                mMainThr.Join();
                __Reset();
            }
        }

        /// <summary>
        /// Returns false when not started, when no input connector has this ID, or when that
        /// connector refuses the message.
        /// </summary>
        public bool SendMessage(int inputPortID, string message)
        {
            lock (mCS)
            {
                if (!mStarted) return false;
                InPortConnector port = __FindInputPort(inputPortID);
                if (port == null) return false;
                return port.SendMessage(message);
            }
        }

        /// <summary>
        /// Linear search that matches input connectors only. An output connector with the same ID
        /// is skipped, since the two kinds use different pipe base names.
        /// </summary>
        private InPortConnector __FindInputPort(int id)
        {
            foreach (BasePortConnector port in mPorts)
            {
                if (port is InPortConnector && port.ID == id) return port as InPortConnector;
            }
            return null;
        }

        /// <summary>
        /// A connector that never started returns from Stop at once, so this can run on a partly
        /// started set.
        /// </summary>
        private void __Stop()
        {
            foreach (BasePortConnector port in mPorts) port.Stop();
        }

        #region Methods
        /// <summary>
        /// mPorts and mMainThr are left in place; the next Start replaces them.
        /// </summary>
        private void __Reset()
        {
            mUnconnectedPortsCount = -1;
            mStopPending = false;
            mStarted = false;
        }

        private void __ChangeState(State state, string msg = null)
        {
            PortsState = state;
            if (StateChangedEvent != null) StateChangedEvent.Invoke(state, msg);
        }

        /// <summary>
        /// With three ports the counter goes 3, 2, 1, 0 as clients connect. An Error drops it to -1
        /// and sets mStopPending, so the supervisor stops all connectors on its next poll.
        /// </summary>
        private void __OnPortConnectorStateChanged(State state, string msg)
        {
            if (state == State.Started) --mUnconnectedPortsCount;
            if (state == State.Error) { mUnconnectedPortsCount = -1; mStopPending = true;  } // error - reset count and stop others
            __ChangeState(state, msg);
        }

        private void __OnMessageReceived(int outputPortID, string message)
        {
            if (MessageReceivedEvent != null) MessageReceivedEvent.Invoke(outputPortID, message);
        }

        private bool __Start(MfcConfiguration cfg)
        {
            try
            {
                // Create input and output port connectors
                int i = 0;
                // Sized from TotalInputs plus TotalOutputs. If the enumerations yield more items,
                // the index overflow is caught and false is returned.
                mPorts = new BasePortConnector[cfg.TotalInputs + cfg.TotalOutputs];
                foreach (Port.ConfigurationEx input in cfg.GetInputs())
                {
                    mPorts[i++] = new InPortConnector(input.ID, input.Configuration.IsInputActive);
                }
                foreach (Port.ConfigurationEx output in cfg.GetOutputs())
                {
                    mPorts[i++] = new OutPortConnector(output.ID, output.Configuration.IsOutputActive);
                }
            }
            catch
            {
                return false;
            }            

            // Specify total sum of connecting ports, to wait untill all will be connected in WaitForAllPortsConnection()
            mUnconnectedPortsCount = mPorts.Length; 

            // All clear to run
            for (int i = 0; i < mPorts.Length; ++i)
            {
                // Handlers are attached before the connector starts, so a client that connects
                // immediately is still counted.
                mPorts[i].StateChangedEvent += __OnPortConnectorStateChanged;
                if (mPorts[i] is OutPortConnector) (mPorts[i] as OutPortConnector).MessageReceivedEvent += __OnMessageReceived;
                // On failure, connectors i down to 0 are stopped. The one at i never set its
                // started flag, so its Stop returns at once.
                if (!mPorts[i].Start())
                {
                    // on error - stop all threads
                    for (int j = i; j >= 0; --j) mPorts[j].Stop(); 
                    __Reset();
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Accepts any non-null configuration with at least one entry in Input, InOut or Other.
        /// </summary>
        private bool __IsValidConfig(MfcConfiguration cfg)
        {
            return cfg != null && (cfg.Input.Count != 0 || cfg.InOut.Count != 0 || cfg.Other.Count != 0);
        }

        /// <summary>
        /// Polls every 100 ms, so both Stop and a connector error end this loop through the same
        /// flag.
        /// </summary>
        private void __MainEntryPoint()
        {
            for(;;)
            {
                if (mStopPending) break;
                Thread.Sleep(100);
            }
            __Stop();
            __ChangeState(State.Stopped, Messages.PipePortsStopped);
        }
        #endregion

        #region Classes
        /// <summary>
        /// Owns one pipe server and its worker thread. The worker waits for a single client,
        /// reports Started, then repeats __RunCycle until a stop is requested or a cycle throws,
        /// and finishes by reporting Stopped.
        /// </summary>
        private abstract class BasePortConnector
        {
            private int mID;
            private object mCS = new object();
            private NamedPipeServerStream mPipeServer = null;
            private Thread mThr = null;
            private bool mStarted = false;
            private bool mStopPending = false;

            public delegate void StateChangedHandler(State state, string msg);
            public event StateChangedHandler StateChangedEvent;

            public State PortState { get; private set; }
            public bool IsActive { get; set; }
            public bool IsConnected { get; private set; } // After __EntryPoint is ended Client Must be disconnected (because __EntryPoint starts only after successfull client connection)
            public int ID { get { return mID; } }
            public abstract PipeDirection PipeDirection { get; }
            public abstract string PortName { get; }

            public BasePortConnector(int id, bool active)
            {
                mID = id;
                IsActive = active;
            }

            ~BasePortConnector()
            {
                try { if (mPipeServer != null) mPipeServer.Dispose(); }
                catch { }
            }

            #region Methods

            /// <summary>
            /// Disposes any previous pipe server, then creates one named from PortName plus the
            /// decimal ID (ID 3 appends "3"), allowing one instance in byte mode. Any exception,
            /// such as the name already being served, is swallowed and the result is false.
            /// </summary>
            public bool Start()
            {
                lock (mCS)
                {
                    if (mStarted) throw new InvalidOperationException("Port connector already started!");
                    try
                    {
                        __DisposePipeServer();
                        mPipeServer = new NamedPipeServerStream(PortName + mID.ToString(), PipeDirection, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                        mThr = new Thread(__EntryPoint);
                        mThr.IsBackground = true; // otherwise could be failed on exit
                        mThr.Start();
                        mStarted = true;
                    }
                    catch { }
                    return mStarted;
                }
            }
            
            /// <summary>
            /// __OnBeforeStop runs first, so an input connector's event wait ends early.
            /// mStopPending is set before the pipe is closed, so an exception the closed pipe
            /// causes in the worker is taken as a stop, not reported as an error.
            /// </summary>
            public void Stop()
            {
                lock (mCS)
                {
                    if (!mStarted) return;                    
                    __OnBeforeStop();
                    mStopPending = true;                   
                    mPipeServer.Close(); // should be the case? to make thread success ending
                    mThr.Join();

                    // Prevent state messages be sent to owner if manual stop.
                    StateChangedEvent = null;
                    __OnAfterStop();
                    __Reset();
                }
            }

            virtual protected void __OnBeforeStop() { }
            virtual protected void __OnAfterStop() { }
            /// <summary>
            /// Runs handler under mCS, so it cannot overlap Start or Stop. Returns false, with
            /// result false, when not started; otherwise returns true with the handler's value in
            /// result.
            /// </summary>
            protected bool __ExecuteIfStarted(Func<bool> handler, out bool result)
            {
                result = false;
                lock (mCS)
                {
                    if (!mStarted) return false;
                    result = handler.Invoke();
                    return true;
                }
            }
            #endregion

            protected NamedPipeServerStream PipeServer { get { return mPipeServer; } }

            #region Methods
            private void __ChangeState(State state, string msg = null)
            {
                PortState = state;
                if (StateChangedEvent != null) StateChangedEvent.Invoke(state, msg);
            }

            /// <summary>
            /// Close and Dispose are guarded separately so a failure in one still lets the other
            /// run, and the field is cleared either way.
            /// </summary>
            private void __DisposePipeServer()
            {
                if (mPipeServer == null) return;

                // Gracefully destroy pipe connection
                try { mPipeServer.Close(); }
                catch { }
                try { mPipeServer.Dispose(); }
                catch { }
                mPipeServer = null;
            }

            private void __Reset()
            {
                IsConnected = false;
                mStopPending = false;
                mStarted = false;
            }

            /// <summary>
            /// If waiting for the client fails, the error is reported and the stop flag set, so the
            /// loop is skipped and Stopped follows directly.
            /// </summary>
            private void __EntryPoint()
            {
                // Wait for client
                try
                {
                    mPipeServer.WaitForConnection();
                    IsConnected = true;
                    __ChangeState(State.Started);
                }
                catch
                {
                    __ChangeState(State.Error, Messages.PipePortConnectionError);
                    mStopPending = true; // to inform out manager about main thread be fallen
                }

                // Process cycle                
                for (; ; )
                {
                    if (mStopPending) break;
                    try
                    {
                        __RunCycle();
                    }
                    catch // all errors
                    {
                        // Any exception, including a closed pipe or a zero-byte read, ends the
                        // worker. The error is reported as State.Error unless a stop was requested.
                        if (!mStopPending) __ChangeState(State.Error, Messages.PipePortConnectionError);
                        mStopPending = true; // to inform out manager about main thread be fallen
                    }
                }
                __ChangeState(State.Stopped);
            }

            /// <summary>
            /// Performs one unit of work per call; throwing ends the worker.
            /// </summary>
            protected abstract void __RunCycle();
            #endregion
        }

        /// <summary>
        /// Writes to its client (PipeDirection.Out); SendMessage queues strings and the worker
        /// drains them.
        /// </summary>
        private class InPortConnector : BasePortConnector
        {
            private const string BasePortName = "Mfc.151.Emulator.PipePort.Input.ID";
            /// <summary>
            /// Bounds each wait, so the loop rechecks mStopPending at least once a second.
            /// </summary>
            private static readonly Int32 EventWaitTime_ms = 1000;

            private MessageQueue mMessageQueue = new MessageQueue(32);
            private AutoResetEvent mEvent = new AutoResetEvent(false);

            public override PipeDirection PipeDirection { get { return PipeDirection.Out; } }
            public override string PortName { get { return BasePortName; } }
            public InPortConnector(int id, bool active) : base(id, active) { }

            ~InPortConnector()
            {
                try { if (mEvent != null) mEvent.Dispose(); }
                catch { }
            }
            
            protected override void __OnBeforeStop()
            {
                __SetEvent();
            }

            /// <summary>
            /// Wakes on the event or after the timeout, then drains the whole queue. Strings are
            /// encoded with Encoding.Default and written back to back with no separator, so the
            /// client receives one continuous byte stream. A write failure ends the worker with an
            /// error.
            /// </summary>
            protected override void __RunCycle()
            {
                mEvent.WaitOne(EventWaitTime_ms);
                for (; ; )
                {
                    string str;
                    if (!mMessageQueue.TryPop(out str)) break;
                    byte[] buff = Encoding.Default.GetBytes(str);
                    PipeServer.Write(buff, 0, buff.Length);
                }
            }

            public bool SendMessage(string message)
            {
                bool result = false;
                // Returns false when the connector is not started or the queue refuses the
                // message.
                return __ExecuteIfStarted(() => { return __SendMessage(message); }, out result) && result;
            }

            private bool __SendMessage(string message)
            {
                // The event is set only after the push, so the worker finds the message when it
                // wakes.
                if (!mMessageQueue.TryPush(message)) return false;
                __SetEvent();
                return true;
            }

            private void __SetEvent()
            {
                try { mEvent.Set();}
                catch { }
            }
        }

        /// <summary>
        /// Reads from its client (PipeDirection.In) and raises MessageReceivedEvent with this
        /// connector's ID for each read.
        /// </summary>
        private class OutPortConnector : BasePortConnector
        {
            private const string BasePortName = "Mfc.151.Emulator.PipePort.Output.ID";
            public delegate void MessageReceivedHandler(int portID, string str);
            public event MessageReceivedHandler MessageReceivedEvent;

            public override PipeDirection PipeDirection { get { return PipeDirection.In; } }
            public override string PortName { get { return BasePortName; } }
            public OutPortConnector(int id, bool active) : base(id, active) { }

            AutoResetEvent mEv = new AutoResetEvent(false);
            byte[] mBuffer = new byte[256];

            /// <summary>
            /// Clears the subscriber once the worker has been joined, so a stopped connector
            /// forwards nothing more.
            /// </summary>
            protected override void __OnAfterStop()
            {
                MessageReceivedEvent = null;
            }

            protected override void __RunCycle()
            {
                // Each read returns at most 256 bytes, so a longer client write arrives as several
                // events, and separate writes may arrive merged into one.
                int bytes = PipeServer.Read(mBuffer, 0, mBuffer.Length);
                if (bytes == 0) throw new Exception("Pipe connection error!"); // error
                string str = Encoding.Default.GetString(mBuffer, 0, bytes);
                if (MessageReceivedEvent != null) MessageReceivedEvent.Invoke(ID, str);
            }
        }
        #endregion
    }
}
