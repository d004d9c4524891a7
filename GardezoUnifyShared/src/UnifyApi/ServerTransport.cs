using System;
using System.IO;

namespace Gardezo.UnifyApi
{
    /// <summary>
    /// A way for API clients to reach the server: listens and hands each connected client's
    /// stream on.
    /// </summary>
    public abstract class ServerTransport
    {
        /// <summary>
        /// Starts listening; clientConnected runs for each client, on a thread of its own.
        /// </summary>
        public abstract void Start(Action<Stream> clientConnected);
    }
}
