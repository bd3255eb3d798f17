/*
 * Groups item revenue by item name, for dashboard and context use. The itemRevenue metric and the
 * currency data type come from ItemRevenueListMetricBase, so only the dimension is declared here.
 */
using System.Collections.Generic;
using EPiServer.GoogleAnalytics.Models;
using EPiServer.GoogleAnalytics.Models.MetricImplementations;

namespace EPiServer.GoogleAnalytics.Commerce.Models.MetricImplementations
{    
    [DashboardMetricAttribute]
    [ContextMetricAttribute]
    public class PerformingProducts : ItemRevenueListMetricBase
    {
        public override IEnumerable<Dimension> Dimension
        {
            get
            {
                return new List<Dimension>
                {
                    new Dimension
                    {
                        Name = "itemName"
                    }
                };
            }
        }
    }
}
