// The example site: the part of an Episerver Commerce site that loads this add-on, no more. It hosts ASP.NET
// itself (Mono's System.Web), feeds the stand-ins of stubs/ and serves the add-on over HTTP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Mvc.Filters;
using System.Web.Routing;
using System.Web.Script.Serialization;
using EPiServer.Framework.Initialization;
using EPiServer.GoogleAnalytics.Commerce;
using EPiServer.GoogleAnalytics.Commerce.Helpers;
using EPiServer.GoogleAnalytics.Models;
using EPiServer.GoogleAnalytics.Models.MetricImplementations;
using EPiServer.GoogleAnalytics.Services;
using EPiServer.GoogleAnalytics.Web.Tracking;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Mediachase.Commerce.Orders;
using Mediachase.Commerce.Security;

namespace Example
{
    /// <summary>
    /// Runs the example site. The ASP.NET application lives in its own domain, and this loop hands
    /// each HTTP request to it in turn.
    /// </summary>
    public static class Program
    {
        // Usage: mono example/bin/Example.exe ORDERS.json [PORT]
        public static void Main(string[] args)
        {
            // Takes the folder above the one that holds the executable as the application's
            // physical root: for example/bin/Example.exe this gives example. CreateApplicationHost
            // loads Host from that root's bin folder, so Example.exe has to sit there.
            var root = Path.GetDirectoryName(Path.GetDirectoryName(typeof(Program).Assembly.Location));
            // The Host object lives in the new application domain, and this variable is a proxy to
            // it. Every call below crosses into that domain, which is why Host derives from
            // MarshalByRefObject.
            var host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", root);
            // The orders path is resolved against the directory the program was started from.
            // Running without arguments throws IndexOutOfRangeException here, before anything
            // listens.
            host.Start(Path.GetFullPath(args[0]));
            var listener = new HttpListener();
            // The second argument is the port, and 8090 is used when it is absent. Only the
            // loopback address is bound.
            listener.Prefixes.Add("http://127.0.0.1:" + (args.Length > 1 ? args[1] : "8090") + "/");
            listener.Start();
            Console.WriteLine("Listening on " + listener.Prefixes.First());
            // Requests are served one at a time, each to completion, and the loop never exits.
            while (true)
            {
                var context = listener.GetContext();
                // Host.Process gets the path without its leading slash (for example
                // "receipt/PO-1"), the query without '?', and the raw Authorization header, which
                // is null when the client sent none.
                var answer = host.Process(context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'), context.Request.Headers["Authorization"]);
                // Process answers with a pair: index 0 is the response's content type and index 1
                // is the body text.
                var body = Encoding.UTF8.GetBytes(answer[1]);
                context.Response.ContentType = answer[0];
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }

    // Lives in the ASP.NET application's domain: the site's start-up, then one call a request.
    public class Host : MarshalByRefObject
    {
        /// <summary>
        /// Shared within the application domain. Start fills it, and ReceiptController appends each
        /// script on every receipt page.
        /// </summary>
        public static readonly List<IPluginScript> PluginScripts = new List<IPluginScript>();

        /// <summary>
        /// Must run once before any Process call, because it loads the orders, the add-on's modules
        /// and the routes that requests depend on.
        /// </summary>
        public void Start(string ordersFile)
        {
            var orders = new JavaScriptSerializer().Deserialize<List<PurchaseOrder>>(File.ReadAllText(ordersFile));
            foreach (var order in orders)
            {
                // Any CustomerId in the JSON is replaced by the id derived from CustomerName. An
                // order with CustomerName "alice" is then found for a request signed in as alice,
                // and an order with no name belongs to anonymous visitors.
                order.CustomerId = new GenericPrincipal(new GenericIdentity(order.CustomerName), new string[0]).GetContactId();
            }
            OrderContext.Current.PurchaseOrders = orders;
            SiteDefinition.Current = new SiteDefinition { Name = "Example Commerce" };

            var addOn = typeof(InitializationModule).Assembly;
            // Configures and then initializes the add-on's initializable modules. Per the tests,
            // this registers the add-on's CommerceTracking route in RouteTable.Routes before the
            // receipt route below.
            new InitializationEngine().Initialize(addOn);
            RouteTable.Routes.MapRoute("Receipt", "receipt/{orderNumber}", new { controller = "Receipt", action = "Index" });
            ControllerBuilder.Current.SetControllerFactory(new SiteControllerFactory());
            // A global filter, so every MVC action sees the principal taken from the Basic header.
            GlobalFilters.Filters.Add(new BasicSignIn());

            // Logs every metric type of the add-on and creates one instance of each type that
            // registers itself as the plugin-script service.
            foreach (var type in addOn.GetTypes())
            {
                var dashboard = type.IsDefined(typeof(DashboardMetricAttribute), false);
                var context = type.IsDefined(typeof(ContextMetricAttribute), false);
                if (dashboard || context)
                {
                    var metric = Activator.CreateInstance(type);
                    // A metric that is not a list metric gets a blank ListMetricBase, so its line
                    // shows empty dimension and metric lists.
                    var list = metric as ListMetricBase ?? new ListMetricBase();
                    Console.WriteLine("Metric {0}{1}{2}: dimensions [{3}], metrics [{4}], data type {5}", type.Name, dashboard ? " dashboard" : "", context ? " context" : "",
                        string.Join(", ", list.Dimension.Select(d => d.Name)), string.Join(", ", list.Metric.Select(m => m.Name)),
                        metric is GraphMetricBase ? ((GraphMetricBase)metric).DataType : list.DataType);
                }
                // The matching type must have a constructor taking a Factory<SiteTrackerSettings>;
                // otherwise Activator throws MissingMethodException and Start fails.
                if (type.GetCustomAttributes(typeof(ServiceConfigurationAttribute), false).Any(a => ((ServiceConfigurationAttribute)a).ServiceType == typeof(IPluginScript)))
                {
                    PluginScripts.Add((IPluginScript)Activator.CreateInstance(type, new Factory<SiteTrackerSettings>(() => new SiteTrackerSettings())));
                }
            }
        }

        /// <summary>
        /// The response body collects in the StringWriter. HttpRuntime.ProcessRequest can return
        /// before the pipeline finishes, so the method waits until EndOfRequest sets Done before
        /// reading the content type and the body.
        /// </summary>
        public string[] Process(string page, string query, string authorization)
        {
            var output = new StringWriter();
            var request = new WorkerRequest(page, query, output, authorization);
            HttpRuntime.ProcessRequest(request);
            request.Done.WaitOne();
            return new[] { request.ContentType, output.ToString() };
        }

        /// <summary>
        /// A null lease keeps the proxy held by Main alive for the process's lifetime. With the
        /// default remoting lease, the Host object would be collected after a few idle minutes and
        /// later calls would fail.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>
    /// Feeds a single request to HttpRuntime: the path, the query and the output writer go to the
    /// base class, and the Authorization header is added here.
    /// </summary>
    public class WorkerRequest : SimpleWorkerRequest
    {
        private readonly string _authorization;

        public WorkerRequest(string page, string query, TextWriter output, string authorization) : base(page, query, output)
        {
            _authorization = authorization;
            Done = new ManualResetEvent(false);
        }

        public ManualResetEvent Done { get; private set; }

        public string ContentType { get; private set; }

        public override string GetKnownRequestHeader(int index)
        {
            // Authorization is the only request header supplied; every other known header is left
            // to the base class.
            return index == HeaderAuthorization ? _authorization : base.GetKnownRequestHeader(index);
        }

        /// <summary>
        /// Every response header other than Content-Type is dropped. ContentType stays null when
        /// the page sends none.
        /// </summary>
        public override void SendKnownResponseHeader(int index, string value)
        {
            if (index == HeaderContentType)
            {
                ContentType = value;
            }
        }

        public override void EndOfRequest()
        {
            Done.Set();
        }
    }

    // Sign-in stand-in: the user is the request's HTTP Basic user name; without one the visitor is anonymous.
    public class BasicSignIn : IAuthenticationFilter
    {
        public void OnAuthentication(AuthenticationContext filterContext)
        {
            var header = filterContext.HttpContext.Request.Headers["Authorization"] ?? "";
            // Decodes the part after "Basic " and keeps the text before the first ':', so
            // "alice:secret" gives the user "alice". A header that is not valid base64 throws
            // FormatException.
            var name = header.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(':')[0] : "";
            // An empty name still makes a principal, and GetContactId maps it to the single id
            // shared by all anonymous visitors.
            filterContext.Principal = new GenericPrincipal(new GenericIdentity(name), new string[0]);
        }

        public void OnAuthenticationChallenge(AuthenticationChallengeContext filterContext)
        {
        }
    }

    // MVC looks for controllers in bin/*.dll only: the site's own controller lives in Example.exe.
    public class SiteControllerFactory : DefaultControllerFactory
    {
        protected override Type GetControllerType(RequestContext requestContext, string controllerName)
        {
            // Every other controller name, including the add-on's, goes to the default lookup.
            return controllerName == "Receipt" ? typeof(ReceiptController) : base.GetControllerType(requestContext, controllerName);
        }
    }

    // The site's order confirmation page, with the tracking script that the GA add-on renders from the request's interactions.
    public class ReceiptController : Controller
    {
        public ContentResult Index(string orderNumber)
        {
            // Only the signed-in customer's orders are searched. Another user's tracking number,
            // or an unknown one, gives null, and the tests show that a null order adds no
            // interaction.
            var order = OrderContext.Current.GetPurchaseOrders(PrincipalInfo.CurrentPrincipal.GetContactId()).FirstOrDefault(po => po.TrackingNumber == orderNumber);
            System.Web.HttpContext.Current.AddAnalyticsTransaction(order);
            var script = new StringBuilder();
            foreach (var interaction in HttpContext.GetInteractions())
            {
                // Each interaction becomes one gtag event line, with its arguments serialized as a
                // JSON object.
                script.AppendFormat("gtag('event', '{0}', {1});\n", interaction.Method, new JavaScriptSerializer().Serialize(interaction.Arguments));
            }
            foreach (var plugin in Host.PluginScripts)
            {
                script.Append(plugin.GetScript());
            }
            return Content(script.ToString(), "text/javascript");
        }
    }
}
