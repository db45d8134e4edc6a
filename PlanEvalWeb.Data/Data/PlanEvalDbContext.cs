/*
 * Entity Framework context that joins the ASP.NET Identity tables for User with the application's
 * own entity sets. It also gives PlanValue a three-part key instead of a single column.
 */
namespace PlanEvalWeb.Data.Data
{
    using Microsoft.AspNet.Identity.EntityFramework;
    using PlanEvalWeb.Models.Models;
    using System.Data.Entity;

    public class PlanEvalDbContext : IdentityDbContext<User>, System.IDisposable
    {
        /// <summary>
        /// HeurekaDb is looked up first as a connection string name, and otherwise used as the
        /// database name.
        /// </summary>
        public PlanEvalDbContext()
            : base("HeurekaDb")
        {
        }

        public PlanEvalDbContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        public static PlanEvalDbContext Create()
        {
            return new PlanEvalDbContext();
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The base call must stay: it maps the Identity user, role, claim and login tables,
            // which fail model validation without their keys.
            base.OnModelCreating(modelBuilder);
            // Allows one row per plan, node and period, so saving a second row with the same three
            // values breaks the key.
            modelBuilder.Entity<PlanValue>().HasKey(t => new { t.PlanId, t.NodeId, t.Period });
        }

        public DbSet<Group> Groups { get; set; }

        public DbSet<Project> Projects { get; set; }

        public DbSet<RegistrationToken> RegistrationTokens { get; set; }

        public DbSet<Node> Nodes { get; set; }

        public DbSet<Permissions> Permissions { get; set; }

        public DbSet<NodeWeight> NodeWeights { get; set; }

        public DbSet<PlanWeight> PlanWeights { get; set; }

        public DbSet<PlanValue> PlanValues { get; set; }

        public DbSet<Plan> Plans { get; set; }

        public DbSet<Image> Images { get; set; }

        public DbSet<ValueFunction> ValueFunctions { get; set; }

        public DbSet<ValueFunctionPoint> ValueFunctionPoints { get; set; }
    }
}
