/*
 * Plain data classes with no logic that carry projects, nodes, pairwise weights and value
 * functions between the controllers, the views and the page scripts. ProjectPageViewModel lists
 * one page's nodes and projects. NodeWeightsViewModel gathers a node's weight comparisons together
 * with its value-function details. WeightJsonModel and ValueFunctionJsonModel mirror the JSON that
 * the page exchanges.
 */
using System;
using System.Collections.Generic;
using CurveFitting;
using PlanEvalWeb.Models.Models;
using static PlanEvalWeb.Controllers.ValueFunctionsController;

namespace PlanEvalWeb.Models
{
    public class ProjectPageViewModel
    {
        public IEnumerable<NodeViewModel> Nodes { get; set; }
        public IEnumerable<ProjectViewModel> Projects { get; set; }
    }

    public class ProjectViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public Guid ProjectGuid { get; set; }
        public bool Selected { get; set; }
        /// <summary>
        /// The nodes that the user has still to weight.
        /// </summary>
        public int NumWeightableNodes { get; set; }
    }

    public class NodeViewModel
    {
        public int Id { get; set; }
        public Guid Guid { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Holds the Node entity itself, not a NodeViewModel, so a view reads the parent's own
        /// fields directly.
        /// </summary>
        public Node Parent { get; set; }
        public bool IsWeighted { get; set; }
        public int NodeIndex { get; set; }
        public int NodeDepth { get; set; }
        public bool IsLeafNode { get; set; }
    }

    public class NodeWeightsViewModel
    {
        public int NodeId { get; set; }
        public string Name { get; set; }
        public int ProjectId { get; set; }
        public string ProjectName { get; set; }
        public PlanValueType ValueType { get; set; }
        public WeightType WeightType { get; set; }
        /// <summary>
        /// Each WeightViewModel is one comparison of Node1 against Node2, carrying its integer
        /// Weight.
        /// </summary>
        public List<WeightViewModel> NodesWeights { get; set; }
        public ValueFunctionViewModel ValueFunctionInfo { get; set; }
        /// <summary>
        /// Index of the comparison shown first.
        /// </summary>
        public int Selected { get; set; }
    }

    public class WeightViewModel
    {
        public int ParentId { get; set; }
        public NodeValueViewModel Node1 { get; set; }
        public NodeValueViewModel Node2 { get; set; }
        public int Weight { get; set; }
        public string ColumnName { get; set; }
        public string Unit { get; set; }
    }

    public class NodeValueViewModel
    {
        public int Id { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// A number, an image name or a DataTable, by the node's value type.
        /// </summary>
        public object Value { get; set; }
    }

    public class ValueFunctionViewModel
    {
        public int ProjectId { get; set; }
        public int ParentId { get; set; }
        public string ColumnName { get; set; }
        public string Unit { get; set; }
        public bool LockValueFunctionBounds { get; set; }
        public ValueFunction SelectedValueFunction { get; set; }
        public PlanJsModel[] Plans { get; set; }
    }

    public class PlanJsModel
    {
        /// <summary>
        /// Lower-case property names, like those of ValueFunctionJsonModel, appear in JSON under
        /// the same names that the page scripts use.
        /// </summary>
        public int id { get; set; }
        public string name { get; set; }
        public double value { get; set; }
    }

    public class MultiTableViewModel
    {
        public string ColumnName { get; set; }
        /// <summary>
        /// Each plan's name with its values by period.
        /// </summary>
        public Tuple<string, PlanValue[]>[] PlanValueList { get; set; }
    }

    /// <summary>
    /// One weight as SaveWeights receives it; for a leaf node Node1 and Node2 are plan ids.
    /// </summary>
    public class WeightJsonModel
    {
        public int Parent { get; set; }
        /// <summary>
        /// Outside leaf nodes, Node1 and Node2 are node ids; Value is the integer weight given to
        /// that pair.
        /// </summary>
        public int Node1 { get; set; }
        public int Node2 { get; set; }
        public int Value { get; set; }
    }

    public class ValueFunctionJsonModel
    {
        public string id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Polynomial is 0 and PiecewiseLinear is 1, the same integers that
        /// ValueFunction.FunctionType stores.
        /// </summary>
        public FunctionType type { get; set; }
        public double minX { get; set; }
        public double maxX { get; set; }
        public IList<JsonPoint> points { get; set; }
    }
}
