// Stand-in for Episerver CMS (EPiServer.Framework and EPiServer.CMS.Core), a closed package of the maker
// that no registry serves: only the members that the add-on and the example site call.
using System;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Web;
using EPiServer.ServiceLocation;

namespace EPiServer.Framework
{
    [AttributeUsage(AttributeTargets.Class)]
    public class InitializableModuleAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ModuleDependencyAttribute : Attribute
    {
        /// <summary>
        /// The dependency is ignored here, so modules run in the order GetTypes lists them. In
        /// Episerver, a module initializes only after the modules it depends on.
        /// </summary>
        public ModuleDependencyAttribute(Type dependency)
        {
        }
    }
}

namespace EPiServer.Framework.Initialization
{
    public class FrameworkInitialization
    {
    }

    public class InitializationEngine
    {
        public void Initialize(params Assembly[] assemblies)
        {
            var modules = assemblies.SelectMany(a => a.GetTypes())
                .Where(t => t.IsDefined(typeof(InitializableModuleAttribute), false))
                .Select(t => (IConfigurableModule)Activator.CreateInstance(t))
                .ToList();
            var services = new ServiceConfigurationContext();
            foreach (var module in modules)
            {
                module.ConfigureContainer(services);
            }
            foreach (var module in modules)
            {
                module.Initialize(this);
            }
        }
    }
}

namespace EPiServer.ServiceLocation
{
    public delegate T Factory<T>();

    public interface IConfigurableModule
    {
        void ConfigureContainer(ServiceConfigurationContext context);

        void Initialize(EPiServer.Framework.Initialization.InitializationEngine context);

        void Uninitialize(EPiServer.Framework.Initialization.InitializationEngine context);
    }

    public class ServiceConfigurationContext
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceConfigurationAttribute : Attribute
    {
        public ServiceConfigurationAttribute(Type serviceType)
        {
            ServiceType = serviceType;
        }

        public Type ServiceType { get; private set; }
    }
}

namespace EPiServer.Logging
{
    public interface ILogger
    {
        void Debug(string format, params object[] args);

        void Information(string message);
    }

    public static class LogManager
    {
        public static ILogger GetLogger()
        {
            return new StandardErrorLogger();
        }

        private class StandardErrorLogger : ILogger
        {
            public void Debug(string format, params object[] args)
            {
                Console.Error.WriteLine("DEBUG " + string.Format(format, args));
            }

            public void Information(string message)
            {
                Console.Error.WriteLine("INFO " + message);
            }
        }
    }
}

namespace EPiServer.Security
{
    public static class PrincipalInfo
    {
        public static IPrincipal CurrentPrincipal
        {
            get { return HttpContext.Current != null ? HttpContext.Current.User : Thread.CurrentPrincipal; }
        }
    }
}

namespace EPiServer.Core
{
    public class ContentReference
    {
    }
}

namespace EPiServer.Web
{
    public class SiteDefinition
    {
        public static SiteDefinition Current { get; set; }

        public string Name { get; set; }
    }
}
