using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Gardezo.UnifyApi
{
    /// <summary>
    /// The API server that other apps connect to; counts the connected clients.
    /// </summary>
    public class UnifyApiServer
    {
        private int m_clients;

        public int Clients => m_clients;

        /// <summary>
        /// Raised when a client connects or disconnects, on that client's thread.
        /// </summary>
        public event EventHandler ClientsChanged;

        public void Start(IEnumerable<ServerTransport> transports)
        {
            foreach (var transport in transports)
            {
                transport.Start(Serve);
            }
        }

        private void Serve(Stream stream)
        {
            Interlocked.Increment(ref m_clients);
            ClientsChanged?.Invoke(this, EventArgs.Empty);

            try
            {
                var buffer = new byte[1024];
                while (stream.Read(buffer, 0, buffer.Length) > 0)
                {
                }
            }
            catch (IOException)
            {
                // the client went away
            }
            finally
            {
                Interlocked.Decrement(ref m_clients);
                ClientsChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
