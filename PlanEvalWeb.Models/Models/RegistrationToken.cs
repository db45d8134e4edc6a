/*
 * Entity for a uniquely indexed token string of up to 24 characters that grants a permissions
 * record and a group to join, with a flag marking it single-use.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PlanEvalWeb.Models.Models
{
    public class RegistrationToken
    {
        public int Id { get; set; }
        [StringLength(24)]
        [Index(IsUnique = true)]
        public string Token { get; set; }
        public virtual Permissions PermissionToGet { get; set; }
        public virtual Group GroupToJoin { get; set; }
        public bool SingleRegistration { get; set; }
    }
}
