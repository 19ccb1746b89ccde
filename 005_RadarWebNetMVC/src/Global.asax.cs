/*
 * Starts the web application: registers areas, hooks assembly loading to the product's
 * installation directory, then registers filters and routes. The installation path is read once
 * from the local machine registry into a static field that the resolve handler uses for every
 * later lookup, so it is set before the handler is attached.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.IO;
using System.Reflection;
using ELDETEC.Radar;
using System.Reflection.Emit;

namespace RadarWebNetMVC
{
    public class MvcApplication : System.Web.HttpApplication
    {
        private static string pathInstalacaoRadar;

        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
        }

        /// <summary>
        /// Order matters: the default route only serves controllers in RadarWebNetMVC.Controllers,
        /// and the catch-all, registered last, sends any unmatched URL to the Login Index action of
        /// the PortalEmpregado area; the area data token makes that request resolve inside the
        /// area.
        /// </summary>
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            routes.MapRoute(
                "Default", // Route name
                "{controller}/{action}/{id}", // URL with parameters
                new { controller = "Home", action = "Index", id = UrlParameter.Optional }, // Parameter defaults
                new string[] { "RadarWebNetMVC.Controllers" }
            );

            routes.MapRoute(
                "NotFound", // Route name
                "{*url}", // URL with parameters
                new { controller = "Login", action = "Index", area = "PortalEmpregado" } // Parameter defaults
            ).DataTokens["area"] = "PortalEmpregado";
        }

        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();
            ResolveWKAssemblies();
            RegisterGlobalFilters(GlobalFilters.Filters);
            RegisterRoutes(RouteTable.Routes);
        }

        private static void ResolveWKAssemblies()
        {
            using (Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ELDETEC Sistemas\Radar Empresarial"))
            {
                // Startup needs this registry key and its Path value to exist.
                pathInstalacaoRadar = registryKey.GetValue("Path").ToString();
            }
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        /// <summary>
        /// A full display name is reduced to its simple name, so version and culture are ignored;
        /// any exception becomes null so the runtime reports the load failure itself.
        /// </summary>
        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                AssemblyName an = new AssemblyName(args.Name);
                return LoadAssemblyRadar(an.Name);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null when no DLL of that name is in the installation directory, leaving other
        /// resolvers or the default failure to handle it.
        /// </summary>
        private static Assembly LoadAssemblyRadar(string assemblyName)
        {
            string assemblyFullname = Path.Combine(pathInstalacaoRadar, assemblyName + ".dll");
            if (!File.Exists(assemblyFullname))
                return null;
            return Assembly.LoadFrom(assemblyFullname);
        }
    }
}
