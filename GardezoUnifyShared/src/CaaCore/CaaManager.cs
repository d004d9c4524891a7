/*
 * Keeps the registered stream factories and maps each instrument name to one InstrumentConnection,
 * created on first sight and never removed. FindInstruments asks every factory for the names it
 * reaches now, and ConnectedInstruments filters the map. Connections call RaiseConnectionChanged
 * to notify listeners. One lock on the factory list also guards the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardezo.CaaCore
{
    /// <summary>
    /// Keeps the stream factories and one connection object per instrument they reach.
    /// </summary>
    public static class CaaManager
    {
        private static readonly List<StreamFactory> m_factories = new List<StreamFactory>();
        /// <summary>
        /// Keyed by name across all factories, so the first factory to report a name owns its
        /// connection.
        /// </summary>
        private static readonly Dictionary<string, InstrumentConnection> m_instruments = new Dictionary<string, InstrumentConnection>();

        /// <summary>
        /// Raised when an instrument connects or disconnects.
        /// </summary>
        public static event EventHandler ConnectionChanged;

        public static void AddStreamFactory(StreamFactory factory)
        {
            // The same lock is taken by the lookups, so a factory is never added while they walk
            // the list.
            lock (m_factories)
            {
                m_factories.Add(factory);
            }
        }

        /// <summary>
        /// The instruments the factories reach now; a name gives the same object each time.
        /// </summary>
        public static IList<InstrumentConnection> FindInstruments()
        {
            lock (m_factories)
            {
                var found = new List<InstrumentConnection>();
                foreach (var factory in m_factories)
                {
                    // Factories are queried while the lock is held, so a slow factory blocks the
                    // other callers.
                    foreach (string name in factory.GetInstrumentNames())
                    {
                        // Example: if factory A reports X and Y and factory B reports Y, then Y is
                        // created with A, and the result is [X, Y].
                        if (!m_instruments.TryGetValue(name, out var instrument))
                        {
                            m_instruments[name] = instrument = new InstrumentConnection(factory, name);
                        }

                        if (!found.Contains(instrument))
                        {
                            found.Add(instrument);
                        }
                    }
                }

                return found;
            }
        }

        public static IList<InstrumentConnection> ConnectedInstruments
        {
            get
            {
                lock (m_factories)
                {
                    // This reads the whole map, so an instrument that no factory reports now but
                    // that is still connected is listed too.
                    return m_instruments.Values.Where(i => i.IsConnected).ToList();
                }
            }
        }

        internal static void RaiseConnectionChanged(InstrumentConnection instrument)
        {
            // The event is raised on the caller's thread, outside the lock, with the instrument as
            // the sender.
            ConnectionChanged?.Invoke(instrument, EventArgs.Empty);
        }
    }
}
