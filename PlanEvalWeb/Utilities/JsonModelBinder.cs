using System.IO;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace PlanEvalWeb.Utilities {
    /// <summary>
    /// Reads the whole request body as JSON into T.
    /// </summary>
    public class JsonModelBinder<T> : IModelBinder {
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext) {
            var body = controllerContext.HttpContext.Request.InputStream;
            // For application/json requests MVC's JsonValueProviderFactory has read the body already.
            body.Position = 0;
            return new JavaScriptSerializer().Deserialize<T>(new StreamReader(body).ReadToEnd());
        }
    }
}
