/*
 * Registered as the IPluginScript service and holds a factory for site tracker settings. GetScript
 * returns an empty string, so no script is added unless a subclass overrides it.
 */
using EPiServer.GoogleAnalytics.Models;
using EPiServer.GoogleAnalytics.Services;
using EPiServer.ServiceLocation;

namespace EPiServer.GoogleAnalytics.Commerce.Web.Tracking
{
    [ServiceConfiguration(typeof(IPluginScript))]
    public class CommercePluginScript : IPluginScript
    {
        private Factory<SiteTrackerSettings> _trackerSettings;

        public CommercePluginScript(Factory<SiteTrackerSettings> trackerSettings)
        {
            _trackerSettings = trackerSettings;
        }

        public virtual string GetScript()
        {
            return string.Empty;
        }
    }
}
