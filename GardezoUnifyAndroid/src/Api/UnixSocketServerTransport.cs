/*
 * Accepts local clients on an abstract Unix socket and hands each connection, as a stream, to the
 * callback given to Start. Start binds and listens before returning, then a background loop
 * accepts clients until accepting throws. Each client runs on its own task, and the stream owns
 * the client's socket.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Gardezo.UnifyApi.Android
{
    /// <summary>
    /// Listens on a Unix socket in the abstract namespace (no file; the name starts with '\0').
    /// </summary>
    public class UnixSocketServerTransport : ServerTransport
    {
        private readonly string m_socketName;
        private Socket m_listener;

        public UnixSocketServerTransport(string socketName)
        {
            m_socketName = socketName;
        }

        public override void Start(Action<Stream> clientConnected)
        {
            m_listener = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
            // The leading '\0' puts the name in the abstract namespace, so no socket file is
            // created or left behind.
            m_listener.Bind(new UnixDomainSocketEndPoint("\0" + m_socketName));
            // Up to 8 pending connections may queue before they are accepted.
            m_listener.Listen(8);

            Task.Run(async () =>
            {
                while (true)
                {
                    Socket client;
                    try
                    {
                        client = await m_listener.AcceptAsync();
                    }
                    catch (Exception)
                    {
                        // the listener closed
                        return;
                    }

                    // Not awaited, so one client's callback never delays the next accept.
                    _ = Task.Run(() =>
                    {
                        // The stream owns the socket: when the callback returns, disposing the
                        // stream also closes the client's socket.
                        using (var stream = new NetworkStream(client, true))
                        {
                            clientConnected(stream);
                        }
                    });
                }
            });
        }
    }
}
