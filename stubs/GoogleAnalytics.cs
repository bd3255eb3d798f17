// Stand-in for the Episerver Google Analytics add-on (EPiServer.GoogleAnalytics), a closed package of the maker
// that no registry serves: only the members that the add-on and the example site call.
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Script.Serialization;
using EPiServer.Core;
using EPiServer.GoogleAnalytics.Models;

namespace EPiServer.GoogleAnalytics.Models
{
    public class Metric
    {
        public string Name { get; set; }
    }

    public class Dimension
    {
        public string Name { get; set; }
    }

    public class SiteTrackerSettings
    {
    }
}

namespace EPiServer.GoogleAnalytics.Models.MetricImplementations
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DashboardMetricAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ContextMetricAttribute : Attribute
    {
    }

    public class ListMetricBase
    {
        public virtual IEnumerable<Dimension> Dimension
        {
            get { return new List<Dimension>(); }
        }

        public virtual IEnumerable<Metric> Metric
        {
            get { return new List<Metric>(); }
        }

        public virtual string DataType
        {
            get { return "number"; }
        }
    }

    public class GraphMetricBase
    {
        public virtual string DataType
        {
            get { return "number"; }
        }
    }
}

namespace EPiServer.GoogleAnalytics.Helpers
{
    public static class StringExtensions
    {
        public static string ToJsEncodedString(this string value)
        {
            return HttpUtility.JavaScriptStringEncode(value ?? "");
        }
    }
}

namespace EPiServer.GoogleAnalytics.Services
{
    public interface IPluginScript
    {
        string GetScript();
    }
}

namespace EPiServer.GoogleAnalytics.Web.Tracking
{
    public class AnalyticsInteraction
    {
        public AnalyticsInteraction(string method, Dictionary<string, object> arguments)
        {
            Method = method;
            Arguments = arguments;
            InteractionKey = method + new JavaScriptSerializer().Serialize(arguments);
        }

        public string Method { get; private set; }
        public Dictionary<string, object> Arguments { get; private set; }
        public bool ClearWhenContextChanged { get; set; }
        public ContentReference ContentLink { get; set; }
        public string InteractionKey { get; private set; }
    }

    public static class HttpContextExtensions
    {
        public static IList<AnalyticsInteraction> GetInteractions(this HttpContextBase context)
        {
            var interactions = context.Items[typeof(AnalyticsInteraction)] as IList<AnalyticsInteraction>;
            if (interactions == null)
            {
                interactions = new List<AnalyticsInteraction>();
                context.Items[typeof(AnalyticsInteraction)] = interactions;
            }
            return interactions;
        }
    }
}
