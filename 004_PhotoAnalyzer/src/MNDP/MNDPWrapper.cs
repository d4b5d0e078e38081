/*
 * Broadcasts outgoing requests over UDP from a background thread, one at a time, while a listener
 * object passes incoming messages to a callback supplied by the caller. Each public request method
 * builds a payload, stores it in a single-slot RequestFrame and signals an AutoResetEvent. The
 * request thread then wakes, takes the payload out of the slot and sends it to each host
 * interface's broadcast address. Connect must run first, because it starts both the listener and
 * the thread. The slot holds only one payload, so a request made while another is still waiting
 * returns false.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MNDP
{
    public class MNDPWrapper : IDisposable
    {
        /// <summary>
        /// Starts true, so the request loop cannot run until Connect clears it; Disconnect sets it
        /// again, and the loop checks it only after each wake-up.
        /// </summary>
        private bool __Stop = true;
        /// <summary>
        /// Each Set releases one WaitOne and then resets by itself, so several Sets before the
        /// thread wakes count as one wake-up, which matches the single payload slot.
        /// </summary>
        private AutoResetEvent __RequestEvent = new AutoResetEvent(false);
        private MNDPWrapper.RequestFrame mRequestFrame = new MNDPWrapper.RequestFrame();
        private Thread __RequestThread;
        private MndpListener __Listener;
        private Action<MndpMessageEx> NewMessage;
        private bool disposedValue;

        public MNDPWrapper(Action<MndpMessageEx> func)
        {
            this.NewMessage = func;
        }

        public void Connect()
        {
            this.__Stop = false;
            this.__Listener = new MndpListener();
            // The callback is attached before Start, so messages that arrive right after the
            // listener starts still reach it.
            this.__Listener.MessageReady += this.NewMessage;
            this.__Listener.Start();
            // Start(this) passes the instance to the static entry point, which casts it back and
            // runs the loop on that object.
            this.__RequestThread = new Thread(new ParameterizedThreadStart(MNDPWrapper.__StaticRequestThreadEntryPoint));
            // As a background thread it does not keep the process alive when the application
            // exits.
            this.__RequestThread.IsBackground = true;
            this.__RequestThread.Start(this);
        }

        public void Disconnect()
        {
            this.__Stop = true;
            this.__RequestThread = null;
            if (this.__Listener == null)
                return;
            // Detaching the callback before stopping means messages the listener raises later do
            // not reach the caller.
            this.__Listener.MessageReady -= this.NewMessage;
            this.__Listener.Stop();
            this.__Listener = null;
        }

        public bool SendRequest()
        {
            try
            {
                // The payload is a fixed four-byte zeroed array; Push returns false if an earlier
                // request is still waiting in the slot.
                if (!this.mRequestFrame.Push(new byte[4]))
                    return false;
                this.__RequestEvent.Set();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool ReconfigureNet(
            string mac,
            string ip,
            string networkMask,
            string gateway,
            string username,
            string password)
        {
            try
            {
                byte[] data = new MndpMessage.ProprietaryFrame.NetReconfigurationFrame()
                {
                    MacAddress = mac,
                    Username = username,
                    Password = password,
                    IpAddress = ip,
                    NetworkMask = networkMask,
                    Gateway = gateway
                }.MakeRequestData();
                // A null result from MakeRequestData counts as failure and queues nothing; Push
                // would throw on null anyway.
                if (data == null)
                    return false;
                if (!this.mRequestFrame.Push(data))
                    return false;
                this.__RequestEvent.Set();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool RebootDevice(string mac, string username, string password)
        {
            try
            {
                byte[] data = new MndpMessage.ProprietaryFrame.RebootCmdFrame()
                {
                    MacAddress = mac,
                    Username = username,
                    Password = password
                }.MakeRequestData();
                if (data == null)
                    return false;
                if (!this.mRequestFrame.Push(data))
                    return false;
                this.__RequestEvent.Set();
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static void __StaticRequestThreadEntryPoint(object obj)
        {
            ((MNDPWrapper) obj).__ReuqestThreadEntryPoint();
        }

        private void __ReuqestThreadEntryPoint()
        {
            while (!this.__Stop)
            {
                try
                {
                    // Blocks until a request method calls Set, then sends at most one payload for
                    // that wake-up.
                    this.__RequestEvent.WaitOne();
                    this.__SendRequest();
                }
                catch
                {
                }
            }
        }

        private void __SendRequest()
        {
            byte[] data;
            // An empty slot is possible, for example when one wake-up follows two Sets, so this
            // returns without sending anything.
            if (!this.mRequestFrame.Pop(out data))
                return;
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Debug, 1);
                // Broadcast must be enabled or SendTo to a broadcast address fails.
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, true);
                foreach (IMndpInterfaceInfo interfaceInfo in MndpHostInfo.Instance.InterfaceInfos)
                {
                    IPAddress broadcast = IPAddress.Broadcast;
                    if (interfaceInfo.BroadcastAddress != null)
                        broadcast = IPAddress.Parse(interfaceInfo.BroadcastAddress);
                    socket.SendTo(data, (EndPoint) new IPEndPoint(broadcast, 5678));
                }
            }
        }

        private static void __LogPrint(string format, params object[] args)
        {
            try
            {
                string.Format(format, args);
            }
            catch
            {
            }
        }

        /// <summary>
        /// disposedValue makes repeated calls do nothing, and Disconnect runs only when disposing
        /// is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposedValue)
                return;
            if (disposing)
                this.Disconnect();
            this.disposedValue = true;
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// A one-item mailbox shared by the calling threads and the request thread; mCS guards
        /// mData so that a Push and a Pop never interleave.
        /// </summary>
        private class RequestFrame
        {
            private object mCS = new object();
            private byte[] mData;

            public bool Push(byte[] data)
            {
                if (data == null)
                    throw new ArgumentException("Invalid data!");
                lock (this.mCS)
                {
                    // If two requests arrive before the thread pops the first, the second gets
                    // false and the first is kept.
                    if (!this.__IsEmpty())
                        return false;
                    this.mData = data;
                    return true;
                }
            }

            public bool Pop(out byte[] data)
            {
                data = (byte[]) null;
                lock (this.mCS)
                {
                    if (this.__IsEmpty())
                        return false;
                    data = this.mData;
                    // Clearing the slot frees it for the next Push.
                    this.mData = (byte[]) null;
                    return true;
                }
            }

            private bool __IsEmpty()
            {
                return this.mData == null;
            }
        }
    }
}
