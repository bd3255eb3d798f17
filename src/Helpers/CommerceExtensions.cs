/*
 * Converts a Commerce purchase order into a Transaction and queues it as an analytics interaction
 * on the current request. The PurchaseOrder overloads wrap an HttpContext in HttpContextWrapper
 * and default the content link to null, then all reach AddTracking. AddTracking converts the order
 * and calls the Transaction overload with clearWhenContextChanged set to true. That overload adds
 * the interaction to the context's list unless one with the same key is already there.
 */
using System;
using System.Linq;
using System.Web;
using EPiServer.GoogleAnalytics.Web.Tracking;
using EPiServer.GoogleAnalytics.Commerce.Web.Tracking;
using Mediachase.Commerce.Orders;
using EPiServer.Core;
using EPiServer.Web;

namespace EPiServer.GoogleAnalytics.Commerce.Helpers
{
    public static class CommerceExtensions
    {
        public static void AddAnalyticsTransaction(this HttpContext context, PurchaseOrder order)
        {
            var httpContextBase = new HttpContextWrapper(context);
            httpContextBase.AddAnalyticsTransaction(order, null);
        }

        public static void AddAnalyticsTransaction(this HttpContext context, PurchaseOrder order, ContentReference contentLink)
        {
            var httpContextBase = new HttpContextWrapper(context);
            AddTracking(httpContextBase, order, contentLink);
        }

        public static void AddAnalyticsTransaction(this HttpContextBase context, PurchaseOrder order)
        {
            context.AddAnalyticsTransaction(order, null);
        }

        public static void AddAnalyticsTransaction(this HttpContextBase context, PurchaseOrder order, ContentReference contentLink)
        {
            AddTracking(context, order, contentLink);
        }

        private static void AddTracking(HttpContextBase context, PurchaseOrder order, ContentReference contentLink)
        {
            // A null order queues nothing and does not throw.
            if (order == null)
            {
                return;
            }
            var transaction = ToEcommerceTransaction(order);
            context.AddAnalyticsTransaction(transaction, true, contentLink);
        }

        public static void AddAnalyticsTransaction(this HttpContext context, Transaction transaction, bool clearWhenContextChanged)
        {
            var httpContextBase = new HttpContextWrapper(context);
            httpContextBase.AddAnalyticsTransaction(transaction, clearWhenContextChanged, null);
        }

        public static void AddAnalyticsTransaction(this HttpContextBase context, Transaction transaction, bool clearWhenContextChanged, ContentReference contentLink)
        {
             var transactionInteraction = new AnalyticsInteraction(transaction.Method, transaction.Arguments)
             {
                 ClearWhenContextChanged = clearWhenContextChanged,
                 ContentLink = contentLink
             };

            var interactions = context.GetInteractions();
            // Because an existing key is skipped, repeated calls for the same transaction within
            // one request queue it only once.
            if (!interactions.Any(i => i.InteractionKey == transactionInteraction.InteractionKey))
            {
                interactions.Add(transactionInteraction);
            }
        }

        public static Transaction ToEcommerceTransaction(this PurchaseOrder order)
        {
            string orderId = order.TrackingNumber;
            // When the order has no OrderAddress, a new empty address is used, so reading its
            // city, state and country does not fail.
            var orderAddress = order.OrderAddresses.OfType<OrderAddress>().FirstOrDefault() ?? new OrderAddress();
            // Only the first order form's line items become tracked items.
            var orderForm = order.OrderForms[0];
            var items = orderForm.LineItems
                .Select(li => li.ToEcommerceItem(orderId, order.BillingCurrency))
                .ToArray();
            // The country sent is the country name, or the country code when the name is null or
            // empty. The store is the current site's name.
            return Transaction.Create(
                orderId,
                GetAffiliation(),
                order.ShippingTotal,
                orderAddress.City,
                orderAddress.State,
                String.IsNullOrEmpty(orderAddress.CountryName) ? orderAddress.CountryCode : orderAddress.CountryName,
                orderForm.DiscountAmount,
                order.TaxTotal,
                order.BillingCurrency,
                order.Total,
                items
            );
        }

        public static string GetAffiliation()
        {
            return SiteDefinition.Current.Name;
        }

        private static Item ToEcommerceItem(this LineItem li, string orderId, string currency)
        {
            // Price is per unit after discounts. Placed price 100, quantity 4, line discount 20
            // and order-level discount 20 give 100 - 40/4 = 90. Quantity is cast to int, so 2.5
            // becomes 2.
            return new Item(orderId, li.Code, li.DisplayName, li.Catalog, (li.PlacedPrice - ((li.OrderLevelDiscountAmount + li.LineItemDiscountAmount) / li.Quantity)), (int)li.Quantity, currency);
        }
    }
}
