/*
 * Entity tying a named set of users to one project and one permissions record, identified by both
 * an integer Id and a Guid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace PlanEvalWeb.Models.Models
{
    public class Group
    {
        public int Id { get; set; }
        public virtual Project Project { get; set; }
        public virtual Permissions Permissions { get; set; }
        public virtual ICollection<User> Users { get; set; }
        public Guid Guid { get; set; }

        [StringLength(150)]
        public string Name { get; set; }
    }
}
