/*
 * Migration settings for PlanEvalDbContext: schema changes apply automatically, even ones that
 * drop data. Each seed run makes sure an admin role exists.
 */
namespace PlanEvalWeb.Data.Migrations
{
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    using System.Linq;

    using PlanEvalWeb.Data.Data;

    internal sealed class Configuration : DbMigrationsConfiguration<PlanEvalDbContext>
    {
        public Configuration()
        {
            this.AutomaticMigrationsEnabled = true;
            this.AutomaticMigrationDataLossAllowed = true;
        }

        protected override void Seed(PlanEvalDbContext context)
        {
            // Checked first so that repeated Seed runs never add a second admin role.
            if (!context.Roles.Any(r => r.Name == "admin"))
            {
                context.Roles.Add(new Microsoft.AspNet.Identity.EntityFramework.IdentityRole("admin"));
            }

            context.SaveChanges();
        }
    }
}
