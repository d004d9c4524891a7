using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Gardezo.CaaCore
{
    /// <summary>
    /// Reaches instruments over one kind of connection: lists the devices there and opens a
    /// stream to one. Only devices whose names match the regex count as instruments.
    /// </summary>
    public abstract class StreamFactory
    {
        protected StreamFactory(string connectionTypeName, string deviceNameRegex)
        {
            ConnectionTypeName = connectionTypeName;
            DeviceNameRegex = new Regex(deviceNameRegex);
        }

        public string ConnectionTypeName { get; }

        public Regex DeviceNameRegex { get; }

        /// <summary>
        /// The names of all devices reachable now (e.g. the bonded Bluetooth devices).
        /// </summary>
        public abstract IEnumerable<string> GetDeviceNames();

        /// <summary>
        /// Opens a duplex stream to the named device.
        /// </summary>
        public abstract Stream OpenStream(string deviceName);

        /// <summary>
        /// The names of the reachable instruments.
        /// </summary>
        public IEnumerable<string> GetInstrumentNames()
        {
            return GetDeviceNames().Where(name => DeviceNameRegex.IsMatch(name));
        }
    }
}
