/*
 * Holds one user account's identity, role, postal address, contact and login details as plain
 * settable properties, with no logic or validation of its own.
 */
namespace BrisaRio.Core.Models.Users
{
    public class User
    {
        /// <summary>
        /// ID is nullable, unlike the Guid UserID, so a record can exist without a numeric key.
        /// </summary>
        public int? ID { get; set; }

        public Guid UserID { get; set; }

        public int SrNo { get; set; }
        public Guid UserRoleID { get; set; }

        public string FullName { get; set; }

        public string BuildingFlatNo { get; set; }
        public string FloorNo { get; set; }

        public string BuildingName { get; set; }

        public string RoadStreet { get; set; }
        public string AreaLocality { get; set; }

        public int? StateID { get; set; }

        public string City { get; set; }

        public string PinCode { get; set; }

        public string UserName { get; set; }

        public string UserPassword { get; set; }

        public string ContactPerson { get; set; }

        public string Designation { get; set; }

        public string MobileNo { get; set; }

        public string EmailID { get; set; }

        public string UserRole { get; set; }

        /// <summary>
        /// Null login or password-change dates mean no such event is recorded; CreatedDate is not
        /// nullable.
        /// </summary>
        public DateTime? LastLoginDate { get; set; }

        public DateTime? LastPasswordChangeDate { get; set; }

        public bool IsSystemDefined { get; set; }

        public DateTime CreatedDate { get; set; }

        public string UserStatus { get; set; }

        public string Remarks { get; set; }
    }
}
