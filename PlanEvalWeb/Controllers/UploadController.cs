/*
 * Accepts an image upload from an administrator whose credentials arrive in the Email and Password
 * request headers. It stores the first posted file under the site's project-images folder with a
 * random name and returns that name as plain text.
 */
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using PlanEvalWeb.Models;
using PlanEvalWeb.Models.Models;
using System;
using System.IO;
using System.Web;
using System.Web.Mvc;

namespace PlanEvalWeb.Controllers
{
    public class UploadController : ControllerBase
    {
		private ApplicationSignInManager _signInManager;
		public ApplicationSignInManager SignInManager
		{
			get
			{
				// Falls back to the manager held in the OWIN context when none was assigned; the
				// fallback is not cached in the field.
				return _signInManager ?? HttpContext.GetOwinContext().Get<ApplicationSignInManager>();
			}
			private set
			{
				_signInManager = value;
			}
		}

		[HttpPost]
		[AllowAnonymous]
		public ActionResult Index()
		{
			var email = Request.Headers.Get("Email");
			var password = Request.Headers.Get("Password");
			// The Email header serves as the user name, without persistence or lockout; any status
			// other than Success, such as lockout or a required verification, yields 403.
			if (SignInManager.PasswordSignIn(email, password, false, false) != SignInStatus.Success)
			{
				Response.StatusCode = 403;
				return new EmptyResult();
			}
			User user = SignInManager.UserManager.FindByName(email);
			if (!SignInManager.UserManager.IsInRole(user.Id, "admin"))
			{
				Response.StatusCode = 403;
				return new EmptyResult();
			}
			// Creates the folder if absent and otherwise returns the existing one.
			DirectoryInfo imgDir = Directory.CreateDirectory($@"{Server.MapPath("~")}\project-images");
			if (Request.Files.Count > 0 && Request.Files[0] != null && Request.Files[0].ContentLength > 0)
			{
				HttpPostedFileBase blob = Request.Files[0];
				string ext = Path.GetExtension(blob.FileName);
				// The name is the GUID's 32 lowercase hex digits plus at most four characters of
				// the extension including its dot, so ".png" is kept whole while longer extensions
				// are cut to their first four characters.
				string newName = Guid.NewGuid().ToString().Replace("-", string.Empty).ToLower() + (ext == null ? string.Empty : ext.Substring(0, Math.Min(4, ext.Length)));
				using (FileStream newFile = System.IO.File.Create(Path.Combine(imgDir.FullName, newName)))
				{
					// Rewinds the upload stream so the copy starts at its first byte.
					blob.InputStream.Seek(0, SeekOrigin.Begin);
					blob.InputStream.CopyTo(newFile);
				}
				Response.StatusCode = 200;
				return Content(newName);
			}
			// Reached when no non-empty file was posted.
			Response.StatusCode = 500;
			return new EmptyResult();
		}
	}
}
