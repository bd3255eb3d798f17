/*
 * Holds a tracked order as a Transaction and its lines as Items, and gives each two outputs.
 * ToString gives JSON-array text led by the method name, which the order controller joins into its
 * response. Arguments gives a name/value dictionary, which becomes an analytics interaction on the
 * request. Both outputs format numbers with the invariant culture, so decimals use a dot on any
 * server.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EPiServer.GoogleAnalytics.Helpers;

namespace EPiServer.GoogleAnalytics.Commerce.Web.Tracking
{
    public class Item
    {
        public Item(string orderId, string sku, string name, string category, decimal price, int quantity, string currency)
        {
            OrderId = orderId;
            SKU = sku;
            Name = name;
            Category = category;
            Price = price;
            Quantity = quantity;
            Currency = currency;
        }

        public string OrderId { get; set; }
        public string SKU { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public decimal Price { get; set; }
        public int Quantity { get; set; }
        public string Currency { get; set; }

        public override string ToString()
        {
             // Every value is quoted, quantity too, and the price gets two decimals: Price 12.5
             // and Quantity 3 come out as "12.50" and "3".
             return string.Format(CultureInfo.InvariantCulture, "[\"{0}\", \"{1}\", \"{2}\", \"{3}\", \"{4}\", \"{5:0.00}\", \"{6}\", \"{7}\"]",
                Method, // {0}
                OrderId.ToJsEncodedString(),    // {1}
                SKU.ToJsEncodedString(),    // {2}
                Name.ToJsEncodedString(),    // {3}
                Category.ToJsEncodedString(),    // {4}
                Price,    // {5}
                Quantity,      // {6}
                Currency
            );
        }

        public string Method
        {
            get { return "_addItem"; }
        }

        public Dictionary<string, object> Arguments
        {
            get
            {
                // Price is sent as invariant-culture text while quantity stays an int. A new
                // dictionary is built on each read.
                return new Dictionary<string, object>
                {
                    {"item_id", SKU},
                    {"item_name", Name},
                    {"item_category", Category},
                    {"price", Price.ToString(CultureInfo.InvariantCulture)},
                    {"quantity", Quantity}
                };
            }
        }
    }

    public class Transaction
    {
        /// <summary>
        /// Starting with an empty list lets Add be called on a new instance.
        /// </summary>
        public Transaction()
        {
            Items = new List<Item>();
        }

        public string OrderId { get; set; }
        public string Store { get; set; }
        public decimal Total { get; set; }
        public decimal Tax { get; set; }
        public decimal Shipping { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string Currency { get; set; }
        public ICollection<Item> Items { get; set; }

        public Transaction Add(Item item)
        {
            // Items is copied into a new list before adding because Create stores a plain array
            // there, and adding to an array through ICollection throws NotSupportedException.
            // Returning this lets calls be chained.
            var current = new List<Item>(Items);
            current.Add(item);
            Items = current;
            return this;
        }

        public override string ToString()
        {
            // Total, tax and shipping are fixed to two decimals, so Total 99.9 is written as
            // 99.90. Items are not part of this text.
            return string.Format(CultureInfo.InvariantCulture, "[\"{0}\", \"{1}\", \"{2}\", \"{3:0.00}\", \"{4:0.00}\", \"{5:0.00}\", \"{6}\", \"{7}\", \"{8}\", \"{9}\"]",
                Method,    // {0}
                OrderId.ToJsEncodedString(),    // {1}
                Store.ToJsEncodedString(),    // {2}
                Total, // {3}
                Tax, // {4}
                Shipping, // {5}
                City.ToJsEncodedString(), // {6}
                State.ToJsEncodedString(), // {7}
                Country.ToJsEncodedString(), // {8}
                Currency
            );
        }

        public string Method
        {
            get { return "_addTrans"; }
        }

        public Dictionary<string, object> Arguments
        {
            get
            {
                // The items entry is a deferred Select, so it reflects Items as they stand when it
                // is enumerated, not when Arguments was read.
                return new Dictionary<string, object>
                {
                    {"transaction_id", OrderId},
                    {"affiliation", Store},
                    {"value", Total.ToString(CultureInfo.InvariantCulture)},
                    {"tax", Tax.ToString(CultureInfo.InvariantCulture)},
                    {"shipping", Shipping.ToString(CultureInfo.InvariantCulture)},
                    {"currency", Currency},
                    {"items", Items.Select(i => i.Arguments)}
                };
            }
        }

        /// <summary>
        /// Because items is params, callers may pass an array, separate items or none at all; none
        /// leaves an empty array.
        /// </summary>
        public static Transaction Create(string orderId, string store, decimal shipping, string city, string state,
            string country, decimal discount, decimal taxTotal, string currency, decimal total, params Item[] items)
        {
            return new Transaction
            {
                OrderId = orderId,
                Shipping = shipping,
                City = city,
                Store = store,
                State = state,
                Country = country,
                Currency = currency,
                Tax = taxTotal,
                Total = total,
                Items = items
            };
        }
    }
}
