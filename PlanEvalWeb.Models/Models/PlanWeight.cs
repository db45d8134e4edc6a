/*
 * Entity holding one user's integer weight for a comparison between two plans under a parent node,
 * with a linked value function.
 */
using System.ComponentModel.DataAnnotations;

namespace PlanEvalWeb.Models.Models
{
    public class PlanWeight
    {
        public int Id { get; set; }
        public virtual Node Parent { get; set; }
        public virtual User User { get; set; }
        public virtual Plan Plan1 { get; set; }
        public virtual Plan Plan2 { get; set; }
        public int Weight { get; set; }
        public ValueFunction ValueFunction { get; set; }
    }
}
