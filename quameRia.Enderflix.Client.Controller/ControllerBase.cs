/*
 * Holds the mobile service that every controller uses and raises their three status events.
 * Derived controllers call the protected Raise methods around service calls to report when work
 * starts, when it completes and when it fails.
 */
using quameRia.Enderflix.Client.Azure;

namespace quameRia.Enderflix.Client.Controller
{
    using System;

    public class ControllerBase
    {
        public ControllerBase(MobileServiceBase service)
        {
            this.Service = service;
        }

        protected MobileServiceBase Service { get; private set; }

        public event EventHandler<string> Error;

        public event EventHandler<string> CommunicationStarted;

        public event EventHandler CommunicationComplete;

        protected void RaiseError(string error)
        {
            // An event with no subscribers is null, so raising it just returns.
            if (this.Error == null) return;
            this.Error(this, error);
        }

        protected void RaiseCommunicationStarted(string message)
        {
            if (this.CommunicationStarted == null) return;
            this.CommunicationStarted(this, message);
        }

        protected void RaiseCommunicationComplete()
        {
            if (this.CommunicationComplete == null) return;
            this.CommunicationComplete(this, new EventArgs());
        }
    }
}
