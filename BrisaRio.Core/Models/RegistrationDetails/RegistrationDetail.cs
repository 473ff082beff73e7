/*
 * A plain data holder for one registration: sign-in fields, personal and company names, tax
 * numbers, a postal address, phone and mail contacts, and tracking dates and status. Every
 * property is nullable, so a partly filled record can be held. No shown code reads or writes it,
 * so any rule on required fields has to be enforced wherever it is used.
 */
namespace BrisaRio.Core.Models.RegistrationDetails
{
    public class RegistrationDetail
    {
        public int ID { get; set; }
        public string? RegistrationType { get; set; }
        public string? UserName { get; set; }
        public string? Password { get; set; }
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        public string? CompanyName { get; set; }
        public string? GSTIN { get; set; }
        public DateTime? GSTINWEF { get; set; }
        public string? PANNo { get; set; }
        public string? ClientType { get; set; }
        public string? Industry { get; set; }
        public string? Profession { get; set; }
        public string? ContactPerson { get; set; }
        public string? BlockFlatNo { get; set; }
        public string? BuildingName { get; set; }
        public string? StreetRoad { get; set; }
        public string? AreaLocality { get; set; }
        /// <summary>
        /// StateID is a nullable integer rather than a state name, so an unset state stays null
        /// instead of becoming 0.
        /// </summary>
        public int? StateID { get; set; }
        public string? City { get; set; }
        public string? PinCode { get; set; }
        public string? PhoneNo { get; set; }
        public string? MobileNo { get; set; }
        public string? EmailID { get; set; }
        public string? PartnerName { get; set; }
        public DateTime? RegistrationDate { get; set; }
        public DateTime? AnalyticsDate { get; set; }
        public string? ClientStatus { get; set; }
    }
}
