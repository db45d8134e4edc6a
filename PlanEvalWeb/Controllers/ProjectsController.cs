/*
 * Serves the project page of an authenticated user: it lists the user's projects with a count of
 * nodes the user has not finished weighting, shows the node tree of a selected project, and lets
 * the user view and save weights for one node. A leaf node's weights score or compare the
 * project's plans, and an inner node's weights score or compare its child nodes. The project's
 * weight type picks pairwise AHP weights or one weight per item. EditNode builds the items in
 * ascending id order, and SaveWeights expects them back with the lower id first, checks each one
 * and writes them in a single SaveChanges call. GetData and GetTable return a leaf node's
 * per-period plan values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Microsoft.AspNet.Identity;
using PlanEvalWeb.Models;
using PlanEvalWeb.Models.Models;
using PlanEvalWeb.Utilities;
using System.Security.Principal;

namespace PlanEvalWeb.Controllers {
    [Authorize]
    [NoCache]
    public class ProjectsController : ControllerBase {

        /// <summary>
        /// Built over the controller's Context, so entities the helper returns and entities loaded
        /// through Context come from the same context and can be assigned to each other before
        /// saving.
        /// </summary>
        private PlanEvalDbHelper _helper;

        public ProjectsController() {
            _helper = new PlanEvalDbHelper(Context);
        }

        /// <summary>
        /// With the default id of -1 no project is selected, so getNodes yields null and
        /// getProjects marks no project as selected.
        /// </summary>
        public ActionResult Projects([DefaultValue(-1)]int id) {
            // Only called by insert/delete/edit dialogs to refresh the nodes partial
            if(Request.IsAjaxRequest() && id >= 0) {
                return PartialView("_NodesPartial", getNodes(id));
            }

            // When the helper reports no projects for the user, the view gets null for both lists
            // instead of empty sequences.
            if(_helper.GetUserProjects(User.Identity) == null) {
                return View(new ProjectPageViewModel() {
                    Nodes = null,
                    Projects = null
                });
            } else {
                return View(new ProjectPageViewModel() {
                    Nodes = getNodes(id),
                    Projects = getProjects(id)
                });
            }
        }

        /// <summary>
        /// Lazy: nothing is queried until the view enumerates the result, and GetUserProjects is
        /// called again at that point. Each project costs one node query plus the weight-count
        /// queries of isNodeWeighted for each of its nodes.
        /// </summary>
        private IEnumerable<ProjectViewModel> getProjects(int selectedId) {
            var projects = _helper.GetUserProjects(User.Identity);
            if(projects == null) {
                yield break;
            }

            foreach(var p in projects) {
                var nodes = _helper.GetProjectNodesForUser(User.Identity, p.Id).ToList();
                var pvm = new ProjectViewModel {
                    Id = p.Id,
                    Name = p.Name,
                    ProjectGuid = p.ProjectGuid,
                    Selected = p.Id == selectedId,
                };

                // Counts the nodes that are NOT yet fully weighted by this user, so 0 means the
                // project is complete.
                pvm.NumWeightableNodes = nodes.Count(n => !isNodeWeighted(n, User.Identity, p.ObjectiveWeightType, p.PlanWeightType));

                yield return pvm;
            }
        }

        /// <summary>
        /// A node counts as weighted when the number of this user's weight rows under it equals the
        /// number the weight type needs. For a value-function leaf, that is exactly one row with
        /// both plans null. For a direct leaf it is one row per plan, for an AHP leaf one row per
        /// pair of plans, and inner nodes use their child nodes the same way.
        /// </summary>
        private bool isNodeWeighted(Node node, IIdentity identity, WeightType objectiveWt, WeightType planWt) {
            var userId = identity.GetUserId();
            var user = Context.Users.Find(userId);
            if(node.LeafNode) {
                if(planWt == WeightType.ValueFunction) {
                    // A second value-function row would make the count 2, so the node would read
                    // as unweighted.
                    return Context.PlanWeights.Count(pw => pw.Parent.Id == node.Id &&
                                                           pw.User.Id == user.Id &&
                                                           pw.Plan1 == null &&
                                                           pw.Plan2 == null) == 1;
                }

                var numPlans = Context.Plans.Count(p => p.Project.Id == node.Project.Id);
                // Every plan weight type other than AHP, value functions excluded above, is
                // treated as one direct weight per plan, stored as a row whose two plans are the
                // same.
                var directPoint = planWt != WeightType.AHP;
                var expectedNumWeights = calculateExpectedNumWeights(numPlans, directPoint);

                if(!directPoint) {
                    // AHP rows pair two different plans; direct rows are excluded here by the
                    // Plan1 != Plan2 test.
                    return Context.PlanWeights.Count(pw => pw.User.Id == user.Id && 
                                                           pw.Parent.Id == node.Id &&
                                                           pw.Plan1.Id != pw.Plan2.Id &&
                                                           pw.ValueFunction == null) == expectedNumWeights;
                } else {
                    return Context.PlanWeights.Count(pw => pw.User.Id == user.Id &&
                                                           pw.Parent.Id == node.Id &&
                                                           pw.Plan1.Id == pw.Plan2.Id &&
                                                           pw.ValueFunction == null) == expectedNumWeights;
                }
                
            } else {
                // Only direct children count. With 0 or 1 children the pairwise formula gives 0,
                // so the node reads as weighted when it has no rows.
                var numNodes = Context.Nodes.Count(n => n.Parent.Id == node.Id);
                var directPoint = objectiveWt != WeightType.AHP;
                var expectedNumWeights = calculateExpectedNumWeights(numNodes, directPoint);

                if(!directPoint) {
                    return Context.NodeWeights.Count(nw => nw.User.Id == user.Id &&
                        nw.Parent.Id == node.Id &&
                        nw.Node1.Id != nw.Node2.Id) == expectedNumWeights;
                } else {
                    return Context.NodeWeights.Count(nw => nw.User.Id == user.Id &&
                        nw.Parent.Id == node.Id &&
                        nw.Node1.Id == nw.Node2.Id) == expectedNumWeights;
                }
            }
        }

        /// <summary>
        /// Pairwise gives n(n-1)/2, each unordered pair once, for example 4 children give 4*3/2 =
        /// 6. Direct gives n, so 4 children give 4. This matches how many tuples
        /// getPlanPermutations and getNodePermutations yield for the same n.
        /// </summary>
        private int calculateExpectedNumWeights(int children, bool oneWeightPerNode) {
            if(!oneWeightPerNode) {
                return children * (children - 1) / 2;
            } else {
                return children;
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when no valid id is given or the helper returns no
        /// nodes. ToList runs the isNodeWeighted queries for every node right away, before the view
        /// renders.
        /// </summary>
        private IEnumerable<NodeViewModel> getNodes(int? projectId) {
            IList<NodeViewModel> ret = null;
            if(projectId.HasValue && projectId >= 0) {
                var project = Context.Projects.Find(projectId);
                var nodes = _helper.GetProjectNodesForUser(User.Identity, (int)projectId);

                ret = nodes == null ? null : nodes.Select(n => new NodeViewModel {
                    Guid = n.Guid,
                    Name = n.Name,
                    Id = n.Id,
                    Parent = n.Parent,
                    IsWeighted = isNodeWeighted(n, User.Identity, project.ObjectiveWeightType, project.PlanWeightType),
                    NodeIndex = n.NodeIndex,
                    NodeDepth = n.NodeDepth,
                    IsLeafNode = n.LeafNode
                }).ToList();
            }
            return ret;
        }

        /// <summary>
        /// Builds the weighting screen for one node. index picks the initially selected weight pair
        /// and is clamped to the list.
        /// </summary>
        public ActionResult EditNode(int id, [DefaultValue(0)]int index) {
            var node = _helper.GetNode(id);
            // Access is checked through the helper before anything about the node is read.
            if(!canAccessNode(node)) {
                return View("_MessagePartial", (object)"Node not found");
            }

            var weights = new List<WeightViewModel>();
            var userId = User.Identity.GetUserId();
            var user = Context.Users.Find(userId);
            var nwvm = new NodeWeightsViewModel {
                Name = node.Name,
                NodeId = node.Id,
                NodesWeights = weights,
                ValueType = PlanValueType.Nodes,
                ProjectId = node.Project.Id,
                ProjectName = node.Project.Name,
                WeightType = node.LeafNode ? node.Project.PlanWeightType : node.Project.ObjectiveWeightType
            };

            if(node.LeafNode) {
                // For leaves the plan weight type applies, and value-function projects also load
                // the user's saved function and the plan values to draw it.
                nwvm.ValueType = (PlanValueType)node.ValueType;
                nwvm.WeightType = node.Project.PlanWeightType;
                if(nwvm.WeightType == WeightType.ValueFunction) {
                    nwvm.ValueFunctionInfo = fetchValueFunctionsViewModel(userId, nwvm.NodeId, nwvm.ProjectId);
                }
                
                var plans = Context.Plans.Where(p => p.Project.Id == node.Project.Id).OrderBy(p => p.Id).ToList();
                // Plans are ordered by id so each pair has the lower id first, the order
                // savePlanWeight requires.
                var permutations = getPlanPermutations(plans, nwvm.WeightType != WeightType.AHP);
                foreach (var p in permutations) {
                    var planWeight = Context.PlanWeights
                        .FirstOrDefault(pw => pw.User.Id == user.Id && 
                                              pw.Parent.Id == id &&
                                              pw.Plan1.Id == p.Item1.Id && 
                                              pw.Plan2.Id == p.Item2.Id);
                    // A pair with no saved row gets a default weight, 4 under AHP and 0 otherwise,
                    // so the screen always shows one entry per expected pair.
                    var weight = planWeight == null ? (nwvm.WeightType == WeightType.AHP ? 4 : 0) : planWeight.Weight;
                    var wvm = new WeightViewModel {
                        ParentId = node.Id,
                        Node1 = new NodeValueViewModel {
                            Id = p.Item1.Id,
                            Text = p.Item1.Name,
                            Value = getValueForPlan(node.ValueType, node, p.Item1)
                        },
                        Node2 = new NodeValueViewModel {
                            Id = p.Item2.Id,
                            Text = p.Item2.Name,
                            Value = getValueForPlan(node.ValueType, node, p.Item2)
                        },
                        Weight = weight,
                        ColumnName = node.ColumnName,
                        Unit = node.Unit
                    };
                    weights.Add(wvm);
                }

            } else {
                // Only the node's direct children in the same project, ordered by id so that Item1
                // has the lower id, as saveNodeWeight requires.
                var nodes = Context.Nodes.Where(n => n.Project.Id == node.Project.Id && n.Parent.Id == node.Id).OrderBy(n => n.Id).ToList();
                var permutations = getNodePermutations(nodes, nwvm.WeightType != WeightType.AHP);
                foreach(var n in permutations) {
                    var nw = Context.NodeWeights
                              .FirstOrDefault(pw => pw.User.Id == user.Id && pw.Node1.Id == n.Item1.Id && pw.Node2.Id == n.Item2.Id);
                    var weight = nw == null ? (nwvm.WeightType == WeightType.AHP ? 4 : 0) : nw.Weight;
                    var wvm = new WeightViewModel {
                        ParentId = node.Id,
                        Node1 = new NodeValueViewModel {
                            Id = n.Item1.Id,
                            Text = n.Item1.Name
                        },
                        Node2 = new NodeValueViewModel {
                            Id = n.Item2.Id,
                            Text = n.Item2.Name
                        },
                        Weight = weight,
                    };
                    weights.Add(wvm);
                }
            }

            // Clamps index into range: 5 with 3 pairs gives 2. With no pairs, Min gives -1 and Max
            // lifts it to 0.
            nwvm.Selected = Math.Max(0, Math.Min(index, weights.Count - 1));

            return View(nwvm);
        }

        /// <summary>
        /// The user's chosen value function is stored on a PlanWeight row whose two plans are both
        /// null. Include loads that function in the same query.
        /// </summary>
        private ValueFunctionViewModel fetchValueFunctionsViewModel(string userId, int nodeId, int projectId) {
            var node = Context.Nodes.Find(nodeId);
            var vfvm = new ValueFunctionViewModel {
                ProjectId = projectId,
                ParentId = nodeId,
                ColumnName = node.ColumnName,
                Unit = node.Unit,
                LockValueFunctionBounds = node.Project.LockValueFunctionBounds
            };
            var planWeight = Context.PlanWeights
                     .Include("ValueFunction")
                     .FirstOrDefault(pw => pw.Parent.Id == nodeId && 
                                           pw.User.Id == userId &&
                                           pw.Plan1 == null &&
                                           pw.Plan2 == null);
            vfvm.SelectedValueFunction = planWeight == null ? null : planWeight.ValueFunction;

            // One entry per PlanValue row of the node, so a plan with several periods appears once
            // for each period.
            vfvm.Plans = Context.PlanValues
                .Where(p => p.NodeId == nodeId)
                .Select(p => new PlanJsModel {
                    id = p.PlanId,
                    name = p.Plan.Name,
                    value = p.Value
                }).ToArray();
            return vfvm;
        }

        /// <summary>
        /// Returns null JSON when the node is not accessible, is not a leaf, or has no values for
        /// the plan. Otherwise it returns the plan's values ordered by period.
        /// </summary>
        public JsonResult GetData(int parentNode, int planId) {
            var node = Context.Nodes.Find(parentNode);
            if (!canAccessNode(node) || !node.LeafNode) {
                return Json(null);
            }

            var values = Context.PlanValues.Where(pv => pv.NodeId == parentNode && pv.PlanId == planId).OrderBy(pv => pv.Period);
            if (!values.Any()) {
                return Json(null);
            }


            var val = values.Select(r => r.Value).ToArray();
            var plan = Context.Plans.Find(planId);

            return Json(new {
                name = plan.Name,
                type = node.ValueType,
                values = val,
                colname = node.ColumnName,
            },
                JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Renders tables only for leaf nodes whose value type is feature data, projection, budget
        /// or participation rate. Any other case returns an empty response.
        /// </summary>
        public ActionResult GetTable(int parentNode, string plans) {
            var node = Context.Nodes.Find(parentNode);
            if (!canAccessNode(node) ||
                !node.LeafNode ||
                (node.ValueType != (int)PlanValueType.FeatureData &&
                (node.ValueType != (int)PlanValueType.Projection &&
                (node.ValueType != (int)PlanValueType.Budget &&
                (node.ValueType != (int)PlanValueType.ParticipationRate))))) {
                return new EmptyResult();
            }

            var projectId = node.Project.Id;
            // Keeps only plan ids that belong to this node's project, so plans from other projects
            // are left out of the table. Split drops empty items (trailing commas, blanks between
            // commas), so a missing or empty list gives an empty table.
            var planIds = (plans ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse)
                .Where(i => Context.Plans.Any(p => p.Id == i && p.Project.Id == projectId))
                .ToArray();

            return PartialView("_MultiTableView", new MultiTableViewModel{
                ColumnName = node.ColumnName,
                PlanValueList = planIds.Select(i => new Tuple<string, PlanValue[]>(
                    Context.Plans.Find(i).Name,
                    Context.PlanValues.Where(pv => pv.NodeId == parentNode && pv.PlanId == i).OrderBy(pv => pv.Period).ToArray()))
                    .ToArray(),
            });
        }

        /// <summary>
        /// Accepts a JSON array of weights that must all belong to one parent node. Nothing is
        /// written unless every item is valid.
        /// </summary>
        [HttpPost]
        public JsonResult SaveWeights([ModelBinder(typeof(JsonModelBinder<WeightJsonModel[]>))]WeightJsonModel[] data) {
            if(data.Length == 0) {
                return Json(new {
                    success = false,
                    message = "No data"
                });
            }

            // Mixing parents in one request is rejected before any lookup or write.
            var firstParentId = data[0].Parent;
            if(data.Any(w => w.Parent != firstParentId)) {
                return Json(new {
                    success = false,
                    message = "Incorrect data"
                });
            }

            var parent = Context.Nodes.Find(data[0].Parent);
            if(parent == null) {
                return Json(new {
                    success = false,
                    message = "Could not find node with id " + data[0].Parent
                });
            }

            // A request where every item is a direct weight of 0 is taken as a reset: the user's
            // direct weight rows under this parent are removed instead of being saved as zeros.
            // For leaves, value-function rows are kept by the ValueFunction == null test.
            if (data.All(d => d.Node1 == d.Node2 && d.Value == 0)) {
                
                var user = _helper.GetUser(User.Identity);
                if (parent.LeafNode) {
                    var planWeights = Context.PlanWeights
                        .Where(pw => pw.User.Id == user.Id &&
                                     pw.Parent.Id == parent.Id &&
                                     pw.Plan1 == pw.Plan2 &&
                                     pw.ValueFunction == null);
                    Context.PlanWeights.RemoveRange(planWeights);
                } else {
                    var nodeWeights = Context.NodeWeights
                        .Where(nw => nw.User.Id == user.Id &&
                                     nw.Parent.Id == parent.Id &&
                                     nw.Node1 == nw.Node2);
                    Context.NodeWeights.RemoveRange(nodeWeights);
                }
            } else {
                foreach(var weight in data) {
                    string message;
                    // The parent decides the meaning of the ids: under a leaf, Node1 and Node2 are
                    // plan ids, otherwise node ids.
                    var success = parent.LeafNode ? savePlanWeight(weight, out message) : saveNodeWeight(weight, out message);
                    // The first failing item returns at once, and SaveChanges is never called in
                    // this action for that request.
                    if(!success) {
                        return Json(new {
                            success = false,
                            message
                        });
                    }
                }
            }

            // One SaveChanges persists all the removals, updates and additions tracked above
            // together.
            Context.SaveChanges();

            return Json(new {
                success = true,
                message = String.Empty
            });
        }

        /// <summary>
        /// Updates or adds the user's weight for one pair of child nodes, tracking it in the
        /// context without saving. The caller commits it. Node1 must not exceed Node2, the order
        /// EditNode produces, so each pair has a single stored form. Equal ids are allowed and hold
        /// a direct weight.
        /// </summary>
        private bool saveNodeWeight(WeightJsonModel weight, out string message) {
            if(weight.Node1 > weight.Node2) {
                message = "Invalid data";
                return false;
            }

            var user = _helper.GetUser(User.Identity);
            var parent = Context.Nodes.Find(weight.Parent);
            if(parent == null) {
                message = "Could not find node with id " + weight.Parent;
                return false;
            }

            var allowedGuids = _helper.GetAllNodeGuidsForUser(User.Identity);

            var node1 = Context.Nodes.Find(weight.Node1);
            var node2 = Context.Nodes.Find(weight.Node2);

            if(node1 == null) {
                message = "Could not find node with id " + weight.Node1;
                return false;
            }

            if(node2 == null) {
                message = "Could not find node with id " + weight.Node2;
                return false;
            }

            // Permission is judged on the parent's Guid against every node Guid the helper allows
            // for this user.
            if(!allowedGuids.Contains(parent.Guid)) {
                message = "No permission to weight node " + parent.Name;
                return false;
            }

            // Both nodes must be direct children of the parent, so a weight cannot link nodes from
            // different branches.
            if(node1.Parent.Id != parent.Id || node2.Parent.Id != parent.Id) {
                message = "Invalid nodes";
                return false;
            }

            var newEntry = false;
            // Looks up an existing row for the same pair, parent and user, so saving again
            // overwrites the weight instead of adding a duplicate.
            var nodeWeight = Context.NodeWeights.FirstOrDefault(nw => nw.Node1.Id == node1.Id &&
                                                                    nw.Node2.Id == node2.Id &&
                                                                    nw.Parent.Id == parent.Id &&
                                                                    nw.User.Id == user.Id);
            if(nodeWeight == null) {
                nodeWeight = new NodeWeight();
                newEntry = true;
            }
            nodeWeight.Node1 = node1;
            nodeWeight.Node2 = node2;
            nodeWeight.Parent = parent;
            nodeWeight.User = user;
            nodeWeight.Weight = weight.Value;
            if(newEntry) {
                Context.NodeWeights.Add(nodeWeight);
            }
            message = String.Empty;
            return true;
        }

        /// <summary>
        /// Same update-or-add as saveNodeWeight, but the ids name plans, which must belong to the
        /// parent node's project.
        /// </summary>
        private bool savePlanWeight(WeightJsonModel weight, out string message) {
            if(weight.Node1 > weight.Node2) {
                message = "Invalid data";
                return false;
            }

            var user = _helper.GetUser(User.Identity);
            var parent = Context.Nodes.Find(weight.Parent);
            if(parent == null) {
                message = "Could not find node with id " + weight.Parent;
                return false;
            }

            var allowedGuids = _helper.GetAllNodeGuidsForUser(User.Identity);

            var plan1 = Context.Plans.Find(weight.Node1);
            var plan2 = Context.Plans.Find(weight.Node2);

            if(plan1 == null) {
                message = "Could not find plan with id " + weight.Node1;
                return false;
            }

            if(plan2 == null) {
                message = "Could not find plan with id " + weight.Node2;
                return false;
            }

            if(!allowedGuids.Contains(parent.Guid)) {
                message = "No permission to weight node " + parent.Name;
                return false;
            }

            // Plans are tied to the project, not to the node, so the check is on project ids only.
            if(plan1.Project.Id != parent.Project.Id || plan2.Project.Id != parent.Project.Id) {
                message = "Invalid nodes";
                return false;
            }

            var newEntry = false;
            var planWeight = Context.PlanWeights.FirstOrDefault(pw => pw.Plan1.Id == plan1.Id &&
                                                                    pw.Plan2.Id == plan2.Id &&
                                                                    pw.Parent.Id == parent.Id &&
                                                                    pw.User.Id == user.Id);
            if(planWeight == null) {
                planWeight = new PlanWeight();
                newEntry = true;
            }
            planWeight.Plan1 = plan1;
            planWeight.Plan2 = plan2;
            planWeight.Parent = parent;
            planWeight.User = user;
            planWeight.Weight = weight.Value;
            if(newEntry) {
                Context.PlanWeights.Add(planWeight);
            }
            message = String.Empty;
            return true;
        }

        private bool canAccessNode(Node node) {
            return _helper.CanAccessNode(User.Identity, node);
        }

        /// <summary>
        /// Direct mode yields each plan paired with itself. Pairwise mode yields each unordered
        /// pair once, lower index first: plans A, B, C give (A,B), (A,C) and (B,C), that is 3 =
        /// 3*2/2. An empty list or a single plan yields nothing in pairwise mode.
        /// </summary>
        private IEnumerable<Tuple<Plan, Plan>> getPlanPermutations(IList<Plan> plans, bool oneWeightPerNode) {
            if(oneWeightPerNode) {
                for(int i = 0; i < plans.Count; i++) {
                    yield return Tuple.Create(plans[i], plans[i]);
                }
            } else {
                for(int i = 0; i < plans.Count - 1; i++) {
                    for(int j = i + 1; j < plans.Count; j++) {
                        yield return Tuple.Create(plans[i], plans[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Same scheme as getPlanPermutations, applied to child nodes: either each node with
        /// itself, or each unordered pair once.
        /// </summary>
        private IEnumerable<Tuple<Node, Node>> getNodePermutations(IList<Node> nodes, bool directPointNodeWeight) {
            if(directPointNodeWeight) {
                for(int i = 0; i < nodes.Count; i++) {
                    yield return Tuple.Create(nodes[i], nodes[i]);
                }
            } else {
                for(int i = 0; i < nodes.Count - 1; i++) {
                    for(int j = i + 1; j < nodes.Count; j++) {
                        yield return Tuple.Create(nodes[i], nodes[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the value shown beside a plan, chosen by value type: the first period's value
        /// for projection and budget, the first period's image name for images, and a table for
        /// participation rate and feature data. Equation and unknown types give null.
        /// </summary>
        private object getValueForPlan(int valueType, Node parentNode, Plan plan) {
            var type = (PlanValueType)valueType;
            var vals = Context.PlanValues
                              .Where(pv => pv.NodeId == parentNode.Id && pv.PlanId == plan.Id)
                              .OrderBy(pv => pv.Period)
                              .ToList();
            // The exception has no handler in this controller, so it surfaces from the calling
            // action.
            if(!vals.Any()) {
                throw new Exception("No values found for this node and plan");
            }
            switch(type) {
                case PlanValueType.Projection:
                case PlanValueType.Budget:
                    return vals.First().Value;
                case PlanValueType.Image:
                    return vals.First().Image.ImageName;
                case PlanValueType.ParticipationRate:
                case PlanValueType.FeatureData:
                    return buildDataTable(parentNode.ColumnName, vals);
                case PlanValueType.Equation:
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds a table with Period, Year and a value column named after the node's column, one
        /// row per value in the order given. A column name equal to Period or Year would make
        /// Columns.Add throw DuplicateNameException.
        /// </summary>
        private DataTable buildDataTable(string columnName, List<PlanValue> planValues) {
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("Period", typeof(int)));
            dt.Columns.Add(new DataColumn("Year", typeof(double)));
            dt.Columns.Add(new DataColumn(columnName, typeof(double)));

            foreach (var value in planValues) {
                DataRow dr = dt.NewRow();
                dr[0] = value.Period;
                dr[1] = value.Year;
                dr[2] = value.Value;
                dt.Rows.Add(dr);
            }

            return dt;
        }

        /// <summary>
        /// Returns the help text shown while no project is selected. The next action returns the
        /// help for a selected project.
        /// </summary>
        public ActionResult GetNoProjectSelectedHelp() {
            return PartialView("_NoProjectSelectedPartial");
        }
        public ActionResult GetProjectSelectedHelp() {
            return PartialView("_ProjectSelectPartial");
        }
    }
}
