using System.Web;
using System.Web.Mvc;

namespace PlanEvalWeb.Utilities {
    /// <summary>
    /// Makes the responses of the actions it marks uncacheable.
    /// </summary>
    public class NoCacheAttribute : ActionFilterAttribute {
        public override void OnResultExecuting(ResultExecutingContext filterContext) {
            filterContext.HttpContext.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            filterContext.HttpContext.Response.Cache.SetNoStore();
            base.OnResultExecuting(filterContext);
        }
    }
}
