/*
 * Entity describing a project: its uniquely indexed Guid, its name, the weighting method for
 * objectives and for plans, and whether value function bounds are locked.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PlanEvalWeb.Models.Models
{
    public class Project
    {
        public int Id { get; set; }
        [Index(IsUnique = true)]
        public Guid ProjectGuid { get; set; }
        [StringLength(150)]
        public string Name { get; set; }
        public WeightType ObjectiveWeightType { get; set; }
        public WeightType PlanWeightType { get; set; }
        public bool LockValueFunctionBounds { get; set; }
    }
}
