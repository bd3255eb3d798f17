using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Routing;
using System.Web.Script.Serialization;
using EPiServer.Framework.Initialization;
using EPiServer.GoogleAnalytics.Commerce.Controllers;
using EPiServer.GoogleAnalytics.Commerce.Helpers;
using EPiServer.GoogleAnalytics.Commerce.Web.Tracking;
using EPiServer.GoogleAnalytics.Models;
using EPiServer.GoogleAnalytics.Models.MetricImplementations;
using EPiServer.GoogleAnalytics.Services;
using EPiServer.GoogleAnalytics.Web.Tracking;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Mediachase.Commerce.Orders;
using Mediachase.Commerce.Security;
using Xunit;

namespace EPiServer.GoogleAnalytics.Commerce.Tests
{
    public class CommerceTests
    {
        private static readonly IPrincipal Alice = new GenericPrincipal(new GenericIdentity("alice"), new string[0]);
        private readonly PurchaseOrder _order;

        public CommerceTests()
        {
            // What an ASP.NET host tells System.Web, so that its configuration (read by JavaScriptSerializer) opens outside a web server.
            AppDomain.CurrentDomain.SetData(".appPath", Directory.GetCurrentDirectory());
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            SiteDefinition.Current = new SiteDefinition { Name = "Shop" };
            // A bare HttpContext with no user. The tests that need a user set one themselves.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            _order = new PurchaseOrder
            {
                TrackingNumber = "PO-1",
                CustomerId = Alice.GetContactId(),
                OrderAddresses = new List<OrderAddress> { new OrderAddress { City = "Lund", CountryName = "Sweden", CountryCode = "SE" } },
                OrderForms = new List<OrderForm>
                {
                    new OrderForm
                    {
                        // Unit prices are net of both discounts, divided by quantity: SKU-1 gives
                        // (20 × 2 − 4 − 2) / 2 = 17. Together with SKU-2's 10, shipping of 5 and
                        // tax of 2.5, this adds up to the Total of 51.5.
                        LineItems = new List<LineItem>
                        {
                            new LineItem { Code = "SKU-1", DisplayName = "Shirt \"Blue\"", Catalog = "Clothes", PlacedPrice = 20m, LineItemDiscountAmount = 4m, OrderLevelDiscountAmount = 2m, Quantity = 2m },
                            new LineItem { Code = "SKU-2", DisplayName = "Cap", Catalog = "Hats", PlacedPrice = 10m, Quantity = 1m }
                        }
                    }
                },
                BillingCurrency = "USD",
                ShippingTotal = 5m,
                TaxTotal = 2.5m,
                Total = 51.5m
            };
        }

        /// <summary>
        /// Checks that only the signed-in customer's own order is returned as a transaction.
        /// </summary>
        [Fact]
        public void GetOrderTransactionAnswersOnlyTheSignedInCustomersOrder()
        {
            OrderContext.Current.PurchaseOrders = new List<PurchaseOrder> { _order };
            var controller = new CommerceTrackingController();
            HttpContext.Current.User = Alice;
            // In this format, amounts have two decimals ("51.50"), quantities are whole numbers,
            // the missing State becomes "", and the quote inside the display name stays escaped.
            Assert.Equal("{\"isSuccess\":true,\"transaction\":[[\"_addTrans\",\"PO-1\",\"Shop\",\"51.50\",\"2.50\",\"5.00\",\"Lund\",\"\",\"Sweden\",\"USD\"],"
                + "[\"_addItem\",\"PO-1\",\"SKU-1\",\"Shirt \\\"Blue\\\"\",\"Clothes\",\"17.00\",\"2\",\"USD\"],[\"_addItem\",\"PO-1\",\"SKU-2\",\"Cap\",\"Hats\",\"10.00\",\"1\",\"USD\"]]}",
                Serialize(controller.GetOrderTransaction("PO-1").Data));
            // An unknown tracking number gives only isSuccess false.
            Assert.Equal("{\"isSuccess\":false}", Serialize(controller.GetOrderTransaction("PO-2").Data));
            HttpContext.Current.User = new GenericPrincipal(new GenericIdentity("bob"), new string[0]);
            // Bob's contact id differs from alice's, so alice's order is not found for him.
            Assert.Equal("{\"isSuccess\":false}", Serialize(controller.GetOrderTransaction("PO-1").Data));
        }

        /// <summary>
        /// Checks that one order yields a single purchase interaction, however often it is added.
        /// </summary>
        [Fact]
        public void AddAnalyticsTransactionAddsOnePurchaseInteractionPerTransaction()
        {
            var context = new HttpContextWrapper(HttpContext.Current);
            // The same order is added twice and a null order once. The test expects exactly one
            // interaction, so the repeat and the null add nothing.
            context.AddAnalyticsTransaction(_order);
            context.AddAnalyticsTransaction(_order);
            context.AddAnalyticsTransaction((PurchaseOrder)null);
            var interaction = Assert.Single(context.GetInteractions());
            Assert.True(interaction.ClearWhenContextChanged);
            // Unlike the controller's output, these amounts are strings without trailing zeros
            // ("51.5", "5", "17"), and quantities are numbers.
            Assert.Equal("{\"transaction_id\":\"PO-1\",\"affiliation\":\"Shop\",\"value\":\"51.5\",\"tax\":\"2.5\",\"shipping\":\"5\",\"currency\":\"USD\",\"items\":["
                + "{\"item_id\":\"SKU-1\",\"item_name\":\"Shirt \\\"Blue\\\"\",\"item_category\":\"Clothes\",\"price\":\"17\",\"quantity\":2},"
                + "{\"item_id\":\"SKU-2\",\"item_name\":\"Cap\",\"item_category\":\"Hats\",\"price\":\"10\",\"quantity\":1}]}",
                Serialize(interaction.Arguments));
        }

        /// <summary>
        /// Checks that the transaction takes the order's own values and discounted unit prices.
        /// </summary>
        [Fact]
        public void ToEcommerceTransactionTakesTheOrdersValuesAndDiscountedUnitPrices()
        {
            var transaction = _order.ToEcommerceTransaction();
            // State is null here, while the controller's format shows "" for it.
            Assert.Equal(new object[] { "PO-1", "Shop", 51.5m, 2.5m, 5m, "Lund", null, "Sweden", "USD" },
                new object[] { transaction.OrderId, transaction.Store, transaction.Total, transaction.Tax, transaction.Shipping, transaction.City, transaction.State, transaction.Country, transaction.Currency });
            Assert.Equal(new[] { "SKU-1 17 2", "SKU-2 10 1" }, transaction.Items.Select(i => i.SKU + " " + i.Price + " " + i.Quantity));
        }

        /// <summary>
        /// Checks the country fallback and an order with no address.
        /// </summary>
        [Fact]
        public void CountryFallsBackToItsCodeAndAnOrderWithoutAddressHasNone()
        {
            _order.OrderAddresses[0].CountryName = null;
            // With no country name, the country code is used instead.
            Assert.Equal("SE", _order.ToEcommerceTransaction().Country);
            _order.OrderAddresses.Clear();
            // With no address at all, city, state and country become empty strings. ToString
            // separates its values with ", ", unlike the serializer.
            Assert.Equal("[\"_addTrans\", \"PO-1\", \"Shop\", \"51.50\", \"2.50\", \"5.00\", \"\", \"\", \"\", \"USD\"]", _order.ToEcommerceTransaction().ToString());
        }

        /// <summary>
        /// Checks that initialization registers the order transaction route.
        /// </summary>
        [Fact]
        public void InitializationRegistersTheOrderTransactionRoute()
        {
            new InitializationEngine().Initialize(typeof(InitializationModule).Assembly);
            // Route matching reads only the request's app-relative path and PathInfo, so ContextOf
            // supplies just these.
            var values = RouteTable.Routes.GetRouteData(new ContextOf()).Values;
            Assert.Equal(new object[] { "CommerceTracking", "GetOrderTransaction", "PO-1" }, new[] { values["controller"], values["action"], values["orderNumber"] });
        }

        /// <summary>
        /// Checks each metric type's gadget flags, dimensions, metrics and data type.
        /// </summary>
        [Fact]
        public void MetricsCarryTheirGadgetsDimensionsMetricsAndDataTypes()
        {
            // The expected lines follow Describe's format, sorted by type name. Graph metrics such
            // as ItemRevenue have no dimension or metric parts.
            Assert.Equal(new[]
            {
                "ItemRevenue dashboard currency",
                "MostSoldProducts dashboard context itemName itemPurchaseQuantity number",
                "PerformingCampaigns dashboard sessionCampaignName totalRevenue currency",
                "PerformingCategories dashboard context itemCategory itemRevenue currency",
                "PerformingInternalSearches dashboard searchTerm totalRevenue currency",
                "PerformingKeywords dashboard sessionManualTerm itemRevenue currency",
                "PerformingProducts dashboard context itemName itemRevenue currency",
                "PerformingReferrals dashboard sessionMedium totalRevenue currency",
                "RevenuePerTransaction dashboard number",
                "UniquePurchases dashboard number"
            }, typeof(InitializationModule).Assembly.GetTypes().Where(t => t.IsDefined(typeof(DashboardMetricAttribute), false) || t.IsDefined(typeof(ContextMetricAttribute), false))
                .OrderBy(t => t.Name).Select(Describe));
        }

        /// <summary>
        /// Checks that the plugin-script service is CommercePluginScript.
        /// </summary>
        [Fact]
        public void CommercePluginScriptIsThePluginScriptService()
        {
            var service = typeof(InitializationModule).Assembly.GetTypes()
                .Single(t => t.GetCustomAttributes(typeof(ServiceConfigurationAttribute), false).Any(a => ((ServiceConfigurationAttribute)a).ServiceType == typeof(IPluginScript)));
            var script = (IPluginScript)Activator.CreateInstance(service, new Factory<SiteTrackerSettings>(() => new SiteTrackerSettings()));
            Assert.IsType<CommercePluginScript>(script);
            // With default settings, the script is empty.
            Assert.Equal("", script.GetScript());
        }

        private static string Serialize(object value)
        {
            return new JavaScriptSerializer().Serialize(value);
        }

        /// <summary>
        /// Produces the type name, " dashboard" and " context" flags, for list metrics the
        /// comma-joined dimension and metric names, and finally the data type.
        /// </summary>
        private static string Describe(Type type)
        {
            var metric = Activator.CreateInstance(type);
            var list = metric as ListMetricBase;
            return type.Name + (type.IsDefined(typeof(DashboardMetricAttribute), false) ? " dashboard" : "") + (type.IsDefined(typeof(ContextMetricAttribute), false) ? " context" : "")
                + (list == null ? "" : " " + string.Join(",", list.Dimension.Select(d => d.Name)) + " " + string.Join(",", list.Metric.Select(m => m.Name)))
                + " " + (list == null ? ((GraphMetricBase)metric).DataType : list.DataType);
        }

        /// <summary>
        /// A request for the add-on's transaction path with order number PO-1 and no extra path
        /// info.
        /// </summary>
        private class RequestTo : HttpRequestBase
        {
            public override string AppRelativeCurrentExecutionFilePath
            {
                get { return "~/CommerceTracking/GetOrderTransaction/PO-1"; }
            }

            public override string PathInfo
            {
                get { return ""; }
            }
        }

        /// <summary>
        /// A context whose only member is a request. It returns a new RequestTo on each access.
        /// </summary>
        private class ContextOf : HttpContextBase
        {
            public override HttpRequestBase Request
            {
                get { return new RequestTo(); }
            }
        }
    }
}
