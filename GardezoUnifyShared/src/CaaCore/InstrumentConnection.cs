/*
 * Wraps one named instrument reached through its factory's stream. Connect opens the stream and
 * reads the identity, and Disconnect closes it. Each command goes through Query, which sends one
 * ASCII line and reads one answer line. A semaphore lets only one exchange use the shared stream
 * and reader at a time, so answers stay matched to their requests. Connection changes update
 * IsConnected and are reported through CaaManager.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using Gardezo.CaaCommon;

namespace Gardezo.CaaCore
{
    /// <summary>
    /// One instrument and its connection: speaks the line protocol (one ASCII request line, one
    /// answer line) over the stream its factory opens.
    /// </summary>
    public class InstrumentConnection : ObservableObject
    {
        private readonly StreamFactory m_factory;
        /// <summary>
        /// This is not reentrant: a method that holds it must not call Query.
        /// </summary>
        private readonly SemaphoreSlim m_lock = new SemaphoreSlim(1, 1);
        private Stream m_stream;
        private StreamReader m_reader;
        private bool m_isConnected;
        private string m_model;
        private string m_serial;
        private string m_firmware;

        internal InstrumentConnection(StreamFactory factory, string name)
        {
            m_factory = factory;
            Name = name;
        }

        public string Name { get; }

        public bool IsConnected
        {
            get => m_isConnected;
            private set => Set(ref m_isConnected, value);
        }

        /// <summary>
        /// From *IDN?; null until the instrument has been asked.
        /// </summary>
        public string Model
        {
            get => m_model;
            private set => Set(ref m_model, value);
        }

        public string Serial
        {
            get => m_serial;
            private set => Set(ref m_serial, value);
        }

        public string Firmware
        {
            get => m_firmware;
            private set => Set(ref m_firmware, value);
        }

        /// <summary>
        /// The name, as pickers show it.
        /// </summary>
        public override string ToString() => Name;

        /// <summary>
        /// Opens the connection and reads the identity; does nothing when connected.
        /// </summary>
        public async Task Connect()
        {
            // Only opening the stream happens under the lock; the lock is released before
            // ReadIdentity, which calls Query and takes the lock itself.
            await m_lock.WaitAsync().ConfigureAwait(false);
            try
            {
                if (m_stream != null)
                {
                    return;
                }

                // If opening throws, m_stream stays null and nothing is reported.
                m_stream = m_factory.OpenStream(Name);
                m_reader = new StreamReader(m_stream, Encoding.ASCII);
            }
            finally
            {
                m_lock.Release();
            }

            try
            {
                await ReadIdentity().ConfigureAwait(false);
            }
            catch
            {
                // The stream is closed before rethrowing; IsConnected is still false here, so no
                // change event is raised.
                Disconnect();
                throw;
            }

            IsConnected = true;
            CaaManager.RaiseConnectionChanged(this);
        }

        public void Disconnect()
        {
            // Swapping in null lets only one caller get and dispose of the stream. The semaphore
            // is not taken, so the swap still works while a query is waiting.
            Stream stream = Interlocked.Exchange(ref m_stream, null);
            if (stream == null)
            {
                return;
            }

            stream.Dispose();
            // The event is raised only for a connection that had completed Connect.
            if (IsConnected)
            {
                IsConnected = false;
                CaaManager.RaiseConnectionChanged(this);
            }
        }

        /// <summary>
        /// Asks *IDN? for model, serial and firmware; when not connected, over a stream opened
        /// for this request only.
        /// </summary>
        public async Task ReadIdentity()
        {
            string answer;
            if (m_stream != null)
            {
                answer = await Query("*IDN?").ConfigureAwait(false);
            }
            else
            {
                // This temporary stream is disposed after the single answer, so asking for the
                // identity leaves the instrument disconnected.
                using (var stream = m_factory.OpenStream(Name))
                {
                    answer = await Exchange(stream, new StreamReader(stream, Encoding.ASCII), "*IDN?").ConfigureAwait(false);
                }
            }

            // The answer is read as comma-separated fields, and the first field is skipped. For
            // example, "X,M1,S9,F2" gives model M1, serial S9 and firmware F2; any extra fields
            // are ignored, and the fields are not trimmed.
            string[] parts = answer.Split(',');
            if (parts.Length < 4)
            {
                throw new IOException("Not an instrument identity: " + answer);
            }

            Model = parts[1];
            Serial = parts[2];
            Firmware = parts[3];
        }

        /// <summary>
        /// The amplitudes in dB of a sweep of points from startHz to stopHz.
        /// </summary>
        public async Task<double[]> Sweep(double startHz, double stopHz, int points)
        {
            // The invariant culture keeps a decimal point in the request. For example, Sweep(1e6,
            // 2e6, 3) sends "SWEEP 1000000 2000000 3".
            string answer = await Query(String.Format(CultureInfo.InvariantCulture, "SWEEP {0} {1} {2}", startHz, stopHz, points)).ConfigureAwait(false);
            // Each comma-separated field must parse as a number, or a FormatException is thrown;
            // the count of values is not checked against points.
            return answer.Split(',').Select(v => Double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        }

        public async Task<string[]> GetCalCollections()
        {
            string answer = await Query("CALLIST?").ConfigureAwait(false);
            // Empty fields are dropped and names are trimmed, so "A, B," gives ["A", "B"].
            return answer.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).ToArray();
        }

        public async Task<CalStatus> GetCalStatus(string collection)
        {
            // Enum.Parse is case-sensitive and the answer is not trimmed, so an unknown or padded
            // name throws.
            return (CalStatus)Enum.Parse(typeof(CalStatus), await Query("CAL? " + collection).ConfigureAwait(false));
        }

        /// <summary>
        /// Makes the instrument signal itself.
        /// </summary>
        public Task Identify()
        {
            // The answer is discarded, but the instrument must still send a line, or an ERR line
            // makes this fail.
            return Query("IDENTIFY");
        }

        private async Task<string> Query(string request)
        {
            await m_lock.WaitAsync().ConfigureAwait(false);
            try
            {
                if (m_stream == null)
                {
                    // Checked under the lock, so a request never reaches a stream that Connect has
                    // not finished opening.
                    throw new InvalidOperationException($"{Name} is not connected.");
                }

                return await Exchange(m_stream, m_reader, request).ConfigureAwait(false);
            }
            finally
            {
                m_lock.Release();
            }
        }

        private static async Task<string> Exchange(Stream stream, StreamReader reader, string request)
        {
            // Every request ends with a newline, so the instrument can read it as one line.
            byte[] bytes = Encoding.ASCII.GetBytes(request + "\n");
            await stream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
            await stream.FlushAsync().ConfigureAwait(false);

            string answer = await reader.ReadLineAsync().ConfigureAwait(false);
            // A null answer means the stream ended; either that or an answer starting with ERR
            // becomes an IOException.
            if (answer == null || answer.StartsWith("ERR", StringComparison.Ordinal))
            {
                throw new IOException($"The instrument did not answer {request}: {answer ?? "link closed"}");
            }

            return answer;
        }
    }
}
