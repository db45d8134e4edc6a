/*
 * Serves the JSON endpoints behind a per-user value-function editor: listing a user's functions
 * for a project with their points, validating and creating named functions, previewing a fitted
 * curve against plan values, and saving edits. Each function belongs to one user and one project,
 * and its points are stored as separate rows that are rebuilt wholesale on save. Saving also
 * replaces the user's plan weight for a node so it refers to the chosen function. It then deletes
 * removed functions together with the weights that reference them. Changes are committed by
 * SaveChanges in CreateValueFunction and SaveValueFunctions.
 */
using CurveFitting;
using Microsoft.AspNet.Identity;
using PlanEvalWeb.Models;
using PlanEvalWeb.Models.Models;
using PlanEvalWeb.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Data.Entity;
using System;

namespace PlanEvalWeb.Controllers
{
    public class ValueFunctionsController : ControllerBase
    {
        /// <summary>
        /// New functions start as polynomial; the type is changed later through SaveValueFunctions.
        /// </summary>
        const FunctionType DefaultValueFunctionType = FunctionType.Polynomial;

        [Authorize, HttpGet]
        public ActionResult UserValueFunctions(int projectId)
        {
            var helper = new PlanEvalDbHelper(Context);
            User user = helper.GetUser(User.Identity);
            // An unknown user gets an empty JSON object rather than an empty array.
            if (user == null)
            {
                return Json(new { }, JsonRequestBehavior.AllowGet);
            }
            // ToList runs the query before projecting, so getPoints, which issues its own query
            // for each function, runs in memory rather than inside the LINQ to Entities
            // expression.
            var data = Context.ValueFunctions.Where(f => f.Project.Id == projectId && f.User.Id == user.Id).ToList().Select(f =>
            new ValueFunctionJsonModel
            {
                id = f.Id.ToString(),
                name = f.Name,
                type = f.FunctionType,
                minX = f.MinX,
                maxX = f.MaxX,
                points = getPoints(f.Id)
            }).ToList();

            return Json(data, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Lets the client test a name before creating the function: returns ErrorCode 0 when the
        /// name would be accepted, otherwise the error JSON built by checkValidity.
        /// </summary>
        public ActionResult CheckValueFunctionError(int projectId, string name)
        {
            var helper = new PlanEvalDbHelper(Context);
            User user = helper.GetUser(User.Identity);
            Project project = Context.Projects.Find(projectId);
            ActionResult errorResult;
            if (!checkValidity(project, name, user, out errorResult))
                return errorResult;
            return Json(new { ErrorCode = 0 });
        }

        [Authorize, HttpPost]
        public ActionResult CreateValueFunction(int projectId, string name)
        {
            var helper = new PlanEvalDbHelper(Context);
            User user = helper.GetUser(User.Identity);
            Project project = Context.Projects.Find(projectId);
            ActionResult errorResult;
            if (!checkValidity(project, name, user, out errorResult))
                return errorResult;
            // The stored name is trimmed, matching the trimmed name checkValidity tested for
            // duplicates; MinX, MaxX and points keep their defaults until a save.
            var valueFunction = new ValueFunction
            {
                FunctionType = DefaultValueFunctionType,
                Name = name.Trim(),
                Project = project,
                User = user
            };
            Context.ValueFunctions.Add(valueFunction);
            Context.SaveChanges();
            // Id is read after SaveChanges, which fills in the generated key.
            return Json(new { ErrorCode = 0, Id = valueFunction.Id });
        }

        /// <summary>
        /// Server-side validity check for function name - will be run when "OK" is pressed
        /// </summary>
        private bool checkValidity(Project project, string functionName, User user, out ActionResult actionResult)
        {
            // Codes in the order checked: 4 for an empty or blank name, 2 for no user, 3 for no
            // project, 1 when the user already has a function of that name in the project. The
            // first failing check wins, so a blank name reports 4 even when there is no user.
            functionName = functionName?.Trim();
            if (String.IsNullOrWhiteSpace(functionName))
            {
                actionResult = Json(new { ErrorCode = 4, Id = -1 });
                return false;
            }
            if (user == null)
            {
                actionResult = Json(new { ErrorCode = 2, Id = -1 });
                return false;
            }
            if (project == null)
            {
                actionResult = Json(new { ErrorCode = 3, Id = -1 });
                return false;
            }
            // The duplicate test is scoped to this user and project, so different users may reuse
            // a name.
            if (Context.ValueFunctions.FirstOrDefault(f => f.User.Id == user.Id && f.Project.Id == project.Id && f.Name == functionName) != null)
            {
                actionResult = Json(new { ErrorCode = 1, Id = -1 });
                return false;
            }
            actionResult = null;
            return true;
        }

        /// <summary>
        /// Point shape exchanged with the client; the lowercase property names are the JSON keys.
        /// </summary>
        public class JsonPoint
        {
            public double x { get; set; }
            public double y { get; set; }
        }

        /// <summary>
        /// Fits a curve of the given type through the client's points. It returns each plan's value
        /// on this node mapped through the curve, plus a trend line for drawing. With fewer than
        /// two points, or no access to the node, it returns an empty array instead.
        /// </summary>
        [HttpPost]
        public ActionResult Interpolate(int nodeId, string id, string name, FunctionType type, double minX, double maxX, List<JsonPoint> points)
        {
            var returnPoints = new List<object>();
            var helper = new PlanEvalDbHelper(Context);
            if (points == null || points.Count < 2 || !helper.CanAccessNode(User.Identity, helper.GetNode(nodeId)))
            {
                return Json(returnPoints);
            }
            var valuesOnPlanComponents = Context.PlanValues.Where(p => p.NodeId == nodeId).ToList();
            ICurveFitFunction function = CurveFitFunctionFactory.Create(type, points.Select(p => new PointD(p.x, p.y)).ToList());
            // Curve outputs for plans are clamped into [0,1], so 1.3 becomes 1 and -0.2 becomes 0;
            // the trend line below is not clamped.
            var yValues = valuesOnPlanComponents.Select(pv => new { planId = pv.PlanId, xValue = pv.Value, yValue = Math.Max(0, Math.Min(function.GetYValue(pv.Value), 1)) }).ToList();
            // Piecewise-linear curves, and any curve through only two points, are drawn through
            // their own points. They are extended straight out to minX and maxX using the slope of
            // the end segment.
            if (type == FunctionType.PiecewiseLinear || points.Count == 2)
            {
                returnPoints.AddRange(points.Select(p => new { x = p.x, y = p.y }));
                // Taken before any insert and used to index points, so it always names the last
                // client point.
                int lastPoint = returnPoints.Count - 1;
                if (minX < points[0].x) // add point at left
                {
                    double dx = points[1].x - points[0].x;
                    double dy = points[1].y - points[0].y;
                    // Example: points (2,0.2) and (4,0.6) with minX 0 give slope 0.2, so the added
                    // left point is (0, 0.2 - 0.4*2/2) = (0, -0.2).
                    returnPoints.Insert(0, new { x = minX, y = points[0].y - dy * (points[0].x - minX) / dx });
                }
                if (maxX > points[lastPoint].x) // add point at right
                {
                    double dx = points[lastPoint].x - points[lastPoint - 1].x;
                    double dy = points[lastPoint].y - points[lastPoint - 1].y;
                    returnPoints.Add(new { x = maxX, y = points[lastPoint].y + dy * (maxX - points[lastPoint].x) / dx });
                }
            }
            else
            {
                // Other curves are sampled at 101 evenly spaced x values with both ends included;
                // minX 0 and maxX 10 give steps of 0.1.
                double interval = maxX - minX;
                for (int i = 0; i <= 100; i++)
                {
                    double x = minX + interval * i / 100;
                    returnPoints.Add(new { x = x, y = function.GetYValue(x) });
                }
            }

            return Json(new { yValues = yValues, trendLine = returnPoints });
        }

        /// <summary>
        /// Saves the editor state for one node: it upserts the posted functions, makes
        /// selectedFunction the node's weight, deletes removedIds, and commits everything with one
        /// SaveChanges, so nothing from this call is stored when it returns an error early.
        /// </summary>
        [HttpPost]
        public ActionResult SaveValueFunctions(int nodeId, IList<ValueFunctionJsonModel> functions, string selectedFunction, IList<string> removedIds)
        {
            var helper = new PlanEvalDbHelper(Context);
            var node = helper.GetNode(nodeId);
            User user = helper.GetUser(User.Identity);
            // Permission means the node's Guid appears among the nodes the user may weight.
            var userNodes = helper.GetAllNodeGuidsForUser(User.Identity);
            string error = null;
            if (node == null)
            {
                error = "Could not find node with id " + nodeId;
            }
            else if (!userNodes.Contains(node.Guid))
            {
                error = "No permission to weight node " + node.Name;
            }
            if (error != null)
            {
                return Json(new { Success = false, Error = error });
            }


            ValueFunction selectedFunc = null;
            if (functions != null)
            {
                foreach (var json in functions)
                {
                    ValueFunction valueFunction;
                    // Ids starting with "new" are client placeholders for unsaved functions; any
                    // other id must parse as an integer, or int.Parse throws.
                    if (json.id.StartsWith("new"))
                    {
                        valueFunction = new ValueFunction();
                        Context.ValueFunctions.Add(valueFunction);
                    }
                    else
                    {
                        int id = int.Parse(json.id);
                        valueFunction = Context.ValueFunctions.Find(id);
                        // A missing function makes the left side null, so it also fails this test
                        // and returns the ownership error.
                        if (valueFunction?.User.Id != user.Id)
                        {
                            return Json(new { Success = false, Error = "Value function with id " + id + " does not belong to this user" });
                        }
                        // first remove all old points
                        var oldPoints = Context.ValueFunctionPoints.Where(p => p.ValueFunction.Id == id).ToList();
                        // All existing points are deleted and replaced by the posted list, so the
                        // stored points match what the client sent.
                        foreach (var pt in oldPoints)
                        {
                            Context.ValueFunctionPoints.Remove(pt);
                        }
                    }
                    valueFunction.Name = json.name;
                    // Bounds and point coordinates are narrowed to float for storage.
                    valueFunction.MinX = (float)json.minX;
                    valueFunction.MaxX = (float)json.maxX;
                    valueFunction.FunctionType = json.type;
                    valueFunction.Project = node.Project;
                    valueFunction.User = user;
                    // then add new points
                    var points = new List<ValueFunctionPoint>();
                    points.AddRange(json.points.Select(p => new ValueFunctionPoint
                                                                                {
                                                                                    ValueFunction = valueFunction,
                                                                                    X = (float)p.x,
                                                                                    Y = (float)p.y
                                                                                }));
                    valueFunction.Points = points;

                    // Matching on the posted id lets a new function be selected by its placeholder
                    // before it has a database id.
                    if (!string.IsNullOrEmpty(selectedFunction) && json.id == selectedFunction)
                    {
                        selectedFunc = valueFunction;
                    }
                }
            }


            // then save the weighting, i.e. PlanWeight:
            // first, find all PlanWeights for this node and user
            var valueFunctionWeights =
                Context.PlanWeights
                    .Where(pw => pw.Parent.Id == node.Id && pw.User.Id == user.Id && pw.Plan1 == null && pw.Plan2 == null)
                    .ToList();
            // Removes the user's weights on this node that name no plan pair, so the node ends up
            // with at most the one weight added below, or none when nothing is selected.
            Context.PlanWeights.RemoveRange(valueFunctionWeights);

            if (selectedFunc != null)
            {
                Context.PlanWeights.Add(new PlanWeight()
                {
                    Parent = node,
                    User = user,
                    ValueFunction = selectedFunc
                });
            }

            // remove now obsolete value functions:
            // NOTE: onDelete=Cascade  IS NOT SET so we need to remove PlanWeights manually
            if (removedIds != null)
            {
                foreach (var idStr in removedIds)
                {
                    int id;
                    if (int.TryParse(idStr, out id))
                    {
                        var valFunc = Context.ValueFunctions.Find(id);
                        // Missing functions and functions owned by another user are skipped
                        // without error, as are ids that fail to parse.
                        if (valFunc != null && user != null && valFunc.User != null && valFunc.User.Id == user.Id)
                        {
                            Context.ValueFunctions.Remove(valFunc);
                            // remove all corresponding PlanWeights
                            var pwts = Context.PlanWeights.Where(pw => pw.ValueFunction.Id == valFunc.Id).ToList();
                            // Weights from any user that reference the function are removed, not
                            // only this user's.
                            Context.PlanWeights.RemoveRange(pwts);
                        }
                    }
                }
            }


            Context.SaveChanges();
            return Json(new { Success = true, Error = string.Empty });
        }

        private IList<JsonPoint> getPoints(int functionId)
        {
            // Loads a function's points with one query per call; ToList comes before Select so the
            // conversion into JsonPoint runs in memory.
            return Context.ValueFunctionPoints.Where(p => p.ValueFunction.Id == functionId).ToList()
                .Select(p => new JsonPoint() { x = p.X, y = p.Y })
                .ToList();
        }
    }





}
