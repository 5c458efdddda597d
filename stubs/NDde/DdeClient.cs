// Stand-in for NDde (DDE client library): no DDE server runs here, so every conversation fails to connect with a DdeException.
using System;

namespace NDde
{
    public class DdeException : Exception
    {
        public DdeException(string message) : base(message)
        {
        }
    }
}

namespace NDde.Server
{
}

namespace NDde.Client
{
    public class DdeClient : IDisposable
    {
        private readonly string service;
        private readonly string topic;

        public DdeClient(string service, string topic)
        {
            this.service = service;
            this.topic = topic;
        }

        /// <summary>
        /// Always throws here, even with a DDE server running; NDde connects when a server offers
        /// the service and topic.
        /// </summary>
        public void Connect()
        {
            throw new DdeException(string.Format("Der Client konnte keine Konversation mit dem Dienst \"{0}\" zum Thema \"{1}\" aufbauen.", service, topic));
        }

        public void Disconnect()
        {
        }

        public string Request(string item, int timeout)
        {
            throw new DdeException(string.Format("Keine Konversation mit dem Dienst \"{0}\" für \"{1}\".", service, item));
        }

        public void Execute(string command, int timeout)
        {
            throw new DdeException(string.Format("Keine Konversation mit dem Dienst \"{0}\" für \"{1}\".", service, command));
        }

        public void Dispose()
        {
            Disconnect();
        }
    }
}
