/*
 * Entities for a user's value function in a project: a curve type and an X range, plus point rows
 * that each must reference their owning function.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PlanEvalWeb.Models.Models
{
    public class ValueFunction
    {
        public int Id { get; set; }
        public virtual Project Project { get; set; }
        public virtual User User { get; set; }

        // Input parameters
        [StringLength(150)]
        public string Name { get; set; }
        public CurveFitting.FunctionType FunctionType { get; set; }
        public float MinX { get; set; }
        public float MaxX { get; set; }
        /// <summary>
        /// This property is not virtual, so Entity Framework will not lazy-load these points.
        /// </summary>
        public List<ValueFunctionPoint> Points { get; set; }
    }

    public class ValueFunctionPoint
    {
        public int Id { get; set; }
        [Required]
        public virtual ValueFunction ValueFunction { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
    }
}
