/*
 * Exercises sign-in and file upload against the sample database that SiteTest rebuilds for each
 * test. Every controller here comes from SiteTest.Request with no signed-in user, so the only
 * credentials in play are the ones passed to Login or sent with the upload. Uploaded files are
 * then looked for under Folder, the per-test temporary directory that Request also maps as the
 * site root.
 */
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using Moq;
using PlanEvalWeb.Controllers;
using Xunit;

namespace PlanEvalWeb.Tests
{
    public class AccountAndUploadTests : SiteTest
    {
        /// <summary>
        /// Runs UploadController.Index and hands back the response status through status. The
        /// mocked response starts at 200, so status is 200 unless the controller sets another code.
        /// </summary>
        private ActionResult upload(string email, string password, HttpFileCollectionBase files, out int status)
        {
            // Email and Password go in as request headers, since Request takes headers, body and
            // files but no form fields.
            var controller = Request(new UploadController(), null, new NameValueCollection { { "Email", email }, { "Password", password } }, files: files);
            var result = controller.Index();
            status = controller.Response.StatusCode;
            return result;
        }

        /// <summary>
        /// Builds a one-file collection whose stream holds exactly the three bytes that the admin
        /// test later reads back from disk.
        /// </summary>
        private static HttpFileCollectionBase picture()
        {
            var file = Mock.Of<HttpPostedFileBase>(f => f.FileName == "forest.png" && f.ContentLength == 3 && f.InputStream == new MemoryStream(new byte[] { 1, 2, 3 }));
            return Mock.Of<HttpFileCollectionBase>(c => c.Count == 1 && c[0] == file);
        }

        [Fact]
        public void LoginIssuesTheCookieOnlyForTheRightPassword()
        {
            var account = Request(new AccountController(), null);
            // A correct login with no return URL redirects to the Projects action.
            Assert.Equal("Projects", ((RedirectToRouteResult)account.Login("planner@planeval.local", "Planner-2026", null)).RouteValues["action"]);
            // The sign-in cookie holds a FormsAuthentication ticket whose UserData is the
            // signed-in user's id.
            Assert.Equal(Planner, FormsAuthentication.Decrypt(account.Response.Cookies[".AspNet.ApplicationCookie"].Value).UserData);
            // When a return URL is given, a correct login redirects there instead.
            var back = Request(new AccountController(), null).Login("planner@planeval.local", "Planner-2026", "/Projects/EditNode/1");
            Assert.Equal("/Projects/EditNode/1", ((RedirectResult)back).Url);
            // The four refused cases are another account's password, an unknown email, an empty
            // email and a null password.
            foreach (var wrong in new[] { new[] { "planner@planeval.local", "Admin-2026" }, new[] { "nobody@planeval.local", "Planner-2026" }, new[] { "", "Planner-2026" }, new[] { "planner@planeval.local", null } })
            {
                var refused = Request(new AccountController(), null);
                Assert.IsType<ViewResult>(refused.Login(wrong[0], wrong[1], null));
                Assert.False(refused.ModelState.IsValid);
                Assert.Empty(refused.Response.Cookies);
            }
        }

        [Fact]
        public void AnAdminsUploadIsStoredUnderANewName()
        {
            var name = ((ContentResult)upload("admin@planeval.local", "Admin-2026", picture(), out var status)).Content;
            Assert.Equal(200, status);
            // The stored name is 32 lowercase hex digits plus the .png extension, so the client's
            // file name is not kept.
            Assert.Matches("^[0-9a-f]{32}\\.png$", name);
            // Exactly one file with that name exists anywhere under Folder, and it holds the
            // uploaded bytes.
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Directory.GetFiles(Folder, name, SearchOption.AllDirectories).Single()));
        }

        [Fact]
        public void UploadRefusesWrongPasswordsAndNonAdminsAndFailsWithoutAFile()
        {
            upload("admin@planeval.local", "Planner-2026", picture(), out var status);
            Assert.Equal(403, status);
            upload("planner@planeval.local", "Planner-2026", picture(), out status);
            Assert.Equal(403, status);
            upload("admin@planeval.local", "Admin-2026", null, out status);
            Assert.Equal(500, status);
            // None of the three refused or failed attempts left a .png on disk.
            Assert.Empty(Directory.GetFiles(Folder, "*.png", SearchOption.AllDirectories));
        }
    }
}
