/*
 * A dashboard graph metric whose values carry the currency data type; everything else comes from
 * GraphMetricBase.
 */
using EPiServer.GoogleAnalytics.Models.MetricImplementations;

namespace EPiServer.GoogleAnalytics.Commerce.Models.MetricImplementations
{
    [DashboardMetricAttribute]
    public class ItemRevenue : GraphMetricBase
    {
        public override string DataType
        {
            get
            {
                return "currency";
            }
        }
    }
}
