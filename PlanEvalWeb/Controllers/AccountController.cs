/*
 * Shows and handles the sign-in form. The GET action only keeps returnUrl for the view. The POST
 * action rejects empty fields and checks the password through the per-request
 * ApplicationSignInManager taken from the OWIN context. On any failure it shows the form again
 * with a model error.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Microsoft.AspNet.Identity.Owin;

namespace PlanEvalWeb.Controllers {
    /// <summary>
    /// The sign-in page that [Authorize] actions send signed-out users to.
    /// </summary>
    public class AccountController : Controller {
        [HttpGet]
        public ActionResult Login(string returnUrl) {
            ViewBag.ReturnUrl = returnUrl;
            return View();
        }

        [HttpPost]
        public ActionResult Login(string userName, string password, string returnUrl) {
            ViewBag.ReturnUrl = returnUrl;
            if(String.IsNullOrEmpty(userName) || String.IsNullOrEmpty(password)) {
                ModelState.AddModelError("", "Enter your user name and password.");
                return View();
            }
            var signInManager = HttpContext.GetOwinContext().Get<ApplicationSignInManager>();
            if(signInManager.PasswordSignIn(userName, password, false, false) != SignInStatus.Success) {
                ModelState.AddModelError("", "Invalid user name or password.");
                return View();
            }
            // Only a local returnUrl is followed; a null, empty or other-host value lands on the
            // projects list instead.
            return Url.IsLocalUrl(returnUrl) ? (ActionResult)Redirect(returnUrl) : RedirectToAction("Projects", "Projects");
        }
    }
}
