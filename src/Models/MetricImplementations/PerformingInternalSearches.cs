/*
 * Defines a list-style dashboard metric that pairs the searchTerm dimension with the totalRevenue
 * metric and reports it as currency. It does this by overriding three properties of
 * ListMetricBase.
 */
using System.Collections.Generic;
using EPiServer.GoogleAnalytics.Models;
using EPiServer.GoogleAnalytics.Models.MetricImplementations;

namespace EPiServer.GoogleAnalytics.Commerce.Models.MetricImplementations
{
    [DashboardMetric]
    public class PerformingInternalSearches : ListMetricBase
    {
        public override IEnumerable<Dimension> Dimension
        {
            get
            {
                // A new single-entry list is built on every read, so changing a returned list
                // never affects later reads.
                return new List<Dimension>
                {
                    new Dimension
                    {
                        Name = "searchTerm"
                    }
                };
            }
        }

        public override IEnumerable<Metric> Metric
        {
            get
            {
                return new List<Metric>
                {
                    new Metric
                    {
                        Name = "totalRevenue"
                    }
                };
            }
        }

        public override string DataType
        {
            get
            {
                // The same fixed type string is returned on every read, whatever the dimension or
                // metric.
                return "currency";
            }
        }
    }
}
