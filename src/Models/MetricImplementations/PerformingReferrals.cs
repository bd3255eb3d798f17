/*
 * Groups total revenue by session medium for the dashboard. It takes the totalRevenue metric and
 * the currency data type from TotalRevenueListMetricBase and sets only the dimension.
 */
using System.Collections.Generic;
using EPiServer.GoogleAnalytics.Models;
using EPiServer.GoogleAnalytics.Models.MetricImplementations;

namespace EPiServer.GoogleAnalytics.Commerce.Models.MetricImplementations
{    
    [DashboardMetricAttribute]
    public class PerformingReferrals : TotalRevenueListMetricBase
    {
        public override IEnumerable<Dimension> Dimension
        {
            get
            {
                return new List<Dimension>
                {
                    new Dimension
                    {
                        Name = "sessionMedium"
                    }
                };
            }
        }
    }
}
