/*
 * Reads financial-year rows from the PostgreSQL year_master table into YearMaster objects. Each
 * method builds a SQL string, hands it to PGSQLDataAccess.SQLExecuteReaderAsync for the "BrisaRio"
 * connection with an optional parameter-binding callback, and copies columns out of the returned
 * reader. GetYearByID gives one record, and GetYearMaster gives all rows ordered by id; both give
 * null when no rows come back. Exceptions are rethrown unchanged.
 */
using Npgsql;
using System.Collections.ObjectModel;
using BrisaRio.Core.Helper;

namespace BrisaRio.Core.Models.YearMasters;

public class YearMaster
{
    public int ID {  get; set; }
    public int ShortYear { get; set; }

    public string FinancialYear { get; set; }
    public string AssessmentYear { get; set; }
}

public class YearMasterService : IYearMasterService
{
    // Get Year by year id
    public async Task<YearMaster> GetYearByID(int id)
    {
        YearMaster yearMaster = new YearMaster();

        try
        {

            string query = string.Empty;

            query = @"
                        SELECT
                            id,
                            short_year,
                            financial_year,
                            assessment_year
                        FROM year_master
                        WHERE id = @id;";

            // The lambda receives the command and binds the requested id before it runs.
            using (NpgsqlDataReader sdr = await PGSQLDataAccess.SQLExecuteReaderAsync("BrisaRio",
                     query, CM =>
                     {
                         CM.Parameters.AddWithValue("ID", id);
                     }))
            {
                if (sdr is not null && sdr.HasRows)
                {
                    // If more than one row matched, each would overwrite the same object, so the
                    // last row read is returned.
                    while (sdr.Read())
                    {
                        yearMaster.ID = Convert.ToInt32(sdr["ID"]);
                        yearMaster.ShortYear = Convert.ToInt32(sdr["short_year"]);
                        yearMaster.FinancialYear = Convert.ToString(sdr["financial_year"]);
                        yearMaster.AssessmentYear = Convert.ToString(sdr["assessment_year"]);
                    }
                }
                else
                {
                    // A missing id yields null rather than an empty object, so callers must check
                    // for null.
                    yearMaster = null;
                }
            }

        }
        catch (Exception ex)
        {
            throw;
        }

        return yearMaster;
    }

    // Get all Year Masters
    public async Task<ObservableCollection<YearMaster>> GetYearMaster()
    {
        ObservableCollection<YearMaster> yearMasters = new ObservableCollection<YearMaster>();

        try
        {
            string query = string.Empty;
            query = @"SELECT y.id, y.short_year, y.financial_year, y.assessment_year
                    FROM year_master y ORDER BY y.id;";

            // Null is passed for the callback because this query takes no parameters.
            using (NpgsqlDataReader sdr = await PGSQLDataAccess.SQLExecuteReaderAsync("BrisaRio",
                     query, null))
            {
                if (sdr is not null && sdr.HasRows)
                {
                    while (sdr.Read())
                    {
                        // A new object per row keeps each collection entry distinct.
                        YearMaster yearMaster = new YearMaster();

                        yearMaster.ID = Convert.ToInt32(sdr["id"]);
                        yearMaster.ShortYear = Convert.ToInt32(sdr["short_year"]);
                        yearMaster.FinancialYear = Convert.ToString(sdr["financial_year"]);
                        yearMaster.AssessmentYear = Convert.ToString(sdr["assessment_year"]);
                        yearMasters.Add(yearMaster);
                    }
                }
                else
                {
                    // An empty table gives null, not an empty collection, so callers must check
                    // before iterating.
                    yearMasters = null;
                }
            }

        }
        catch (Exception ex)
        {
            throw;
        }

        return yearMasters;
    }
}
