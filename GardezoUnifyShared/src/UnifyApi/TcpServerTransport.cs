/*
 * Accepts TCP clients on the loopback address only and passes each connection's stream to the
 * callback given to Start. Start binds at once, so BoundPort is known when it returns. Accepting
 * then continues on a background task, and each accepted client gets a task of its own. A client
 * is disposed as soon as its callback returns.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Gardezo.UnifyApi
{
    /// <summary>
    /// Listens on a loopback TCP port; port 0 takes any free one, read back from BoundPort.
    /// </summary>
    public class TcpServerTransport : ServerTransport
    {
        private readonly int m_port;
        private TcpListener m_listener;

        public TcpServerTransport(int port)
        {
            m_port = port;
        }

        /// <summary>
        /// Stays -1 until Start has bound the listener.
        /// </summary>
        public int BoundPort { get; private set; } = -1;

        public override void Start(Action<Stream> clientConnected)
        {
            m_listener = new TcpListener(IPAddress.Loopback, m_port);
            m_listener.Start();
            // Read from the bound endpoint, so with port 0 this is the port the system picked.
            BoundPort = ((IPEndPoint)m_listener.LocalEndpoint).Port;

            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = await m_listener.AcceptTcpClientAsync();
                    }
                    catch (Exception)
                    {
                        // the listener closed
                        return;
                    }

                    // Each client runs on its own task, so a long-running callback never holds up
                    // the next accept.
                    _ = Task.Run(() =>
                    {
                        using (client)
                        {
                            clientConnected(client.GetStream());
                        }
                    });
                }
            });
        }
    }
}
