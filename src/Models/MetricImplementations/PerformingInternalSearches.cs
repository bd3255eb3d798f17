using Mediachase.Commerce.Orders;
using Mediachase.Commerce.Orders.Dto;
using EPiServer.GoogleAnalytics.Models.MetricImplementations;

namespace EPiServer.GoogleAnalytics.Commerce.Models.MetricImplementations
{
    [DashboardMetric]
    public class PerformingInternalSearches : ListMetricBase
    {
        public override string Dimension
        {
            get
            {
                return "ga:searchKeyword";
            }
        }

        public override string Metric
        {
            get
            {
                return "ga:transactionRevenue";
            }
        }

        public override string DataType
        {
            get
            {
                return "currency";
            }
        }

        public PerformingInternalSearches() { }
    }
}
