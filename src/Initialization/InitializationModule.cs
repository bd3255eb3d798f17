/*
 * At startup, after the framework's own initialization, registers the MVC route that serves order
 * transactions for tracking. The other module hooks do nothing.
 */
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using EPiServer.Logging;
using System.Web.Mvc;
using System.Web.Routing;

namespace EPiServer.GoogleAnalytics.Commerce
{
    [InitializableModule]
    [ModuleDependency(typeof(FrameworkInitialization))]
    public class InitializationModule : IConfigurableModule
    {
        private readonly ILogger _logger = LogManager.GetLogger();

        public void Initialize(InitializationEngine context)
        {
            _logger.Information("Google Analytics for Commerce Initialize");
            // A URL such as CommerceTracking/GetOrderTransaction/ABC123 reaches
            // CommerceTrackingController.GetOrderTransaction with orderNumber bound to ABC123. The
            // route is mapped once here, so it is in place for every request after startup.
            RouteTable.Routes.MapRoute("CommerceTracking", "CommerceTracking/GetOrderTransaction/{orderNumber}",
                new
                {
                    controller = "CommerceTracking",
                    action = "GetOrderTransaction",
                    id = ""
                });
        }
        
        public void ConfigureContainer(ServiceConfigurationContext context) { }

        public void Preload(string[] parameters) { }
 
        public void Uninitialize(InitializationEngine context) { }
    }
}
