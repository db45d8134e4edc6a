/*
 * Entity storing a plan's numeric value and year for one node in one period, with an optional
 * linked image.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PlanEvalWeb.Models.Models
{
    public class PlanValue
    {
        /// <summary>
        /// NodeId and PlanId are the foreign keys behind the Node and Plan navigation properties
        /// below.
        /// </summary>
        [Key]
        [ForeignKey("Node")]
        public int NodeId { get; set; }

        [Key]
        [ForeignKey("Plan")]
        public int PlanId { get; set; }

        [Key]
        public int Period { get; set; }

        public double Year { get; set; }
        public double Value { get; set; }

        public virtual Image Image { get; set; }
        public virtual Node Node { get; set; }
        public virtual Plan Plan { get; set; }
    }
}
