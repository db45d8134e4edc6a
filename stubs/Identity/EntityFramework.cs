// Stand-in for Microsoft.AspNet.Identity.EntityFramework (not served here): the user, role and user-role
// entities and the context that maps their tables.
using System;
using System.Collections.Generic;
using System.Data.Entity;

namespace Microsoft.AspNet.Identity.EntityFramework
{
    /// <summary>
    /// Unlike the library's IdentityUser, this has no security stamp, lockout, claims or logins
    /// fields. The context maps only the user, role and user-role tables.
    /// </summary>
    public class IdentityUser
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string UserName { get; set; }
        public string Email { get; set; }
        public string PasswordHash { get; set; }
        public virtual ICollection<IdentityUserRole> Roles { get; set; }
    }

    public class IdentityRole
    {
        public IdentityRole()
        {
        }

        public IdentityRole(string name)
        {
            Name = name;
        }

        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string Name { get; set; }
        public virtual ICollection<IdentityUserRole> Users { get; set; }
    }

    public class IdentityUserRole
    {
        public string UserId { get; set; }
        public string RoleId { get; set; }
    }

    public class IdentityDbContext<TUser> : DbContext where TUser : IdentityUser
    {
        public IdentityDbContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        public virtual IDbSet<TUser> Users { get; set; }

        public virtual IDbSet<IdentityRole> Roles { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<TUser>().ToTable("AspNetUsers").HasMany(u => u.Roles).WithRequired().HasForeignKey(r => r.UserId);
            modelBuilder.Entity<IdentityRole>().ToTable("AspNetRoles").HasMany(r => r.Users).WithRequired().HasForeignKey(r => r.RoleId);
            modelBuilder.Entity<IdentityUserRole>().ToTable("AspNetUserRoles").HasKey(r => new { r.UserId, r.RoleId });
        }
    }
}
