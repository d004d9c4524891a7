// Stand-in for a real analyzer (no instrument is attached here): a simulated analyzer that
// answers the line protocol of DESIGN.md ("Instruments"), computing each answer from the request.
//
// Use:
//   var instrument = new SimulatedInstrument("PM1012300001");   // model PM1012, serial 300001
//   Stream stream = instrument.Open();   // a duplex stream, served by a background loop
//   // write "*IDN?\n", read "Gardezo,PM1012,300001,1.0.0"; disposing the stream ends the loop
// Calibrations (collection name -> CalStatus name) may be changed to simulate a calibration;
// IdentifyCount counts the IDENTIFY requests (the instrument signalling itself).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Gardezo.Simulation
{
    /// <summary>
    /// A simulated analyzer: a noise floor with a carrier at CarrierHz and a small ripple that
    /// moves with each sweep.
    /// </summary>
    public class SimulatedInstrument
    {
        public const double CarrierHz = 1960e6;
        public const double NoiseFloorDb = -90;
        public const double CarrierDb = 70;

        private int m_sweepCount;
        private int m_identifyCount;

        public SimulatedInstrument(string name, string firmware = "1.0.0")
        {
            Name = name;
            Model = name.Length > 6 ? name.Substring(0, 6) : name;
            Serial = name.Length > 6 ? name.Substring(6) : "0";
            Firmware = firmware;
        }

        public string Name { get; }

        public string Model { get; }

        public string Serial { get; }

        public string Firmware { get; }

        /// <summary>
        /// The calibration collections and their status names.
        /// </summary>
        public IDictionary<string, string> Calibrations { get; } = new Dictionary<string, string>
        {
            { "Port 1", "Calibrated" },
            { "Port 2", "Uncalibrated" },
        };

        public int IdentifyCount => m_identifyCount;

        /// <summary>
        /// Opens a duplex stream to the instrument; a background loop answers each request line.
        /// </summary>
        public Stream Open()
        {
            var toInstrument = new ByteChannel();
            var fromInstrument = new ByteChannel();
            var server = new DuplexStream(toInstrument, fromInstrument);

            Task.Run(() => Serve(server));

            return new DuplexStream(fromInstrument, toInstrument);
        }

        private void Serve(Stream stream)
        {
            using (stream)
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\n", AutoFlush = true })
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    writer.WriteLine(Answer(line.Trim()));
                }
            }
        }

        private string Answer(string request)
        {
            string[] parts = request.Split(new[] { ' ' }, 2);
            string argument = parts.Length > 1 ? parts[1].Trim() : "";

            switch (parts[0].ToUpperInvariant())
            {
                case "*IDN?":
                    return $"Gardezo,{Model},{Serial},{Firmware}";
                case "SWEEP":
                    return Sweep(argument);
                case "CALLIST?":
                    lock (Calibrations)
                    {
                        return String.Join(",", Calibrations.Keys);
                    }
                case "CAL?":
                    lock (Calibrations)
                    {
                        return Calibrations.TryGetValue(argument, out string status) ? status : "ERR no such collection";
                    }
                case "IDENTIFY":
                    Interlocked.Increment(ref m_identifyCount);
                    return "OK";
                default:
                    return "ERR unknown request";
            }
        }

        private string Sweep(string argument)
        {
            string[] values = argument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (values.Length != 3
                || !Double.TryParse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double start)
                || !Double.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double stop)
                || !Int32.TryParse(values[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out int points)
                || points < 2 || start < 0 || stop <= start)
            {
                return "ERR bad sweep";
            }

            int sweep = Interlocked.Increment(ref m_sweepCount);
            double step = (stop - start) / (points - 1);

            return String.Join(",", Enumerable.Range(0, points).Select(i => Level(start + i * step, sweep).ToString("0.###", CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// The level in dB at a frequency: the floor, a 10 MHz wide carrier and a 0.5 dB ripple
        /// whose phase moves with each sweep.
        /// </summary>
        private static double Level(double hz, int sweep)
        {
            double offset = (hz - CarrierHz) / 10e6;
            return NoiseFloorDb + CarrierDb * Math.Exp(-offset * offset) + 0.5 * Math.Sin(2 * Math.PI * hz / 7e6 + 0.9 * sweep);
        }
    }
}
