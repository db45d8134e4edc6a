using System.Collections.Generic;

namespace PlanEvalWeb.Models.Models
{
    public class Permissions
    {
        public int Id { get; set; }
        public virtual Project Project { get; set; }
        /// <summary>
        /// List of users with specific permissions for this permissions object.
        /// </summary>
        public virtual ICollection<User> User { get; set; }
        /// <summary>
        /// Many-to-many with Node.Permissions, giving the objective nodes this object covers.
        /// </summary>
        public virtual ICollection<Node> Nodes { get; set; }
    }
}
