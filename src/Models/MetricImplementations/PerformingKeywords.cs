using Mediachase.Commerce.Orders;
using Mediachase.Commerce.Orders.Dto;
using EPiServer.GoogleAnalytics.Models.MetricImplementations;

namespace EPiServer.GoogleAnalytics.Commerce.Models.MetricImplementations
{
    [DashboardMetric]
    public class PerformingKeywords : ItemRevenueListMetricBase
    {
        public override string Dimension
        {
            get
            {
                return "ga:keyword";
            }
        }

        public PerformingKeywords() { }
    }
}
