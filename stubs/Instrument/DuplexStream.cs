// Stand-in for a Bluetooth serial link to an instrument: an in-memory duplex stream.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Gardezo.Simulation
{
    /// <summary>
    /// Bytes written at one end and read at the other; reading waits for data until closed.
    /// </summary>
    internal class ByteChannel
    {
        private readonly Queue<byte> m_bytes = new Queue<byte>();
        private bool m_closed;

        public void Write(byte[] buffer, int offset, int count)
        {
            lock (m_bytes)
            {
                if (m_closed)
                {
                    throw new IOException("The link is closed.");
                }

                for (int i = 0; i < count; i++)
                {
                    m_bytes.Enqueue(buffer[offset + i]);
                }

                Monitor.PulseAll(m_bytes);
            }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            lock (m_bytes)
            {
                while (m_bytes.Count == 0 && !m_closed)
                {
                    Monitor.Wait(m_bytes);
                }

                int n = Math.Min(count, m_bytes.Count);
                for (int i = 0; i < n; i++)
                {
                    buffer[offset + i] = m_bytes.Dequeue();
                }

                return n;
            }
        }

        public void Close()
        {
            lock (m_bytes)
            {
                m_closed = true;
                Monitor.PulseAll(m_bytes);
            }
        }
    }

    /// <summary>
    /// One end of a link: reads from one channel, writes to the other; disposing closes both.
    /// </summary>
    internal class DuplexStream : Stream
    {
        private readonly ByteChannel m_in;
        private readonly ByteChannel m_out;

        public DuplexStream(ByteChannel input, ByteChannel output)
        {
            m_in = input;
            m_out = output;
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public override int Read(byte[] buffer, int offset, int count) => m_in.Read(buffer, offset, count);

        public override void Write(byte[] buffer, int offset, int count) => m_out.Write(buffer, offset, count);

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

        public override void SetLength(long value) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            m_in.Close();
            m_out.Close();
            base.Dispose(disposing);
        }
    }
}
