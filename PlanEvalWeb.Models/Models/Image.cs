/*
 * Entity recording an image by name within a project, with the name capped at 37 characters and
 * indexed as unique.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PlanEvalWeb.Models.Models
{
    public class Image
    {
        public int Id { get; set; }
        public virtual Project Project { get; set; }

        [StringLength(37)]
        [Index(IsUnique = true)]
        public string ImageName { get; set; }

    }
}
