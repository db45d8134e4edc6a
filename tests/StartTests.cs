/*
 * Checks that running the initializer again on the database SiteTest has already built keeps a
 * single admin role and leaves the sample users, nodes and plan values at their counts.
 */
using System.Linq;
using PlanEvalWeb.Data.Data;
using Xunit;

namespace PlanEvalWeb.Tests
{
    public class StartTests : SiteTest
    {
        [Fact]
        public void MigrationsMakeTheSchemaAndSeedOneAdminRoleOverTwoRuns()
        {
            using (var db = new PlanEvalDbContext())
            {
                db.Database.Initialize(true);
                Assert.Equal(1, db.Roles.Count(r => r.Name == "admin"));
                Assert.Equal(2, db.Users.Count());
                Assert.Equal(8, db.Nodes.Count());
                Assert.Equal(39, db.PlanValues.Count());
            }
        }
    }
}
