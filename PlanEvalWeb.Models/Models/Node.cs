using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PlanEvalWeb.Models.Models
{
    public class Node
    {
        public int Id { get; set; }
        /// <summary>
        /// Unique across all projects, so a copied node needs a new Guid.
        /// </summary>
        [Index(IsUnique = true)]
        public Guid Guid { get; set; }
        public virtual Project Project { get; set; }
        public virtual Node Parent { get; set; }
        [StringLength(150)]
        public string Name { get; set; }
        public virtual ICollection<Permissions> Permissions { get; set; }
        public bool LeafNode { get; set; }
        /// <summary>
        /// Holds a PlanValueType number; Nodes (-1) and other values below ManualValue are not
        /// valid here.
        /// </summary>
        public int ValueType { get; set; }
        [StringLength(150)]
        public string ColumnName { get; set; }
        [StringLength(20)]
        public string Unit { get; set; }

        /// <summary> This member is used to link the ValueTable to the Node struct </summary> 
        public int NodeIndex { get; set; }
        /// <summary> The node's depth in the objective hierarchy. Values are 0, 1 or 2. </summary>
        public int NodeDepth { get; set; }
    }
}
