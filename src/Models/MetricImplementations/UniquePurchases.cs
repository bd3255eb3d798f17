/*
 * Declares a dashboard metric with no members of its own, so all behaviour comes from
 * GraphMetricBase.
 */
using EPiServer.GoogleAnalytics.Models.MetricImplementations;

namespace EPiServer.GoogleAnalytics.Commerce.Models.MetricImplementations
{
	[DashboardMetric]
	public class UniquePurchases : GraphMetricBase
	{
	}
}
