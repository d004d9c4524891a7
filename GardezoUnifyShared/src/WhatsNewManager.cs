/*
 * Finds the what's-new images embedded for the running version's major.minor and tracks which of
 * them the user has seen in AppState. The image list is fixed at construction. WhatsNewAndUnseen
 * subtracts the seen names each time it is read. MarkSeen on the returned list records those names
 * and saves the app state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Gardezo.UnifyShared
{
    /// <summary>
    /// The what's-new images of this version (embedded as WhatsNew/&lt;major.minor&gt;/*.png) and
    /// which of them the user has seen.
    /// </summary>
    public class WhatsNewManager
    {
        private const string ResourcePrefix = "Gardezo.UnifyShared.WhatsNew.";

        private readonly ConfigurationManager m_configurationManager;
        private readonly string[] m_images;

        public WhatsNewManager(ConfigurationManager configurationManager, string version)
        {
            m_configurationManager = configurationManager;

            // Version throws on a string it cannot parse. "3.2.15" gives the prefix
            // "Gardezo.UnifyShared.WhatsNew.3.2.", and the trailing dot keeps 3.2 from matching
            // 3.20.
            var release = new Version(version);
            string prefix = $"{ResourcePrefix}{release.Major}.{release.Minor}.";
            // Sorting by resource name sets the order the images are shown in.
            m_images = typeof(WhatsNewManager).Assembly.GetManifestResourceNames()
                .Where(name => name.StartsWith(prefix))
                .OrderBy(name => name)
                .ToArray();
        }

        /// <summary>
        /// This version's images that the user has not seen yet.
        /// </summary>
        public WhatsNewList WhatsNewAndUnseen => new WhatsNewList(this, m_images.Except(m_configurationManager.AppState.SeenWhatsNewImages).ToArray());

        public static Stream OpenImage(string name)
        {
            // GetManifestResourceStream returns null for a name that is not embedded.
            return typeof(WhatsNewManager).Assembly.GetManifestResourceStream(name);
        }

        public class WhatsNewList
        {
            private readonly WhatsNewManager m_manager;
            private readonly string[] m_images;

            internal WhatsNewList(WhatsNewManager manager, string[] images)
            {
                m_manager = manager;
                m_images = images;
            }

            /// <summary>
            /// The resource names of the images; WhatsNewManager.OpenImage reads one.
            /// </summary>
            public IEnumerable<string> GetImages()
            {
                return m_images;
            }

            public void MarkSeen()
            {
                var appState = m_manager.m_configurationManager.AppState;
                // Adds only names not already recorded, so the seen list holds no duplicates, and
                // then persists it.
                appState.SeenWhatsNewImages.AddRange(m_images.Except(appState.SeenWhatsNewImages));
                m_manager.m_configurationManager.SaveAppState();
            }
        }
    }
}
