using System;
using System.ComponentModel.DataAnnotations;

namespace Portal.Models
{
    /// <summary>
    /// Class for User Details
    /// </summary>
    public class Users
    {
        /// <summary>
        /// Class for UserId
        /// </summary>
        [Key]
        public int UserId { get; set; }

       
        /// <summary>
        /// Class for FirstName
        /// </summary>
        [Required]
        public string FirstName { get; set; }

        /// <summary>
        /// Class for MiddleName
        /// </summary>
        public string MiddleName { get; set; }

        /// <summary>
        /// Class for LastName
        /// </summary>
        [Required]
        public string LastName { get; set; }

        /// <summary>
        /// Class for NickName
        /// </summary>
        [Required]
        public string NickName { get; set; }

        /// <summary>
        /// Class for DisplayName
        /// </summary>
        public string DisplayName { get; set; }
     
        /// <summary>
        /// Class for Mobile
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// Class for IsAdmin
        /// </summary>
        public bool IsAdmin { get; set; }

        /// <summary>
        /// Class for Working Lacation
        /// </summary>
        public string WorkingLocation { get; set; }

        /// <summary>
        /// Class for DOB
        /// </summary>
        public DateTime DOB { get; set; }

        /// <summary>
        /// Class for OfficeNumber
        /// </summary>
        public string OfficeNumber { get; set; }

        /// <summary>
        /// Class for OfficeNumberExt
        /// </summary>
        public string OfficeNumberExt { get; set; }

        /// <summary>
        /// Class for DirectNumber
        /// </summary>
        public string DirectNumber { get; set; }

        /// <summary>
        /// Class for Email
        /// </summary>
        [Required]
        public string Email { get; set; }

        /// <summary>
        /// Class for EmpId
        /// </summary>
        [Required]
        public string EmpId { get; set; }

        /// <summary>
        /// Class for RoleId
        /// </summary>
        [Required]
        public int RoleId { get; set; }

        /// <summary>
        /// Class for Group Id
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// Class for reporting to Id
        /// </summary>
        public int ReportingToId { get; set; }

        /// <summary>
        /// Class for Team
        /// </summary>
        public string Team { get; set; }
        
        /// <summary>
        /// Class for DateOfJoin
        /// </summary>
        public DateTime DateOfJoin { get; set; }

        /// <summary>
        ///  Class for IsActive
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Class for IsBlocked
        /// </summary>
        public bool IsBlocked { get; set; }

        /// <summary>
        /// Class for IsApproved
        /// </summary>
        public bool IsApproved { get; set; }


        /// <summary>
        /// Class for Password
        /// </summary>
        [Required]
        public string Password { get; set; }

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
        /// Class  for ModifiedDate
        /// </summary>
        public DateTime ModifiedDate { get; set; } 
    }
}
