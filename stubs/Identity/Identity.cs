// Stand-in for Microsoft.AspNet.Identity and Microsoft.AspNet.Identity.Owin (not served here): users found in
// the context, passwords checked against a salted PBKDF2 hash, claims identities, and password sign-in.
using System;
using System.Data.Entity;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.Owin;
using Microsoft.Owin.Security;

namespace Microsoft.AspNet.Identity
{
    public static class DefaultAuthenticationTypes
    {
        public const string ApplicationCookie = "ApplicationCookie";
    }

    public static class IdentityExtensions
    {
        public static string GetUserId(this IIdentity identity)
        {
            return (identity as ClaimsIdentity)?.FindFirst(ClaimTypes.NameIdentifier)?.Value;
        }
    }

    public class UserManager<TUser> : IDisposable where TUser : IdentityUser
    {
        private readonly DbContext _context;

        public UserManager(DbContext context)
        {
            _context = context;
        }

        public TUser FindByName(string userName)
        {
            return _context.Set<TUser>().FirstOrDefault(u => u.UserName == userName);
        }

        public bool IsInRole(string userId, string roleName)
        {
            return _context.Set<IdentityRole>().Any(r => r.Name == roleName && r.Users.Any(u => u.UserId == userId));
        }

        /// <summary>
        /// PasswordHash is Base64 of a 16-byte salt followed by the 32-byte PBKDF2 (HMAC-SHA1, 10000 rounds) key.
        /// </summary>
        public bool CheckPassword(TUser user, string password)
        {
            // Library hashes carry a leading format byte, 49 bytes in all, and use 1000 rounds, so
            // they fail this check.
            var stored = user.PasswordHash == null ? new byte[0] : Convert.FromBase64String(user.PasswordHash);
            if (stored.Length != 48 || password == null)
            {
                return false;
            }
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, stored.Take(16).ToArray(), 10000))
            {
                return pbkdf2.GetBytes(32).SequenceEqual(stored.Skip(16));
            }
        }

        public Task<ClaimsIdentity> CreateIdentityAsync(TUser user, string authenticationType)
        {
            // Only the id and name claims are made, unlike the library, whose identity also holds
            // an identity-provider claim and role claims.
            return Task.FromResult(new ClaimsIdentity(new[] {
                new Claim(ClaimTypes.NameIdentifier, user.Id),
                new Claim(ClaimTypes.Name, user.UserName)
            }, authenticationType));
        }

        public void Dispose()
        {
        }
    }
}

namespace Microsoft.AspNet.Identity.Owin
{
    public enum SignInStatus
    {
        Success,
        Failure
    }

    public class IdentityFactoryOptions<T>
    {
    }

    public static class OwinContextExtensions
    {
        public static T Get<T>(this IOwinContext context)
        {
            return context.Get<T>(typeof(T).FullName);
        }
    }

    public class SignInManager<TUser, TKey> : IDisposable where TUser : IdentityUser
    {
        public SignInManager(UserManager<TUser> userManager, IAuthenticationManager authenticationManager)
        {
            UserManager = userManager;
            AuthenticationManager = authenticationManager;
        }

        public UserManager<TUser> UserManager { get; private set; }

        public IAuthenticationManager AuthenticationManager { get; private set; }

        public virtual Task<ClaimsIdentity> CreateUserIdentityAsync(TUser user)
        {
            return UserManager.CreateIdentityAsync(user, DefaultAuthenticationTypes.ApplicationCookie);
        }

        /// <summary>
        /// isPersistent and shouldLockout are ignored, and only Success or Failure comes back,
        /// unlike the library, which also returns LockedOut and RequiresVerification.
        /// </summary>
        public SignInStatus PasswordSignIn(string userName, string password, bool isPersistent, bool shouldLockout)
        {
            var user = userName == null ? null : UserManager.FindByName(userName);
            if (user == null || !UserManager.CheckPassword(user, password))
            {
                return SignInStatus.Failure;
            }
            AuthenticationManager.SignIn(CreateUserIdentityAsync(user).Result);
            return SignInStatus.Success;
        }

        public void Dispose()
        {
        }
    }
}
