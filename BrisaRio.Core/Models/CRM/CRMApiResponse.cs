/*
 * Holds the fields of a result from a CRM call: a status code, a message, payload text and a
 * nested error, plus sign-in details such as tokens, user identity, role and several expiry
 * values. It has no logic of its own, so whatever fills it decides which fields carry values.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace BrisaRio.Core.Models.CRM
{
    public class CRMApiResponse
    {
        public int status_cd { get; set; }

        public string message { get; set; }

        public string data { get; set; }

        public Error error { get; set; }

        public string Token { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string DisplayName { get; set; }

        public string UserName { get; set; }

        public string UserRole { get; set; }

        public int UserID { get; set; }

        public int UserRoleID { get; set; }

        public TimeSpan Validity { get; set; }

        public string RefreshToken { get; set; }

        public string EmailID { get; set; }

        public Guid GuidId { get; set; }

        /// <summary>
        /// DataType is only a display and validation hint and does not change how the DateTime is
        /// stored or converted.
        /// </summary>
        [DataType(DataType.DateTime)]
        public DateTime ExpiredTime { get; set; }

        [DataType(DataType.DateTime)]
        public DateTime Expiration { get; set; }

        public int TokenExpiry { get; set; }

        [DataType(DataType.DateTime)]
        public DateTime TokenDateTime { get; set; }

        [DataType(DataType.DateTime)]
        public DateTime TokenExpiryDateTime { get; set; }


        public class Error
        {
            public string message { get; set; }

            public string error_cd { get; set; }

            public string errorexception { get; set; }
        }
    }
}
