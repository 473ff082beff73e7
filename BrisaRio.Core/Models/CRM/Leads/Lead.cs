/*
 * A CRM lead record, sent as the JSON body when a lead is saved or updated.
 */
namespace BrisaRio.Core.Models.CRM.Leads
{
    public class Lead
    {
        /// <summary>
        /// The lead's number on the server; UpdateLead takes its id separately for the query
        /// string.
        /// </summary>
        public int ID { get; set; }
        public int PartnerID { get; set; }
        public int UserID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CompanyName { get; set; }
        public string GSTIN { get; set; }
        public string PANNo { get; set; }
        public string ContactPerson { get; set; }
        public string Industry { get; set; }
        public string Profession { get; set; }
        public string ProductCategory { get; set; }
        public string ProductModule { get; set; }
        public string ClientType { get; set; }
        public string LeadSource { get; set; }
        public string BlockFlatNo { get; set; }
        public string BuildingName { get; set; }
        public string StreetRoad { get; set; }
        public string AreaLocality { get; set; }
        public string City { get; set; }
        /// <summary>
        /// Non-nullable, so a lead always sends a state, 0 when none is set.
        /// </summary>
        public int StateID { get; set; }
        /// <summary>
        /// A number here, unlike Client.PinCode; a leading zero would be lost.
        /// </summary>
        public int PinCode { get; set; }
        public string PhoneNo { get; set; }
        public string MobileNo1 { get; set; }
        public string EmailID1 { get; set; }
        /// <summary>
        /// The follow-up and demo dates are nullable and are sent empty when unset.
        /// </summary>
        public DateTime? FollowupDate { get; set; }
        public DateTime? DemoStartDate { get; set; }
        public DateTime? DemoEndDate { get; set; }
        public string LeadStatus { get; set; }
        public string DemoGivenBy { get; set; }
    }
}
