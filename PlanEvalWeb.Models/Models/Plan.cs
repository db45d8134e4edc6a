/*
 * Entity naming a plan within a project, keyed by an integer Id and also carrying a Guid.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PlanEvalWeb.Models.Models
{
    public class Plan
    {
        public int Id { get; set; }
        public Guid Guid { get; set; }
        public virtual Project Project { get; set; }
        [StringLength(150)]
        public string Name { get; set; }
    }
}
