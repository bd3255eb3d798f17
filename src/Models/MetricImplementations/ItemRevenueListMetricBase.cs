/*
 * Base for list metrics that report item revenue as currency. PerformingCategories and
 * PerformingProducts derive from it and add only the dimension to group by.
 */
using System.Collections.Generic;
using EPiServer.GoogleAnalytics.Models;
using EPiServer.GoogleAnalytics.Models.MetricImplementations;

namespace EPiServer.GoogleAnalytics.Commerce.Models.MetricImplementations
{
    public class ItemRevenueListMetricBase : ListMetricBase
    {
        public override IEnumerable<Metric> Metric
        {
            get
            {
                // Each read builds a new list holding just the itemRevenue metric.
                return new List<Metric>
                {
                    new Metric
                    {
                        Name = "itemRevenue"
                    }
                };
            }
        }

        public override string DataType
        {
            get { return "currency"; }
        }
    }
}
