/*
 * Drives ProjectsController against the sample data: it lists a user's projects and nodes, shows
 * the weight pairs of a node, saves weights, and serves plan values and tables. Every call builds
 * a new controller through projects, so each step is a fresh request. State carries from step to
 * step only through the database, which SiteTest rebuilds for each test. Results are compared as
 * compact strings built by pairs, refused and SiteTest.Json.
 */
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using PlanEvalWeb.Controllers;
using PlanEvalWeb.Data.Data;
using PlanEvalWeb.Models;
using PlanEvalWeb.Utilities;
using Xunit;

namespace PlanEvalWeb.Tests
{
    public class ProjectsTests : SiteTest
    {
        /// <summary>
        /// SaveWeights' success answer as SiteTest.Json serializes it; refused builds the failure
        /// answer with the same field order.
        /// </summary>
        private const string Saved = "{\"success\":true,\"message\":\"\"}";

        /// <summary>
        /// With ajax set, the request carries the X-Requested-With header that makes Projects
        /// answer with _NodesPartial instead of the full page.
        /// </summary>
        private ProjectsController projects(string userId, bool ajax = false, string body = null)
        {
            return Request(new ProjectsController(), userId, ajax ? new NameValueCollection { { "X-Requested-With", "XMLHttpRequest" } } : null, body);
        }

        /// <summary>
        /// With the default id of -1 the page lists projects but has no Nodes.
        /// </summary>
        private ProjectPageViewModel page(string userId, int id = -1)
        {
            return (ProjectPageViewModel)((ViewResult)projects(userId).Projects(id)).Model;
        }

        private NodeWeightsViewModel editNode(int id, int index = 0)
        {
            return (NodeWeightsViewModel)((ViewResult)projects(Planner).EditNode(id, index)).Model;
        }

        /// <summary>
        /// Renders each weight as Node1.Id-Node2.Id:Weight, separated by spaces. For example, node
        /// 1 gives 2-5:4, and node 6 gives self pairs such as 7-7:0.
        /// </summary>
        private static string pairs(NodeWeightsViewModel model)
        {
            return string.Join(" ", model.NodesWeights.Select(w => w.Node1.Id + "-" + w.Node2.Id + ":" + w.Weight));
        }

        /// <summary>
        /// Posts the JSON body to SaveWeights through its model binder.
        /// </summary>
        private string save(string userId, string json)
        {
            var controller = projects(userId, body: json);
            // SiteTest.Request leaves the body stream positioned at its end, so the binder has to
            // read the body from there.
            var data = new JsonModelBinder<WeightJsonModel[]>().BindModel(controller.ControllerContext, null);
            return Json(controller.SaveWeights((WeightJsonModel[])data));
        }

        private static string refused(string message)
        {
            return "{\"success\":false,\"message\":\"" + message + "\"}";
        }

        /// <summary>
        /// Reads IsWeighted from a freshly requested Projects page, so it reflects what was stored
        /// rather than what save returned.
        /// </summary>
        private bool isWeighted(int projectId, int nodeId)
        {
            return page(Planner, projectId).Nodes.Single(n => n.Id == nodeId).IsWeighted;
        }

        [Fact]
        public void ProjectsPageListsTheUsersProjectsFromBothPermissionSourcesWithNodesToWeight()
        {
            var selected = page(Planner, 1);
            // Entries are id:NumWeightableNodes:Selected. Project 1 is reached through the
            // planner's own permissions and project 2 through a group, and only the requested
            // project is selected.
            Assert.Equal(new[] { "1:5:True", "2:3:False" }, selected.Projects.Select(p => p.Id + ":" + p.NumWeightableNodes + ":" + p.Selected));
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, selected.Nodes.Select(n => n.Id));
            Assert.Null(page(Planner).Nodes);
            // An AJAX request answers with the nodes partial, whose model is just the project's
            // node list.
            var partial = (PartialViewResult)projects(Planner, ajax: true).Projects(2);
            Assert.Equal("_NodesPartial", partial.ViewName);
            Assert.Equal(new[] { 6, 7, 8 }, ((System.Collections.Generic.IEnumerable<NodeViewModel>)partial.Model).Select(n => n.Id));
            // The admin has no project, so Projects and Nodes stay null even when project 1 is
            // asked for.
            var none = page(Admin, 1);
            Assert.Null(none.Projects);
            Assert.Null(none.Nodes);
        }

        [Fact]
        public void HelpPartials()
        {
            Assert.Equal("_NoProjectSelectedPartial", ((PartialViewResult)projects(Planner).GetNoProjectSelectedHelp()).ViewName);
            Assert.Equal("_ProjectSelectPartial", ((PartialViewResult)projects(Planner).GetProjectSelectedHelp()).ViewName);
        }

        [Fact]
        public void EditNodeOfAnInnerNodeGivesChildPairsWithDefaultWeightsAndRefusesOtherNodes()
        {
            // Node 1's children 2 and 5 form one pair with weight 4 when nothing is stored, while
            // node 6 yields one self pair per child with weight 0.
            Assert.Equal("2-5:4", pairs(editNode(1)));
            Assert.Equal("7-7:0 8-8:0", pairs(editNode(6)));
            // An unknown node and a node outside the admin's projects both give a view whose model
            // is the message string.
            Assert.Equal("Node not found", ((ViewResult)projects(Planner).EditNode(99, 0)).Model);
            Assert.Equal("Node not found", ((ViewResult)projects(Admin).EditNode(1, 0)).Model);
        }

        [Fact]
        public void EditNodeOfALeafGivesPlanPairsWithTheirValues()
        {
            // Leaf node 3 pairs its three plans with weight 4 each; when asked for index 9,
            // Selected comes back as 2.
            var projection = editNode(3, 9);
            Assert.Equal("1-2:4 1-3:4 2-3:4", pairs(projection));
            Assert.Equal(120.0, projection.NodesWeights[0].Node1.Value);
            Assert.Equal(2, projection.Selected);
            // For leaf 4, a plan's Value is a DataTable rather than a number; its third row is
            // period 3 with two values.
            var table = (DataTable)editNode(4).NodesWeights[0].Node2.Value;
            Assert.Equal(new object[] { 3, 2045.0, 4800.0 }, table.Rows[2].ItemArray);
            // Leaf 7 gets self pairs for plans 4 and 5 plus ValueFunctionInfo, with no value
            // function selected yet.
            var valueFunction = editNode(7);
            Assert.Equal("4-4:0 5-5:0", pairs(valueFunction));
            Assert.Equal(6, valueFunction.ValueFunctionInfo.Plans.Length);
            Assert.Null(valueFunction.ValueFunctionInfo.SelectedValueFunction);
        }

        [Fact]
        public void SaveWeightsStoresAndUpdatesWeightsThatEditNodeShows()
        {
            // The first two saves hit the same pair, so the second one updates it: the database
            // ends with one NodeWeights row, and the plan pair under leaf 3 is not counted there.
            Assert.Equal(Saved, save(Planner, "[{Parent:1,Node1:2,Node2:5,Value:6}]"));
            Assert.Equal(Saved, save(Planner, "[{Parent:1,Node1:2,Node2:5,Value:7}]"));
            Assert.Equal(Saved, save(Planner, "[{Parent:3,Node1:1,Node2:2,Value:3}]"));
            Assert.Equal("2-5:7", pairs(editNode(1)));
            // Only the saved plan pair 1-2 changes to 3, and the unsaved pairs keep weight 4.
            Assert.Equal("1-2:3 1-3:4 2-3:4", pairs(editNode(3)));
            using (var db = new PlanEvalDbContext())
            {
                Assert.Equal(1, db.NodeWeights.Count());
            }
        }

        [Fact]
        public void SaveWeightsRefusesBadSubmissionsWithTheirMessages()
        {
            Assert.Equal(refused("No data"), save(Planner, "[]"));
            // Two entries naming different parents get Incorrect data.
            Assert.Equal(refused("Incorrect data"), save(Planner, "[{Parent:1,Node1:2,Node2:5},{Parent:2,Node1:3,Node2:4}]"));
            Assert.Equal(refused("Could not find node with id 99"), save(Planner, "[{Parent:99,Node1:2,Node2:5}]"));
            // A pair given in descending id order is Invalid data, both for child nodes and for
            // plans.
            Assert.Equal(refused("Invalid data"), save(Planner, "[{Parent:1,Node1:5,Node2:2}]"));
            Assert.Equal(refused("Invalid data"), save(Planner, "[{Parent:3,Node1:2,Node2:1}]"));
            // The message for an unknown second id says node or plan depending on whether the
            // parent is inner, like node 1, or a leaf, like node 3.
            Assert.Equal(refused("Could not find node with id 42"), save(Planner, "[{Parent:1,Node1:2,Node2:42}]"));
            Assert.Equal(refused("Could not find plan with id 42"), save(Planner, "[{Parent:3,Node1:1,Node2:42}]"));
            // The permission message names the node by its name, not its id.
            Assert.Equal(refused("No permission to weight node Overall value"), save(Admin, "[{Parent:1,Node1:2,Node2:5}]"));
            // Node 3 is not a child of node 1, and plan 4 belongs to project 2, so both pairs are
            // Invalid nodes.
            Assert.Equal(refused("Invalid nodes"), save(Planner, "[{Parent:1,Node1:2,Node2:3}]"));
            Assert.Equal(refused("Invalid nodes"), save(Planner, "[{Parent:3,Node1:1,Node2:4}]"));
            // One bad entry rejects the whole batch, so the valid 1-2 entry is not stored either,
            // as the empty tables afterwards show.
            Assert.Equal(refused("Invalid nodes"), save(Planner, "[{Parent:3,Node1:1,Node2:2,Value:5},{Parent:3,Node1:1,Node2:4,Value:5}]"));
            using (var db = new PlanEvalDbContext())
            {
                Assert.False(db.NodeWeights.Any() || db.PlanWeights.Any());
            }
        }

        [Fact]
        public void SelfPairsWithValueZeroClearTheUsersDirectWeights()
        {
            save(Planner, "[{Parent:6,Node1:7,Node2:7,Value:60},{Parent:6,Node1:8,Node2:8,Value:40}]");
            save(Planner, "[{Parent:7,Node1:4,Node2:4,Value:60},{Parent:7,Node1:5,Node2:5,Value:40}]");
            Assert.Equal("7-7:60 8-8:40", pairs(editNode(6)));
            // Resending the self pairs with Value 0 succeeds and deletes the stored weights rather
            // than keeping zeros, so both tables end empty.
            Assert.Equal(Saved, save(Planner, "[{Parent:6,Node1:7,Node2:7,Value:0},{Parent:6,Node1:8,Node2:8,Value:0}]"));
            Assert.Equal(Saved, save(Planner, "[{Parent:7,Node1:4,Node2:4,Value:0},{Parent:7,Node1:5,Node2:5,Value:0}]"));
            using (var db = new PlanEvalDbContext())
            {
                Assert.False(db.NodeWeights.Any() || db.PlanWeights.Any());
            }
        }

        [Fact]
        public void NodeIsWeightedWithExactlyOneWeightPerPairOrPerChild()
        {
            // Leaf 3 has plans 1-3, so it counts as weighted only once all three pairs 1-2, 1-3
            // and 2-3 are stored; a later self pair 1-1 leaves it weighted.
            save(Planner, "[{Parent:3,Node1:1,Node2:2,Value:2},{Parent:3,Node1:1,Node2:3,Value:2}]");
            Assert.False(isWeighted(1, 3));
            save(Planner, "[{Parent:3,Node1:2,Node2:3,Value:2}]");
            Assert.True(isWeighted(1, 3));
            save(Planner, "[{Parent:3,Node1:1,Node2:1,Value:2}]");
            Assert.True(isWeighted(1, 3));
            // Node 6 counts as weighted only once both children 7 and 8 have a direct weight.
            save(Planner, "[{Parent:6,Node1:7,Node2:7,Value:60}]");
            Assert.False(isWeighted(2, 6));
            save(Planner, "[{Parent:6,Node1:8,Node2:8,Value:40}]");
            Assert.True(isWeighted(2, 6));
            // Each newly weighted node lowers its project's count by one: project 1 goes from 5 to
            // 4 and project 2 from 3 to 2.
            Assert.Equal(new[] { 4, 2 }, page(Planner).Projects.Select(p => p.NumWeightableNodes));
        }

        [Fact]
        public void GetDataGivesAPlansValuesOnlyForAnAccessibleLeaf()
        {
            // Node 4 with plan 2 gives the plan's name, the node's type and column name, and its
            // values by period.
            Assert.Equal("{\"name\":\"Conservation\",\"type\":6,\"values\":[3900,4300,4800],\"colname\":\"Volume\"}", Json(projects(Planner).GetData(4, 2)));
            // Data is null for a user without the project, for inner node 1, and for plan 5, which
            // belongs to project 2 rather than node 4's project.
            Assert.Null(((JsonResult)projects(Admin).GetData(4, 2)).Data);
            Assert.Null(((JsonResult)projects(Planner).GetData(1, 2)).Data);
            Assert.Null(((JsonResult)projects(Planner).GetData(4, 5)).Data);
        }

        [Fact]
        public void GetTableGivesThePlansOfTheNodesProjectByPeriod()
        {
            // The plan ids come as a comma list with a trailing comma; plan 4 is not in node 4's
            // project, so only plans 1 and 2 come back.
            var model = (MultiTableViewModel)((PartialViewResult)projects(Planner).GetTable(4, "1,2,4,")).Model;
            Assert.Equal(new[] { "Business as usual", "Conservation" }, model.PlanValueList.Select(p => p.Item1));
            Assert.Equal(new[] { 3900.0, 4300.0, 4800.0 }, model.PlanValueList[1].Item2.Select(v => v.Value));
            // An inner node or a user without the project gets an EmptyResult instead of the
            // partial.
            Assert.IsType<EmptyResult>(projects(Planner).GetTable(1, "1,"));
            Assert.IsType<EmptyResult>(projects(Admin).GetTable(4, "1,"));
        }
    }
}
