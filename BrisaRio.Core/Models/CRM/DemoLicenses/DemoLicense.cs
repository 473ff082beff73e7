using System;
using System.ComponentModel.DataAnnotations;

namespace BrisaRio.Core.Models.CRM.DemoLicenses
{
    /// <summary>
    /// On the non-nullable int and DateTime members, Required is satisfied by any value. A default
    /// 0 UserID or ProductID therefore passes validation.
    /// </summary>
    public class DemoLicense
    {
        #region Constructors
        public DemoLicense() { }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets the user ID.
        /// </summary>
        [Required(ErrorMessage = "User ID is required")]
        public int UserID { get; set; }

        /// <summary>
        /// Gets or sets the lead ID.
        /// </summary>
        public int LeadID { get; set; }

        /// <summary>
        /// Gets or sets the client ID.
        /// </summary>
        public int ClientID { get; set; }

        /// <summary>
        /// Gets or sets the client name.
        /// </summary>
        public string? ClientName { get; set; }

        /// <summary>
        /// Gets or sets the product ID.
        /// </summary>
        [Required(ErrorMessage = "Product ID is required")]
        public int ProductID { get; set; }

        /// <summary>
        /// Gets or sets the product name.
        /// </summary>
        public string? ProductName { get; set; }

        /// <summary>
        /// Gets or sets the machine ID.
        /// </summary>
        [DataType(DataType.Text)]
        public string? MachineID { get; set; }

        /// <summary>
        /// Gets or sets the activation date.
        /// </summary>
        public DateTime? ActivationDate { get; set; }

        /// <summary>
        /// Gets or sets the license status.
        /// </summary>
        [Required(ErrorMessage = "License Status is required")]
        [DataType(DataType.Text)]
        [StringLength(50, ErrorMessage = "The {0} value cannot exceed {1} characters. ")]
        public string LicenseStatus { get; set; }

        /// <summary>
        /// Gets or sets the partner name.
        /// </summary>
        public string? PartnerName { get; set; }

        /// <summary>
        /// Gets or sets the created date.
        /// </summary>
        [Required(ErrorMessage = "Created Date is required")]
        [DataType(DataType.DateTime)]
        [DisplayFormat(DataFormatString = "{0:dd/MM/yyyy hh:mm:ss tt}", ApplyFormatInEditMode = true)]
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// Gets or sets the updated date.
        /// </summary>
        [DataType(DataType.DateTime)]
        [DisplayFormat(DataFormatString = "{0:dd/MM/yyyy hh:mm:ss tt}", ApplyFormatInEditMode = true)]
        public DateTime? UpdatedDate { get; set; }

        /// <summary>
        /// Gets or sets the created by.
        /// </summary>
        [DataType(DataType.Text)]
        [StringLength(100, ErrorMessage = "The {0} value cannot exceed {1} characters. ")]
        public string? CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets the updated by.
        /// </summary>
        [DataType(DataType.Text)]
        [StringLength(100, ErrorMessage = "The {0} value cannot exceed {1} characters. ")]
        public string? UpdatedBy { get; set; }

        /// <summary>
        /// Gets or sets the remarks.
        /// </summary>
        [DataType(DataType.Text)]
        public string? Remarks { get; set; }

        #endregion
    }
}
