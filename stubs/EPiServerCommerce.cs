// Stand-in for Episerver Commerce (Mediachase.Commerce), a closed package of the maker that no registry serves:
// purchase orders held in memory, with only the members that the add-on and the example site call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;

namespace Mediachase.Commerce.Orders
{
    public class OrderContext
    {
        private static readonly OrderContext _current = new OrderContext { PurchaseOrders = new List<PurchaseOrder>() };

        public static OrderContext Current
        {
            get { return _current; }
        }

        public List<PurchaseOrder> PurchaseOrders { get; set; }

        public PurchaseOrder[] GetPurchaseOrders(Guid customerId)
        {
            return PurchaseOrders.Where(po => po.CustomerId == customerId).ToArray();
        }
    }

    public class PurchaseOrder
    {
        public string TrackingNumber { get; set; }
        public Guid CustomerId { get; set; }
        public string CustomerName { get; set; }
        public List<OrderAddress> OrderAddresses { get; set; }
        public List<OrderForm> OrderForms { get; set; }
        public string BillingCurrency { get; set; }
        public decimal ShippingTotal { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal Total { get; set; }
    }

    public class OrderAddress
    {
        public string City { get; set; }
        public string State { get; set; }
        public string CountryName { get; set; }
        public string CountryCode { get; set; }
    }

    public class OrderForm
    {
        public List<LineItem> LineItems { get; set; }
        public decimal DiscountAmount { get; set; }
    }

    public class LineItem
    {
        public string Code { get; set; }
        public string DisplayName { get; set; }
        public string Catalog { get; set; }
        public decimal PlacedPrice { get; set; }
        public decimal OrderLevelDiscountAmount { get; set; }
        public decimal LineItemDiscountAmount { get; set; }
        public decimal Quantity { get; set; }
    }
}

namespace Mediachase.Commerce.Security
{
    public static class SecurityContextExtensions
    {
        // The same user name, the empty name of an anonymous visitor included, always gives the same contact id.
        public static Guid GetContactId(this IPrincipal principal)
        {
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(principal.Identity.Name ?? "")));
            }
        }
    }
}
