/*
 * Maps the default route, which sends an empty path to the Projects action of the Projects
 * controller, then runs Startup.Configuration once on a new AppBuilder.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Owin;

namespace PlanEvalWeb {
    public class MvcApplication : HttpApplication {
        protected void Application_Start() {
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}",
                new { controller = "Projects", action = "Projects", id = UrlParameter.Optional });
            new Startup().Configuration(new AppBuilder());
        }
    }
}
