using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Microsoft.AspNet.Identity;
using PlanEvalWeb.Data.Data;
using PlanEvalWeb.Models.Models;

namespace PlanEvalWeb.Utilities {
    /// <summary>
    /// A user reaches projects and nodes through their own Permissions and their Groups' Permissions.
    /// </summary>
    public class PlanEvalDbHelper {
        private readonly PlanEvalDbContext _context;

        public PlanEvalDbHelper(PlanEvalDbContext context) {
            _context = context;
        }

        /// <summary>
        /// The signed-in user, or null when nobody is signed in.
        /// </summary>
        public User GetUser(IIdentity identity) {
            var userId = identity.GetUserId();
            return userId == null ? null : _context.Users.Find(userId);
        }

        private List<Permissions> getPermissions(IIdentity identity) {
            var user = GetUser(identity);
            if(user == null) {
                return new List<Permissions>();
            }
            return user.Permissions.Concat(user.Groups.Where(g => g.Permissions != null).Select(g => g.Permissions)).ToList();
        }

        /// <summary>
        /// Null when there is no user or the user has no project.
        /// </summary>
        public IEnumerable<Project> GetUserProjects(IIdentity identity) {
            var projects = getPermissions(identity).Select(p => p.Project).Distinct().OrderBy(p => p.Id).ToList();
            return projects.Any() ? projects : null;
        }

        /// <summary>
        /// Null when the user holds no Permissions in the project.
        /// </summary>
        public IEnumerable<Node> GetProjectNodesForUser(IIdentity identity, int projectId) {
            var permissions = getPermissions(identity).Where(p => p.Project.Id == projectId).ToList();
            return permissions.Any() ? permissions.SelectMany(p => p.Nodes).Distinct().OrderBy(n => n.Id).ToList() : null;
        }

        public IList<Guid> GetAllNodeGuidsForUser(IIdentity identity) {
            return getPermissions(identity).SelectMany(p => p.Nodes).Select(n => n.Guid).Distinct().ToList();
        }

        /// <summary>
        /// False for a missing node and for a node outside the user's Permissions.
        /// </summary>
        public bool CanAccessNode(IIdentity identity, Node node) {
            return node != null && GetAllNodeGuidsForUser(identity).Contains(node.Guid);
        }

        public Node GetNode(int id) {
            return _context.Nodes.Find(id);
        }
    }
}
