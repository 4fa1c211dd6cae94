using System;

namespace Portal.Models
{
    /// <summary>
    /// Class for Password Configuration
    /// </summary>
    public class PasswordConfiguration
    {
        /// <summary>
        /// Class for pasword length
        /// </summary>
        public int PasswordLength { get; set; }

        /// <summary>
        /// Class for First letter 
        /// </summary>
        public string FirstLetter { get; set; }

        /// <summary>
        /// Class for Password containe
        /// </summary>
        public string PasswordContain { get; set; }
        /// <summary>
        /// Class for Maximum attempt
        /// </summary>
        public int MaxAttempt { get; set; }

        /// <summary>
        /// Class for password age day
        /// </summary>
        public int PasswordAgeDays { get; set; }

        /// <summary>
        /// Class for expiry notification
        /// </summary>
        public int ExpiryNotifyDays { get; set; }

        /// <summary>
        /// Class for CreatedBy
        /// </summary>
        public int CreatedBy { get; set; }
        
        /// <summary>
        /// Class for Created Date
        /// </summary>
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// Class for Modifiied By
        /// </summary>
        public int ModifiedBy { get; set; }

        /// <summary>
        /// Class for Modified Date
        /// </summary>
        public DateTime ModifiedDate { get;  set; }
    }
}
