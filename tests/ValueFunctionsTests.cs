/*
 * Tests ValueFunctionsController: checking and creating named value functions, fitting curves
 * through points, and saving functions as the plan weight of a value-function leaf, along with the
 * CurveFitting factory underneath. The function helper gives a two-point linear function whose id
 * is either the number of a stored function or a new name such as new1, which saving turns into a
 * stored function. Leaf node 7 in project 2 is the node used throughout, and in each fresh
 * database new functions get ids counting up from 1.
 */
using System.Collections.Generic;
using System.Linq;
using CurveFitting;
using PlanEvalWeb.Controllers;
using PlanEvalWeb.Data.Data;
using PlanEvalWeb.Models;
using PlanEvalWeb.Models.Models;
using Xunit;
using static PlanEvalWeb.Controllers.ValueFunctionsController;

namespace PlanEvalWeb.Tests
{
    public class ValueFunctionsTests : SiteTest
    {
        private ValueFunctionsController functions(string userId)
        {
            return Request(new ValueFunctionsController(), userId);
        }

        private static List<JsonPoint> points(params double[] xy)
        {
            // Pairs consecutive values: points(0, 0, 100, 1) gives (0,0) and (100,1). The integer
            // division drops an odd trailing value.
            return Enumerable.Range(0, xy.Length / 2).Select(i => new JsonPoint { x = xy[2 * i], y = xy[2 * i + 1] }).ToList();
        }

        private static ValueFunctionJsonModel function(string id)
        {
            // minX is left unset, and the listing reports it as 0.
            return new ValueFunctionJsonModel { id = id, name = "Linear", type = FunctionType.PiecewiseLinear, maxX = 100, points = points(0, 0, 100, 1) };
        }

        [Fact]
        public void UserValueFunctionsListsTheUsersFunctionsInTheProjectWithTheirPoints()
        {
            // The planner's saved function gets id 1, and the admin's function in the same project
            // must not appear in the planner's list.
            functions(Planner).SaveValueFunctions(7, new[] { function("new1") }, null, null);
            functions(Admin).CreateValueFunction(2, "Admin's");
            Assert.Equal("[{\"id\":\"1\",\"name\":\"Linear\",\"type\":1,\"minX\":0,\"maxX\":100,\"points\":[{\"x\":0,\"y\":0},{\"x\":100,\"y\":1}]}]",
                Json(functions(Planner).UserValueFunctions(2)));
            Assert.Equal("[]", Json(functions(Planner).UserValueFunctions(1)));
        }

        [Fact]
        public void CheckAndCreateAnswerTheirErrorCodes()
        {
            // A blank or null name gives code 4, a signed-out user 2 and an unknown project 3; a
            // free name gives 0 with no Id field.
            Assert.Equal("{\"ErrorCode\":4,\"Id\":-1}", Json(functions(Planner).CheckValueFunctionError(2, " ")));
            Assert.Equal("{\"ErrorCode\":4,\"Id\":-1}", Json(functions(Planner).CheckValueFunctionError(2, null)));
            Assert.Equal("{\"ErrorCode\":2,\"Id\":-1}", Json(functions(null).CheckValueFunctionError(2, "Visitors")));
            Assert.Equal("{\"ErrorCode\":3,\"Id\":-1}", Json(functions(Planner).CheckValueFunctionError(99, "Visitors")));
            Assert.Equal("{\"ErrorCode\":0}", Json(functions(Planner).CheckValueFunctionError(2, "Visitors")));
            Assert.Equal("{\"ErrorCode\":0,\"Id\":1}", Json(functions(Planner).CreateValueFunction(2, "Visitors")));
            // Names are compared after trimming, so " Visitors " clashes with the stored Visitors
            // and gives code 1.
            Assert.Equal("{\"ErrorCode\":1,\"Id\":-1}", Json(functions(Planner).CheckValueFunctionError(2, " Visitors ")));
            Assert.Equal("{\"ErrorCode\":1,\"Id\":-1}", Json(functions(Planner).CreateValueFunction(2, "Visitors")));
            // Names are unique per user only, so the admin can create Visitors too, which becomes
            // function 2.
            Assert.Equal("{\"ErrorCode\":0,\"Id\":2}", Json(functions(Admin).CreateValueFunction(2, "Visitors")));
        }

        [Fact]
        public void InterpolateGivesTheTrendLineAndThePlanValuesClampedToZeroOne()
        {
            var polynomial = JsonData(functions(Planner).Interpolate(7, "1", "f", FunctionType.Polynomial, 0, 100, points(0, 0, 50, 1, 100, 0.5)));
            // The polynomial through (0,0), (50,1) and (100,0.5) is y = 0.035x − 0.0003x², and the
            // trend line samples it at 101 points. At x = 25 that is 0.875 − 0.1875 = 0.6875.
            Assert.Equal(101, polynomial["trendLine"].Length);
            Assert.Equal(0.6875, (double)polynomial["trendLine"][25]["y"], 9);
            // Both fits agree with a first plan value of 40: 0.035·40 − 0.0003·1600 = 0.92 here,
            // and 20/30 = 2/3 on the linear fit below.
            Assert.Equal(0.92, (double)polynomial["yValues"][0]["yValue"], 9);
            Assert.Equal(1.0, (double)polynomial["yValues"][1]["yValue"], 9);
            var linear = JsonData(functions(Planner).Interpolate(7, "1", "f", FunctionType.PiecewiseLinear, 0, 100, points(20, 0, 50, 1, 80, 0.5)));
            // The linear trend line holds the range ends 0 and 100 plus the given points. The ends
            // are extrapolated and not clamped: slope 1/30 gives −2/3 at 0, and slope −1/60 gives
            // 0.5 − 20/60 = 1/6 at 100.
            Assert.Equal(new[] { 0.0, 20, 50, 80, 100 }, ((object[])linear["trendLine"]).Select(p => (double)((dynamic)p)["x"]));
            Assert.Equal(-2 / 3.0, (double)linear["trendLine"][0]["y"], 9);
            Assert.Equal(1 / 6.0, (double)linear["trendLine"][4]["y"], 9);
            Assert.Equal(2 / 3.0, (double)linear["yValues"][0]["yValue"], 9);
            // A single point, or a user without access to node 7, gets an empty JSON array.
            Assert.Equal("[]", Json(functions(Planner).Interpolate(7, "1", "f", FunctionType.Polynomial, 0, 100, points(0, 0))));
            Assert.Equal("[]", Json(functions(Admin).Interpolate(7, "1", "f", FunctionType.Polynomial, 0, 100, points(0, 0, 50, 1, 100, 0.5))));
        }

        [Fact]
        public void CurveFittingFunctionsGoThroughThePoints()
        {
            // Three points give the parabola y = x², so x = 3 gives 9, while two points give the
            // line y = 2x + 1, so x = 3 gives 7.
            var polynomial = CurveFitFunctionFactory.Create(FunctionType.Polynomial, new List<PointD> { new PointD(2, 4), new PointD(-1, 1), new PointD(0, 0) });
            Assert.Equal(9, polynomial.GetYValue(3), 9);
            Assert.Equal(7, CurveFitFunctionFactory.Create(FunctionType.Polynomial, new List<PointD> { new PointD(0, 1), new PointD(1, 3) }).GetYValue(3), 9);
            // The points are taken in x order, (0,0), (10,1), (20,0), and the ends are
            // extrapolated: x = −5 gives −0.5 and x = 30 gives −1.
            var linear = CurveFitFunctionFactory.Create(FunctionType.PiecewiseLinear, new List<PointD> { new PointD(10, 1), new PointD(0, 0), new PointD(20, 0) });
            Assert.Equal(new[] { -0.5, 0.5, 1, 0.5, -1 }, new[] { -5.0, 5, 10, 15, 30 }.Select(x => linear.GetYValue(x)));
        }

        [Fact]
        public void SaveValueFunctionsStoresTheSelectedFunctionAsThePlanWeightAndRemovesRemovedOnes()
        {
            // Both new functions are stored as ids 1 and 2, and selecting new2 makes it node 7's
            // plan weight.
            Assert.Equal("{\"Success\":true,\"Error\":\"\"}", Json(functions(Planner).SaveValueFunctions(7, new[] { function("new1"), function("new2") }, "new2", null)));
            using (var db = new PlanEvalDbContext())
            {
                var weight = db.PlanWeights.Include("ValueFunction").Single();
                // A value-function weight has no plan pair; each stored function has two points,
                // which gives four in total.
                Assert.True(weight.Plan1 == null && weight.Plan2 == null && weight.ValueFunction.Id == 2);
                Assert.Equal(4, db.ValueFunctionPoints.Count());
            }
            var page = (ProjectPageViewModel)((System.Web.Mvc.ViewResult)Request(new ProjectsController(), Planner).Projects(2)).Model;
            Assert.True(page.Nodes.Single(n => n.Id == 7).IsWeighted);
            // Function 1 is kept and selected while function 2 is listed for removal, so the
            // weight moves to function 1 and only that function remains.
            Assert.Equal("{\"Success\":true,\"Error\":\"\"}", Json(functions(Planner).SaveValueFunctions(7, new[] { function("1") }, "1", new[] { "2" })));
            using (var db = new PlanEvalDbContext())
            {
                Assert.Equal(1, db.PlanWeights.Include("ValueFunction").Single().ValueFunction.Id);
                Assert.Equal(new[] { 1 }, db.ValueFunctions.Select(f => f.Id));
            }
        }

        [Fact]
        public void SaveValueFunctionsRefusesUnknownNodesNodesWithoutPermissionAndOtherUsersFunctions()
        {
            // Unknown nodes and missing permission, including for a signed-out user, are refused
            // before the function lists are looked at.
            Assert.Equal("{\"Success\":false,\"Error\":\"Could not find node with id 99\"}", Json(functions(Planner).SaveValueFunctions(99, null, null, null)));
            Assert.Equal("{\"Success\":false,\"Error\":\"No permission to weight node Visitors\"}", Json(functions(Admin).SaveValueFunctions(7, null, null, null)));
            Assert.Equal("{\"Success\":false,\"Error\":\"No permission to weight node Visitors\"}", Json(functions(null).SaveValueFunctions(7, null, null, null)));
            functions(Admin).CreateValueFunction(2, "Admin's");
            Assert.Equal("{\"Success\":false,\"Error\":\"Value function with id 1 does not belong to this user\"}",
                Json(functions(Planner).SaveValueFunctions(7, new[] { function("1") }, null, null)));
            // The planner's request to remove the admin's function 1 leaves it in place.
            functions(Planner).SaveValueFunctions(7, null, null, new[] { "1" });
            using (var db = new PlanEvalDbContext())
            {
                Assert.Equal("Admin's", db.ValueFunctions.Single().Name);
            }
        }
    }
}
