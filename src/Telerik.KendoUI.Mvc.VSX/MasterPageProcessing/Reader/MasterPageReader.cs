/*
 * Wraps a master page's text and turns it into a PageSettings on first request. The skin, CDN and
 * RTL values come from a lazily built MasterPageSettingsExtractor, and the result is cached and
 * reused.
 */
using Telerik.VSX.DistributionListing.Serialization;

namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Reader
{
    public class MasterPageReader
    {
        private readonly string content;
        private PageSettings masterPageSettings;
        private MasterPageSettingsExtractor settingsExtractor;

        public MasterPageReader(string content)
        {
            this.content = content;
        }

        public PageSettings MasterPageSettings
        {
            get
            {
                EnsureMasterPageSettingsInitialized();
                return masterPageSettings;
            }
        }

        protected MasterPageSettingsExtractor SettingsExtractor
        {
            get
            {
                if (settingsExtractor == null)
                {
                    // The extractor is created once per reader, so its own cached values are
                    // shared across all reads.
                    settingsExtractor = new MasterPageSettingsExtractor(this.content);
                }

                return settingsExtractor;
            }
        }

        private void EnsureMasterPageSettingsInitialized()
        {
            // The null check doubles as the cache test; the object built below is never null, so
            // it is built only once.
            if (masterPageSettings != null)
            {
                return;
            }

            masterPageSettings = new PageSettings
            {
                Skin = SettingsExtractor.Skin,
                UseCdnSupport = SettingsExtractor.UseCdnSupport,
                RenderRtl = SettingsExtractor.RenderRtl
            };
        }
    }
}
