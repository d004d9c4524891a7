/*
 * Lists the names of bonded Bluetooth devices and opens a serial RFCOMM link to one of them,
 * chosen by name. The adapter is looked up again through the system Bluetooth service each time it
 * is used. The connected socket is wrapped in a Stream that reads and writes the socket's own
 * input and output streams and closes the socket when disposed.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Gardezo.CaaCore;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Gardezo.Bluetooth.Android
{
    /// <summary>
    /// Reaches instruments paired with the phone: lists the bonded devices and opens a serial
    /// (RFCOMM) link to one.
    /// </summary>
    public class BluetoothStreamFactory : StreamFactory
    {
        /// <summary>
        /// The well-known Serial Port Profile service class UUID that the RFCOMM connection
        /// targets.
        /// </summary>
        private static readonly Java.Util.UUID SerialPortService = Java.Util.UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");

        public BluetoothStreamFactory(string connectionTypeName, string deviceNameRegex) : base(connectionTypeName, deviceNameRegex)
        {
        }

        /// <summary>
        /// Null when the system has no Bluetooth manager; it is read on each access, not cached.
        /// </summary>
        private static BluetoothAdapter Adapter => ((BluetoothManager)Application.Context.GetSystemService(Context.BluetoothService))?.Adapter;

        public override IEnumerable<string> GetDeviceNames()
        {
            // Returns an empty list rather than null when there is no adapter or Bluetooth is off;
            // ToList takes a snapshot of the bonded names.
            return Adapter?.IsEnabled == true ? Adapter.BondedDevices.Select(device => device.Name).ToList() : new List<string>();
        }

        public override Stream OpenStream(string deviceName)
        {
            // Names must match exactly (case-sensitive); if two bonded devices share a name, the
            // first one listed wins.
            BluetoothDevice device = Adapter.BondedDevices.FirstOrDefault(d => d.Name == deviceName) ?? throw new IOException($"{deviceName} is not paired.");
            BluetoothSocket socket = device.CreateRfcommSocketToServiceRecord(SerialPortService);
            // Connect blocks until the link is up and throws if it cannot be made, so no stream is
            // returned for a failed link.
            socket.Connect();
            return new SocketStream(socket);
        }

        /// <summary>
        /// The socket's two directions as one stream; disposing it closes the socket.
        /// </summary>
        private class SocketStream : Stream
        {
            private readonly BluetoothSocket m_socket;

            public SocketStream(BluetoothSocket socket)
            {
                m_socket = socket;
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new System.NotSupportedException();
            public override long Position { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }

            public override int Read(byte[] buffer, int offset, int count) => m_socket.InputStream.Read(buffer, offset, count);

            public override void Write(byte[] buffer, int offset, int count) => m_socket.OutputStream.Write(buffer, offset, count);

            public override void Flush() => m_socket.OutputStream.Flush();

            public override long Seek(long offset, SeekOrigin origin) => throw new System.NotSupportedException();

            public override void SetLength(long value) => throw new System.NotSupportedException();

            /// <summary>
            /// The socket is closed whether disposing is true or false, which also ends both of its
            /// streams.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                m_socket.Close();
                base.Dispose(disposing);
            }
        }
    }
}
