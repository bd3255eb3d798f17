/*
 * A list metric, marked for both dashboard and context use, that counts purchased units per item
 * name. It pairs one itemName dimension with one itemPurchaseQuantity metric.
 */
using System.Collections.Generic;
using EPiServer.GoogleAnalytics.Models;
using EPiServer.GoogleAnalytics.Models.MetricImplementations;

namespace EPiServer.GoogleAnalytics.Commerce.Models.MetricImplementations
{
    [DashboardMetricAttribute]
    [ContextMetricAttribute]
    public class MostSoldProducts : ListMetricBase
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

        public override IEnumerable<Metric> Metric
        {
            get
            {
                return new List<Metric>
                {
                    new Metric
                    {
                        // Unlike the revenue lists, DataType is not overridden here, so whatever
                        // ListMetricBase gives applies to this quantity.
                        Name = "itemPurchaseQuantity"
                    }
                };
            }
        }
    }
}
