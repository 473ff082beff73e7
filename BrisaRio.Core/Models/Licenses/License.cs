/*
 * Describes one license record, and the data-annotations validator checks its product id, product
 * type and license status.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace BrisaRio.Core.Models.Licenses
{
    public class License
    {
        public int ID { get; set; }

        /// <summary>
        /// An int can never be null, so Required does not reject 0 and a zero product id passes
        /// validation.
        /// </summary>
        [Required(ErrorMessage = "Product ID is required")]
        public int ProductID { get; set; }

        public string? LicenseType { get; set; }

        /// <summary>
        /// {0} is filled with the member name and {1} with 50, so a 51-character value gives "The
        /// ProductType value cannot exceed 50 characters."
        /// </summary>
        [DataTypeAttribute(DataType.Text)]
        [Required(ErrorMessage = "Product Type is required")]
        [StringLength(50, ErrorMessage = "The {0} value cannot exceed {1} characters. ")]
        public string? ProductType { get; set; }

        public string? ProductKey { get; set; }

        [DataTypeAttribute(DataType.Text)]
        public string? MachineID { get; set; }

        [DataTypeAttribute(DataType.Text)]
        public string? ActivationID { get; set; }

        public DateTime? ActivationDate { get; set; }
        
        public DateTime? DemoDate { get; set; }

        [DataTypeAttribute(DataType.Text)]
        [Required(ErrorMessage = "License Status is required")]
        [StringLength(50, ErrorMessage = "The {0} value cannot exceed {1} characters. ")]
        public string? LicenseStatus { get; set; }

        [DataTypeAttribute(DataType.Text)]
        public string? Remarks { get; set; }
    }
}
