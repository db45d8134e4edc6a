using System;

namespace PlanEvalWeb.Models
{
    /// <summary>
    /// Defines the type of valuing that a node uses for scoring plans.  Manual Value indicates that the user is required to enter a valuation manually.
    /// Aggregate is where the user aggregates the values in its child nodes.  Values less than Manual are not valid types to store in the ValueType variable
    /// of nodes, but are used elsewhere in code.
    /// </summary>
    public enum PlanValueType {
        /// <summary>
        /// Explicit numbers are what Node.ValueType stores, so changing them alters saved nodes;
        /// Nodes is negative to stay outside that range.
        /// </summary>
        Nodes = -1,
        ManualValue = 0,
        Aggregate = 1,
        Chart = 2,
        Map = 3,
        PlanWiseDiagram = 4,
        Image = 5,
        FeatureData = 6,
        Projection = 7,
        Budget = 8,
        ParticipationRate = 9,
        Equation = 10,
    }
}
