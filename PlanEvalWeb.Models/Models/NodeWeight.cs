/*
 * Entity holding one user's integer weight for a comparison between two nodes under a shared
 * parent node.
 */
using System.ComponentModel.DataAnnotations;

namespace PlanEvalWeb.Models.Models
{
    public class NodeWeight
    {
        public int Id { get; set; }
        public virtual Node Parent { get; set; }
        public virtual User User { get; set; }
        public virtual Node Node1 { get; set; }
        public virtual Node Node2 { get; set; }
        public int Weight { get; set; }
    }
}
