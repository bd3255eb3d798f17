/*
 * Returns a purchase order of the current contact as JSON for tracking, found by its tracking
 * number. A match becomes a Transaction. Its ToString text and each item's ToString text are
 * joined into one JSON document, parsed back into objects and sent through Json. When no order
 * matches, the response holds only isSuccess false.
 */
using System.Linq;
using System.Text;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using EPiServer.Logging;
using EPiServer.Security;
using Mediachase.Commerce.Orders;
using Mediachase.Commerce.Security;
using EPiServer.GoogleAnalytics.Commerce.Web.Tracking;
using EPiServer.GoogleAnalytics.Commerce.Helpers;

namespace EPiServer.GoogleAnalytics.Commerce.Controllers
{
    public class CommerceTrackingController : Controller
    {
        private readonly ILogger _logger = LogManager.GetLogger();

        public JsonResult GetOrderTransaction(string orderNumber)
        {
            // Only orders listed under the contact id taken from the current principal are
            // searched, and the first with a matching tracking number is used.
            var order = OrderContext.Current.GetPurchaseOrders(PrincipalInfo.CurrentPrincipal.GetContactId()).FirstOrDefault(po => po.TrackingNumber == orderNumber);

            if (order == null)
            {
                _logger.Debug("Cannot get purchase order with tracking number: {0}", orderNumber);

                return Json(new
                {
                    isSuccess = false
                }, JsonRequestBehavior.AllowGet);
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                Transaction transaction = order.ToEcommerceTransaction();
                // With two line items the transaction array holds three arrays: the _addTrans one
                // first, then one _addItem per item.
                sb.Append("{ \"isSuccess\": true, \"transaction\": [" + transaction);
                foreach (Item item in transaction.Items)
                {
                    sb.Append(", " + item);
                }
                sb.Append("]}");

                var serializer = new JavaScriptSerializer();

                // Parsing the text back into objects lets Json serialize it again, with AllowGet
                // so that GET requests are answered.
                var transactionData = serializer.Deserialize<object>(sb.ToString());

                return Json(transactionData, JsonRequestBehavior.AllowGet);
            }
        }
    }
}
