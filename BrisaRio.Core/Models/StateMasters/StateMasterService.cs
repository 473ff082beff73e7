/*
 * Loads every row of state_master, sorted by state_name, as a list of choices, optionally with a
 * "Select" entry at the top. It returns null rather than an empty collection when the table has no
 * rows, and it rethrows any database error.
 */
using System.Collections.ObjectModel;
using BrisaRio.Core.Helper;

namespace BrisaRio.Core.Models.StateMasters
{
    public class StateMasterService : IStateMasterService
    {
        public async Task<ObservableCollection<StateMaster>?> GetStates(bool addSelect)
        {
            ObservableCollection<StateMaster> stateMasters = new ObservableCollection<StateMaster>();
            try
            {
                string? query = string.Empty;

                query = @"
                        SELECT
                            id,                           
                            state_name,
                            short_name                                                      
                        FROM state_master
                        ORDER BY state_name ASC;";

                using (var sdr = await PGSQLDataAccess.SQLExecuteReaderAsync("BrisaRio", query, null))
                {
                    if (sdr != null && sdr.HasRows)
                    {
                        while (sdr.Read())
                        {
                            StateMaster stateMaster = new StateMaster();

                            stateMaster.ID = Convert.ToInt32(sdr["id"]);
                            // Convert.ToString turns NULL columns into empty strings, so StateName
                            // and ShortName are never null for rows read from the table.
                            stateMaster.StateName = Convert.ToString(sdr["state_name"]);
                            stateMaster.ShortName = Convert.ToString(sdr["short_name"]);
                            stateMasters.Add(stateMaster);
                        }
                    }
                    else
                    {
                        // Setting the collection to null also skips the placeholder below, because
                        // Insert is reached through ?. and so an empty table gives null even when
                        // addSelect is true.
                        stateMasters = null;
                    }
                }
                if (addSelect)
                {
                    // The placeholder has ID 0 and no ShortName, so a chosen ID of 0 means no
                    // state was picked. For example, with states A and B stored, the result is
                    // Select(0), A, B.
                    StateMaster stateMaster = new StateMaster();
                    stateMaster.ID = 0;
                    stateMaster.StateName = "Select";
                    stateMasters?.Insert(0, stateMaster);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return stateMasters;
        }
    }
}
