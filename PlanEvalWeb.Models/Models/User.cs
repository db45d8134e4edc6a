using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;

namespace PlanEvalWeb.Models.Models
{
    public class User : IdentityUser
    {
        public async Task<ClaimsIdentity> GenerateUserIdentityAsync(UserManager<User> manager)
        {
            // Note the authenticationType must match the one defined in CookieAuthenticationOptions.AuthenticationType
            var userIdentity = await manager.CreateIdentityAsync(this, DefaultAuthenticationTypes.ApplicationCookie);
            return userIdentity;
        }

        /// <summary>
        /// Gets or sets the list of project permissions that the user has.  This list must not be null.
        /// </summary>
        public virtual ICollection<Permissions> Permissions { get; set; }
        /// <summary>
        /// Many-to-many with Group.Users.
        /// </summary>
        public virtual ICollection<Group> Groups { get; set; }
        [StringLength(16)]
        public string RegistrationToken { get; set; }
        [StringLength(150)]
        public string FullName { get; set; }
        /// <summary>
        /// Read-only with no setter, so Entity Framework maps no column for it.
        /// </summary>
        public string NameOrEmail
        {
            get
            {
                if (!string.IsNullOrEmpty(FullName))
                    return FullName;
                // Reached when FullName is null or empty; Email may itself be null, giving a null
                // name.
                return Email;
            }
        }
    }
}
