/*
 * Loads the instrument catalogue from an embedded text resource the first time IPACatalogue is
 * read, and keeps it for the rest of the run. Each line that is neither blank nor starting with #
 * holds a model name and its bands, separated by semicolons; each band is written as
 * name=start-stop in MHz and stored in Hz.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Gardezo.UnifyShared
{
    /// <summary>
    /// An instrument model of the IPA PIM testing catalogue (Instruments.txt) and its bands.
    /// </summary>
    public class Instrument
    {
        public class Band
        {
            public string Name { get; set; }
            public double StartHz { get; set; }
            public double StopHz { get; set; }
        }

        public string Model { get; private set; }

        public IList<Band> Bands { get; private set; }

        /// <summary>
        /// Lazy's default mode is thread-safe, so concurrent first reads run Load once; if Load
        /// throws, that exception is cached and rethrown on every later read.
        /// </summary>
        private static readonly Lazy<IList<Instrument>> m_catalogue = new Lazy<IList<Instrument>>(Load);

        public static IList<Instrument> IPACatalogue => m_catalogue.Value;

        private static IList<Instrument> Load()
        {
            var instruments = new List<Instrument>();

            using (var stream = typeof(Instrument).Assembly.GetManifestResourceStream("Gardezo.UnifyShared.Instruments.txt"))
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.StartsWith("#") || String.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    // parts[0] is the model; a line without any ';' gives a model with no bands.
                    var parts = line.Split(';').Select(p => p.Trim()).ToArray();
                    instruments.Add(new Instrument
                    {
                        Model = parts[0],
                        Bands = parts.Skip(1).Select(ParseBand).ToList(),
                    });
                }
            }

            return instruments;
        }

        private static Band ParseBand(string text)
        {
            // E.g. "B1=1920-1980" gives Name "B1", StartHz 1.92e9 and StopHz 1.98e9; a band text
            // without '=' or '-' throws.
            var nameAndRange = text.Split('=');
            var range = nameAndRange[1].Split('-');
            return new Band
            {
                Name = nameAndRange[0].Trim(),
                StartHz = Double.Parse(range[0], CultureInfo.InvariantCulture) * 1e6,
                StopHz = Double.Parse(range[1], CultureInfo.InvariantCulture) * 1e6,
            };
        }
    }
}
