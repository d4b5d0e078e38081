/*
 * Creates and connects an MNDPWrapper when it is constructed, then passes each received message on
 * to subscribers of OnMessageEvent. Its request methods forward to the wrapper and return the
 * wrapper's result.
 */
using System;

namespace MNDP
{
    internal class MndpObserver
    {
        private MNDPWrapper mMNDPWrapper;
        private bool mDisposed;
        public delegate void MessageHandler(MndpMessageEx msg);
        public event MndpObserver.MessageHandler OnMessageEvent;

        protected virtual void Dispose(bool disposing)
        {
            if (mDisposed)
                return;
            if (disposing)
            {
                MNDPWrapper mndpWrapper = this.mMNDPWrapper;
                if (mndpWrapper != null)
                    mndpWrapper.Dispose();
            }
            this.mDisposed = true;
        }

        public MndpObserver()
        {
            // The handler is copied to a local before the null check, so an unsubscribe between
            // the check and the call cannot cause a null invocation; a message that arrives with
            // no subscribers is dropped.
            this.mMNDPWrapper = new MNDPWrapper((Action<MndpMessageEx>) (mes =>
            {
                MndpObserver.MessageHandler messageEvent = this.OnMessageEvent;
                if (messageEvent == null)
                    return;
                messageEvent(mes);
            }));
            // Listening and the request thread start during construction, so no separate start
            // call is needed.
            this.mMNDPWrapper.Connect();
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// param is ignored, and the wrapper's false result for a request that is already queued is
        /// discarded.
        /// </summary>
        public void ExecuteRefreshCommand(object param)
        {
            this.mMNDPWrapper.SendRequest();
        }

        public bool ReconfigureNet(
            string mac,
            string ip,
            string networkMask,
            string gateway,
            string username,
            string password)
        {
            return this.mMNDPWrapper.ReconfigureNet(mac, ip, networkMask, gateway, username, password);
        }

        public bool RebootDevice(string mac, string username, string password)
        {
            return this.mMNDPWrapper.RebootDevice(mac, username, password);
        }
    }
}
