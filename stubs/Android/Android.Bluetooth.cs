// Stand-in for Android.Bluetooth: the adapter's bonded devices are simulated instruments (stubs/Instrument), named by
// GARDEZO_BLUETOOTH_DEVICES (comma-separated; default PM1012300001); an RFCOMM socket opens a stream to one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gardezo.Simulation;

namespace Android.Bluetooth
{
    public class BluetoothManager : Java.Lang.Object
    {
        public BluetoothAdapter Adapter => BluetoothAdapter.DefaultAdapter;
    }

    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        private readonly List<BluetoothDevice> m_bonded;

        private BluetoothAdapter(string names)
        {
            m_bonded = names.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(name => new BluetoothDevice(new SimulatedInstrument(name))).ToList();
        }

        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter(Environment.GetEnvironmentVariable("GARDEZO_BLUETOOTH_DEVICES") ?? "PM1012300001");

        /// <summary>
        /// Always true in this stub, unlike Android, where it reports whether Bluetooth is switched
        /// on.
        /// </summary>
        public bool IsEnabled => true;

        public ICollection<BluetoothDevice> BondedDevices
        {
            get
            {
                lock (m_bonded)
                {
                    return m_bonded.ToList();
                }
            }
        }

        /// <summary>The bonded simulated instrument of that name; pairs a new one when there is none.</summary>
        internal SimulatedInstrument Bond(string name)
        {
            lock (m_bonded)
            {
                var device = m_bonded.FirstOrDefault(d => d.Name == name);
                if (device == null)
                {
                    m_bonded.Add(device = new BluetoothDevice(new SimulatedInstrument(name)));
                }
                return device.Instrument;
            }
        }
    }

    public sealed class BluetoothDevice : Java.Lang.Object
    {
        internal BluetoothDevice(SimulatedInstrument instrument)
        {
            Instrument = instrument;
        }

        internal SimulatedInstrument Instrument { get; }

        public string Name => Instrument.Name;

        /// <summary>
        /// The UUID is ignored here, unlike Android, which uses it to find the service record on
        /// the remote device.
        /// </summary>
        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(this);
    }

    /// <summary>Connect opens the link to the simulated instrument; both streams are its two directions.</summary>
    public sealed class BluetoothSocket : Java.Lang.Object
    {
        private readonly BluetoothDevice m_device;
        private Stream m_link;

        internal BluetoothSocket(BluetoothDevice device)
        {
            m_device = device;
        }

        public bool IsConnected => m_link != null;

        /// <summary>
        /// InputStream and OutputStream return the same stream here, unlike Android, which gives
        /// two separate streams.
        /// </summary>
        public Stream InputStream => m_link;

        public Stream OutputStream => m_link;

        public void Connect() => m_link ??= m_device.Instrument.Open();

        public void Close()
        {
            m_link?.Dispose();
            m_link = null;
        }
    }
}

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        private readonly Guid m_value;

        private UUID(Guid value)
        {
            m_value = value;
        }

        public static UUID FromString(string uuid) => new UUID(Guid.Parse(uuid));

        public override string ToString() => m_value.ToString();
    }
}
