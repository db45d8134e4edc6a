using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data.Entity;
using System.IO;
using System.Security.Claims;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Script.Serialization;
using Moq;
using Owin;
using PlanEvalWeb.Data.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PlanEvalWeb.Tests
{
    /// <summary>
    /// Each test runs on a fresh database made by the automatic migrations and filled with stubs/sample-data.sql,
    /// the site's sample data: the planner reaches project 1 (AHP; nodes 1-5, plans 1-3) through their own
    /// Permissions and project 2 (DirectPoint objectives, ValueFunction plans; nodes 6-8, plans 4-5) through a group.
    /// The admin has no project.
    /// </summary>
    public abstract class SiteTest : IDisposable
    {
        protected const string Planner = "u-planner", Admin = "u-admin";
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "planeval-test-" + Guid.NewGuid().ToString("N"));

        static SiteTest()
        {
            // As the ASP.NET host does; Mono's FormsAuthentication, behind the sign-in cookie, reads it.
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            new Startup().Configuration(new AppBuilder());
        }

        protected SiteTest()
        {
            Directory.CreateDirectory(Folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", Folder);
            using (var db = new PlanEvalDbContext())
            {
                db.Database.Initialize(true);
                db.Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction,
                    File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-data.sql")));
            }
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Gives the controller a request from the user (null: signed out) with these headers, body and files.
        /// </summary>
        protected T Request<T>(T controller, string userId, NameValueCollection headers = null, string body = null, HttpFileCollectionBase files = null) where T : Controller
        {
            var http = new Mock<HttpContextBase> { DefaultValue = DefaultValue.Mock };
            http.Setup(h => h.User).Returns(new ClaimsPrincipal(userId == null ? new ClaimsIdentity()
                : new ClaimsIdentity(new[] { new Claim(ClaimTypes.NameIdentifier, userId) }, "ApplicationCookie")));
            http.Setup(h => h.Items).Returns(new Hashtable());
            http.Setup(h => h.Request.Headers).Returns(headers ?? new NameValueCollection());
            var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(body ?? ""));
            // MVC has read a JSON body before the action's binder runs.
            stream.Seek(0, SeekOrigin.End);
            http.Setup(h => h.Request.InputStream).Returns(stream);
            if (files != null)
            {
                http.Setup(h => h.Request.Files).Returns(files);
            }
            http.Setup(h => h.Server.MapPath("~")).Returns(Folder + "/");
            http.Setup(h => h.Response.Cookies).Returns(new HttpCookieCollection());
            Mock.Get(http.Object.Response).SetupProperty(r => r.StatusCode, 200);
            controller.ControllerContext = new ControllerContext(http.Object, new RouteData(), controller);
            controller.Url = new UrlHelper(new RequestContext(http.Object, new RouteData()));
            return controller;
        }

        protected static string Json(ActionResult result)
        {
            return new JavaScriptSerializer().Serialize(((JsonResult)result).Data);
        }

        protected static dynamic JsonData(ActionResult result)
        {
            return new JavaScriptSerializer().DeserializeObject(Json(result));
        }
    }
}
