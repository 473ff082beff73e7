/*
 * Saves, lists and deletes rows of the client_pc_details table through PGSQLDataAccess, always
 * under the "BrisaRio" connection name. Each method builds a parameterized SQL statement, passes a
 * callback that adds the parameters, and turns the scalar, reader or row count into a result.
 * Outcomes come back as a success flag with a fixed message, or as a collection of ClientPCDetail
 * objects. Database errors are not turned into a false flag; they are rethrown to the caller.
 */
using System;
using System.Threading.Tasks;
using BrisaRio.Core.Helper;
using System.Data.Common;
using System.Collections.ObjectModel;

namespace BrisaRio.Core.Models.ClientPCDetails
{
    public class ClientPCDetailService : IClientPCDetailService
    { 

        /// <summary>
        /// The returned ID is whatever the INSERT hands back through RETURNING client_pc_detail_id.
        /// If the scalar is null or DBNull, the ID is Guid.Empty and success is false.
        /// </summary>
        public async Task<(bool? success, string message, Guid? insertedID)> SaveClientPCDetail(ClientPCDetail clientPCDetail)
        {
            bool? success = false;
            var message = string.Empty;
            Guid? insertedID;
            try
            {
                var query = string.Empty;
                // entry_date comes from the database server's NOW(), so the client's clock has no
                // effect on it.
                query = $@"INSERT INTO client_pc_details (
                            client_pc_name, 
                            client_pc_mac_id, 
                            client_pc_ip, 
                            entry_date                           
                            )
                            VALUES (
                            @client_pc_name, 
                            @client_pc_mac_id, 
                            @client_pc_ip, 
                            NOW()                            
                            )
                          RETURNING client_pc_detail_id;";


                var result = await PGSQLDataAccess.SQLExecuteScalarAsync("BrisaRio", query, CM =>
                {
                    // Null and empty strings both become DBNull, so the column stores NULL. For
                    // example, a ClientPCName of "" is written as NULL, not as an empty string.
                    CM.Parameters.AddWithValue("client_pc_name", clientPCDetail.ClientPCName != null && !string.IsNullOrEmpty(clientPCDetail.ClientPCName) ? clientPCDetail.ClientPCName : DBNull.Value);
                    CM.Parameters.AddWithValue("client_pc_mac_id", clientPCDetail.ClientPCMacID != null && !string.IsNullOrEmpty(clientPCDetail.ClientPCMacID) ? clientPCDetail.ClientPCMacID : DBNull.Value);
                    CM.Parameters.AddWithValue("client_pc_ip", clientPCDetail.ClientPCIP != null && !string.IsNullOrEmpty(clientPCDetail.ClientPCIP) ? clientPCDetail.ClientPCIP : DBNull.Value);
                });

                if (result != null && result != DBNull.Value)
                {
                    // A direct cast, so the scalar must already be a Guid; any other type throws
                    // InvalidCastException to the caller.
                    insertedID = (Guid)result;
                    success = true;
                    message = "Saved Successfully";
                }
                else
                {
                    insertedID = Guid.Empty;
                    success = false;
                    message = "Save Failed";
                }
            }
            catch (Exception)
            {
                throw;
            }
            return (success, message, insertedID);
        }

        /// <summary>
        /// When the query returns no rows, or the reader is null, the result is null rather than an
        /// empty collection, so callers must check for null before using it.
        /// </summary>
        public async Task<ObservableCollection<ClientPCDetail>> GetClientPCDetails()
        {
            var clientPCDetails = new ObservableCollection<ClientPCDetail>();
            try
            {
                var query = string.Empty;
                query = $@"SELECT id, 
                            client_pc_detail_id,
                            client_pc_name, 
                            client_pc_mac_id, 
                            client_pc_ip, 
                            entry_date
                            FROM client_pc_details;";


                // Passing null as the callback means the statement runs without parameters. The
                // using block disposes the reader once the loop ends.
                using (var sdr = await PGSQLDataAccess.SQLExecuteReaderAsync("BrisaRio", query, null))
                {
                    if (sdr != null && sdr.HasRows)
                    {
                        while (sdr.Read())
                        {
                            var clientPCDetail = new ClientPCDetail();

                            // id and client_pc_detail_id are converted without a DBNull check, so
                            // both columns must be non-NULL in every row.
                            clientPCDetail.ID = Convert.ToInt32(sdr["id"]);
                            clientPCDetail.ClientPCDetailID = (Guid)sdr["client_pc_detail_id"];
                            // Convert.ToString turns DBNull into an empty string, so a NULL column
                            // (such as one saved as NULL above) reads back as "".
                            clientPCDetail.ClientPCName = Convert.ToString(sdr["client_pc_name"]) ?? string.Empty;
                            clientPCDetail.ClientPCMacID = Convert.ToString(sdr["client_pc_mac_id"]) ?? string.Empty;
                            clientPCDetail.ClientPCIP = Convert.ToString(sdr["client_pc_ip"]) ?? string.Empty;
                            // entry_date is the only column mapped to null when it is NULL in the
                            // database.
                            clientPCDetail.EntryDate = sdr["entry_date"] != DBNull.Value ? Convert.ToDateTime(sdr["entry_date"]) : null;

                            clientPCDetails.Add(clientPCDetail);
                        }
                    }
                    else
                    {
                        clientPCDetails = null;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return clientPCDetails;
        }

        public async Task<(bool? success, string message)> DeleteClientPCDetail(Guid clientPCDetailID)
        {
            bool? success = false;
            var message = string.Empty;
            try
            {
                var query = string.Empty;
                query = $@"
                        DELETE FROM client_pc_details
                        WHERE client_pc_detail_id = @client_pc_detail_id;";


                var rowsAffected = await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", query, CM =>
                {
                    CM.Parameters.AddWithValue("client_pc_detail_id", clientPCDetailID);
                });

                // A Guid that matches no row deletes nothing and reports "Delete Failed". The
                // count includes every matching row.
                if (rowsAffected > 0)
                {
                    success = true;
                    message = "Deleted Successfully";
                }
                else
                {
                    success = false;
                    message = "Delete Failed";
                }
            }
            catch (Exception)
            {
                throw;
            }
            return (success, message);
        }
    }
}
