/*
 * A contact row as shown in lists and edited in forms.
 */
namespace BrisaRio.Core.Models.ContactDetails
{
    public class ContactDetail
    {
        public int ID { get; set; }
        /// <summary>
        /// A display position, filled from the row's position when read.
        /// </summary>
        public int SrNo { get; set; }
        /// <summary>
        /// A selection flag for the list, with no matching column.
        /// </summary>
        public bool RecordSelected { get; set; }
        public Guid ContactDetailID { get; set; }
        /// <summary>
        /// The text fields default to empty text, not null.
        /// </summary>
        public string ContactName { get; set; } = string.Empty;
        public string EmailID { get; set; } = string.Empty;
        public string FullAddress { get; set; } = string.Empty;
        public string MobileNo { get; set; } = string.Empty;
        public string PhoneStdCode { get; set; } = string.Empty;
        public string PhoneNo { get; set; } = string.Empty;
    }
}
