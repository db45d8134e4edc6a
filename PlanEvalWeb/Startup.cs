/*
 * Configures OWIN at application start. It registers per-request factories for the database
 * context, the user manager and the sign-in manager, and turns on cookie sign-in, which sends
 * signed-out users to /Account/Login. Each factory reads the product of the one before it from the
 * OWIN context. So the context must be registered before the user manager, and the user manager
 * before the sign-in manager.
 */
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;
using Owin;
using PlanEvalWeb.Data.Data;
using PlanEvalWeb.Models.Models;

namespace PlanEvalWeb {
    public class Startup {
        public void Configuration(IAppBuilder app) {
            // One context, user manager and sign-in manager per request.
            app.CreatePerOwinContext(PlanEvalDbContext.Create);
            app.CreatePerOwinContext<ApplicationUserManager>(ApplicationUserManager.Create);
            app.CreatePerOwinContext<ApplicationSignInManager>(ApplicationSignInManager.Create);
            app.UseCookieAuthentication(new CookieAuthenticationOptions {
                AuthenticationType = DefaultAuthenticationTypes.ApplicationCookie,
                LoginPath = "/Account/Login"
            });
        }
    }

    public class ApplicationUserManager : UserManager<User> {
        public ApplicationUserManager(PlanEvalDbContext context) : base(context) {
        }

        public static ApplicationUserManager Create(IdentityFactoryOptions<ApplicationUserManager> options, IOwinContext context) {
            return new ApplicationUserManager(context.Get<PlanEvalDbContext>());
        }
    }

    public class ApplicationSignInManager : SignInManager<User, string> {
        public ApplicationSignInManager(ApplicationUserManager userManager, IAuthenticationManager authenticationManager)
            : base(userManager, authenticationManager) {
        }

        /// <summary>
        /// Delegates building the sign-in identity to User.GenerateUserIdentityAsync with this
        /// manager's UserManager, in place of the base class's default.
        /// </summary>
        public override Task<ClaimsIdentity> CreateUserIdentityAsync(User user) {
            return user.GenerateUserIdentityAsync(UserManager);
        }

        public static ApplicationSignInManager Create(IdentityFactoryOptions<ApplicationSignInManager> options, IOwinContext context) {
            return new ApplicationSignInManager(context.Get<ApplicationUserManager>(), context.Authentication);
        }
    }
}
