using System;
using System.ComponentModel.DataAnnotations;

namespace Portal.Models
{
    /// <summary>
    /// Class for AccessControlDetails
    /// </summary>
    public class AccessControl
    {
        /// <summary>
        /// Class for AccessId
        /// </summary>
        [Key]
        public int AccessId { get; set; }

         /// <summary>
        /// Class for ModuleName
        /// </summary>
        [Required]
        public string ModuleName { get; set; }

        /// <summary>
        /// Class for Roles Id
        /// </summary>
        [Required]
        public int RolesId { get; set; }

        /// <summary>
        /// Class for ViewRights
        /// </summary>
        public string ViewRights { get; set; }

        /// <summary>
        /// Class for EditRights
        /// </summary>
        public string EditRights { get; set; }

        /// <summary>
        /// Class for AddRights
        /// </summary>
        public string AddRights { get; set; }

        /// <summary>
        /// Class for DeleteRights
        /// </summary>
        public string DeleteRights { get; set; }

        /// <summary>
        /// Class for ActionClone
        /// </summary>
        public bool ActionClone { get; set; }

        /// <summary>
        /// Class for ActionExport
        /// </summary>
        public bool ActionExport { get; set; }
        
        /// <summary>
        /// Class for Action Archive
        /// </summary>
        public bool ActionArchive { get; set; }

        /// <summary>
        /// Class for CreatedBy
        /// </summary>
        public int CreatedBy { get; set; }

        /// <summary>
        /// Class for CreatedDate
        /// </summary>
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// Class for ModifiedBy
        /// </summary>
        public int ModifiedBy { get; set; }

        /// <summary>
        /// Class for ModifiedDate
        /// </summary>
        public DateTime ModifiedDate { get; set; }
    }
}
