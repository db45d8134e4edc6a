// Stand-in for Owin, Microsoft.Owin and its cookie authentication on System.Web (not served here): objects made
// per request by registered factories and disposed when it ends, and a sign-in cookie holding an encrypted
// FormsAuthentication ticket that OwinHttpModule turns into a ClaimsPrincipal on each request.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Web;
using System.Web.Security;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Microsoft.Owin.Host.SystemWeb;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;

namespace Owin
{
    public interface IAppBuilder
    {
    }

    public class AppBuilder : IAppBuilder
    {
    }

    public static class AppBuilderExtensions
    {
        public static IAppBuilder CreatePerOwinContext<T>(this IAppBuilder app, Func<T> createCallback) where T : class, IDisposable
        {
            return app.CreatePerOwinContext<T>((options, context) => createCallback());
        }

        public static IAppBuilder CreatePerOwinContext<T>(this IAppBuilder app, Func<IdentityFactoryOptions<T>, IOwinContext, T> createCallback) where T : class, IDisposable
        {
            OwinContext.Factories[typeof(T).FullName] = context => createCallback(new IdentityFactoryOptions<T>(), context);
            return app;
        }

        public static IAppBuilder UseCookieAuthentication(this IAppBuilder app, CookieAuthenticationOptions options)
        {
            OwinHttpModule.Options = options;
            return app;
        }
    }
}

namespace Microsoft.Owin.Security
{
    public interface IAuthenticationManager
    {
        /// <summary>
        /// Only SignIn exists here; the library's interface also has SignOut and more.
        /// </summary>
        void SignIn(params ClaimsIdentity[] identities);
    }
}

namespace Microsoft.Owin.Security.Cookies
{
    public class CookieAuthenticationOptions
    {
        public string AuthenticationType { get; set; }
        public string LoginPath { get; set; }
    }
}

namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        IAuthenticationManager Authentication { get; }

        T Get<T>(string key);
    }

    public class OwinContext : IOwinContext, IAuthenticationManager, IDisposable
    {
        internal static readonly Dictionary<string, Func<IOwinContext, object>> Factories = new Dictionary<string, Func<IOwinContext, object>>();
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();
        private readonly HttpContextBase _httpContext;

        public OwinContext(HttpContextBase httpContext)
        {
            _httpContext = httpContext;
        }

        public IAuthenticationManager Authentication => this;

        /// <summary>
        /// Unlike OWIN, where CreatePerOwinContext middleware makes each object at the start of
        /// every request, an object here is made on its first Get.
        /// </summary>
        public T Get<T>(string key)
        {
            if (!_objects.TryGetValue(key, out var value) && Factories.TryGetValue(key, out var factory))
            {
                _objects[key] = value = factory(this);
            }
            return (T)value;
        }

        public void SignIn(params ClaimsIdentity[] identities)
        {
            // The library writes a data-protected ticket with sliding expiry and honors every
            // identity and isPersistent. Here only the first identity goes into a
            // FormsAuthentication ticket with a fixed 14-day end.
            var ticket = new FormsAuthenticationTicket(1, identities[0].Name, DateTime.Now, DateTime.Now.AddDays(14), false, identities[0].GetUserId());
            _httpContext.Response.Cookies.Add(new HttpCookie(OwinHttpModule.CookieName, FormsAuthentication.Encrypt(ticket)) { HttpOnly = true });
        }

        public void Dispose()
        {
            foreach (var disposable in _objects.Values.OfType<IDisposable>())
            {
                disposable.Dispose();
            }
        }
    }
}

namespace Microsoft.Owin.Host.SystemWeb
{
    /// <summary>
    /// Registered in Web.config under system.web/httpModules.
    /// </summary>
    public class OwinHttpModule : IHttpModule
    {
        internal const string CookieName = ".AspNet.ApplicationCookie";
        internal const string ContextKey = "owin.Context";
        internal static CookieAuthenticationOptions Options;

        public void Init(HttpApplication application)
        {
            application.AuthenticateRequest += (sender, e) => authenticate(application.Context);
            application.EndRequest += (sender, e) => endRequest(application.Context);
        }

        private static void authenticate(HttpContext context)
        {
            var cookie = context.Request.Cookies[CookieName];
            FormsAuthenticationTicket ticket = null;
            try
            {
                ticket = cookie == null ? null : FormsAuthentication.Decrypt(cookie.Value);
            }
            catch (Exception)
            {
                // A tampered or unreadable cookie leaves the request signed out.
            }
            context.User = new ClaimsPrincipal(ticket == null || ticket.Expired ? new ClaimsIdentity() : new ClaimsIdentity(new[] {
                new Claim(ClaimTypes.NameIdentifier, ticket.UserData),
                new Claim(ClaimTypes.Name, ticket.Name)
            }, Options.AuthenticationType));
        }

        private static void endRequest(HttpContext context)
        {
            (context.Items[ContextKey] as OwinContext)?.Dispose();
            if (context.Response.StatusCode == 401 && context.Request.Headers["X-Requested-With"] != "XMLHttpRequest")
            {
                context.Response.Redirect(Options.LoginPath + "?ReturnUrl=" + HttpUtility.UrlEncode(context.Request.RawUrl), false);
            }
        }

        public void Dispose()
        {
        }
    }
}

namespace System.Web
{
    public static class HttpContextBaseExtensions
    {
        public static IOwinContext GetOwinContext(this HttpContextBase context)
        {
            // The library throws when the request has no OWIN environment, but this stub makes a
            // new context instead.
            if (!(context.Items[OwinHttpModule.ContextKey] is IOwinContext owinContext))
            {
                context.Items[OwinHttpModule.ContextKey] = owinContext = new OwinContext(context);
            }
            return owinContext;
        }
    }
}
