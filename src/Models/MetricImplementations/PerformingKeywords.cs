/*
 * Defines a dashboard metric on ItemRevenueListMetricBase whose only override is the dimension,
 * set to sessionManualTerm; every other setting is inherited unchanged.
 */
using System.Collections.Generic;
using EPiServer.GoogleAnalytics.Models;
using EPiServer.GoogleAnalytics.Models.MetricImplementations;

namespace EPiServer.GoogleAnalytics.Commerce.Models.MetricImplementations
{
    [DashboardMetric]
    public class PerformingKeywords : ItemRevenueListMetricBase
    {
        public override IEnumerable<Dimension> Dimension
        {
            get
            {
                // A new one-entry list is built on each read.
                return new List<Dimension>
                {
                    new Dimension
                    {
                        Name = "sessionManualTerm"
                    }
                };
            }
        }
    }
}
