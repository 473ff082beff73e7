/*
 * Provides static lookups over the in-memory TorvaDorMasterTables.YearMaster and StateMaster
 * lists, two string converters between the "2022-2023" and "2022-23" year forms, and an async read
 * of the database version through PGSQLDataAccess. Every table lookup checks its list for null,
 * then returns the first row whose key matches. A missing list gives the method's starting empty
 * string or 0, while no match gives FirstOrDefault's default, which is null for string results.
 * Each try/catch only rethrows with throw;, so exceptions reach the caller with their stack trace
 * intact.
 */
#nullable enable
using BrisaRio.Core.Models.StateMasters;
using BrisaRio.Core.Models.YearMasters;
using System.Collections.ObjectModel;

namespace BrisaRio.Core.Helper
{
    public class BrisaRioFunctions
    {
        public const string ProductName = "BrisaRio";
        public const string DatabaseName = "BrisaRio";
        public const string LatestBrisaRioDBVersion = "1.0.0.1";
        /// <summary>
        /// A null table gives string.Empty, but an ID with no row gives null, so callers may see
        /// either one for "not found".
        /// </summary>
        public static string GetFullYearByYearID(int yearID)
        {
            string strFullYear = string.Empty;
            try
            {
                if (TorvaDorMasterTables.YearMaster != null)
                {
                    strFullYear = TorvaDorMasterTables.YearMaster.Where(p => p.ID.Equals(yearID))
                                                                .Select(p => p?.FinancialYear).FirstOrDefault();
                }
                return strFullYear;
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// Matches with string ==, which is exact and case-sensitive; a null table or no match both
        /// return 0.
        /// </summary>
        public static int GetYearIDByAssessmentYear(string assessmentYear)
        {
            int intYearID = 0;
            try
            {
                if (TorvaDorMasterTables.YearMaster != null)
                {
                    intYearID = TorvaDorMasterTables.YearMaster.Where(p => p?.AssessmentYear == assessmentYear)
                                                                .Select(p => p.ID).FirstOrDefault();
                }
                return intYearID;
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// Returns the row's ShortYear as an int, or 0 when the table is null or the ID is absent.
        /// </summary>
        public static int GetShortYearByYearID(int yearID)
        {
            int intShortYear = 0;
            try
            {
                if (TorvaDorMasterTables.YearMaster != null)
                {
                    intShortYear = TorvaDorMasterTables.YearMaster.AsEnumerable().Where(p => p.ID.Equals(yearID))
                                                                            .Select(p => p.ShortYear).FirstOrDefault();
                }
                return intShortYear;
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// Copies the states into a new collection and inserts an ID 0 "Select" placeholder at
        /// index 0, so real states start at index 1 and the master list itself is left unchanged. A
        /// null table returns an empty collection with no placeholder.
        /// </summary>
        public static ObservableCollection<StateMaster> GetAllStates()
        {
            ObservableCollection<StateMaster> stateLists = new();

            try
            {
                if (TorvaDorMasterTables.StateMaster != null)
                {
                    stateLists = new ObservableCollection<StateMaster>(TorvaDorMasterTables.StateMaster);
                    stateLists.Insert(0, new StateMaster { ID = 0, StateName = "Select" });
                }
            }
            catch (System.Exception) { throw; }

            return stateLists;
        }

        /// <summary>
        /// Keeps at most seven rows with the greatest FinancialYear strings; the sort compares
        /// text, so it is chronological only while every value has the same format.
        /// </summary>
        public static ObservableCollection<YearMaster> GetFinYearList()
        {
            ObservableCollection<YearMaster> lstFinYear = new();

            try
            {
                if (TorvaDorMasterTables.YearMaster != null)
                    lstFinYear = new ObservableCollection<YearMaster>(TorvaDorMasterTables.YearMaster?
                        .OrderByDescending(r => r.FinancialYear).Take(7) ?? Enumerable.Empty<YearMaster>());
            }
            catch (System.Exception) { throw; }

            return lstFinYear;
        }

        /// <summary>
        /// Although the return type is nullable, a null table and an unmatched finYear both return
        /// 0, never null.
        /// </summary>
        public static int? GetYearIDByFinYear(string finYear)
        {
            int? intYearID = 0;
            try
            {
                if (TorvaDorMasterTables.YearMaster != null)
                {
                    intYearID = TorvaDorMasterTables.YearMaster.AsEnumerable().Where(p => p.FinancialYear == finYear)
                                                                            .Select(p => p.ID).FirstOrDefault();
                }
                return intYearID;
            }
            catch (System.Exception) { throw; }
        }

        public static string GetFinYearByYearID(int yearID)
        {
            string strFinYear = string.Empty;
            try
            {
                if (TorvaDorMasterTables.YearMaster != null)
                {
                    strFinYear = TorvaDorMasterTables.YearMaster.AsEnumerable().Where(p => p.ID == yearID)
                                                                            .Select(p => p.FinancialYear).FirstOrDefault();
                }
                return strFinYear;
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// Is the reverse of GetYearIDByAssessmentYear; returns null when no row has this ID.
        /// </summary>
        public static string GetAssessmentYearByYearID(int yearID)
        {
            string strAssessmentYear = string.Empty;
            try
            {
                if (TorvaDorMasterTables.YearMaster != null)
                {
                    strAssessmentYear = TorvaDorMasterTables.YearMaster.AsEnumerable().Where(p => p.ID == yearID)
                                                                            .Select(p => p.AssessmentYear).FirstOrDefault();
                }
                return strAssessmentYear;
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// Keeps the start year and drops the first two characters of the end year. Null input or a
        /// value without exactly one hyphen returns string.Empty, and an end part shorter than two
        /// characters makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        public static string GetShortYearByFullYear(string fullYear)
        {
            string strShortYear = string.Empty;
            try
            {
                if (fullYear != null)
                {
                    // Split into two parts: "2022" and "2023"
                    var parts = fullYear.Split('-');
                    if (parts.Length == 2)
                    {
                        // Get the first part (start year) and last two digits of the second part (end year)
                        string firstPart = parts[0];
                        string lastTwoDigits = parts[1].Substring(2);
                        // Combine them to get "2022-23"
                        strShortYear = firstPart + "-" + lastTwoDigits;
                    }
                }
            }
            catch (System.Exception) { throw; }

            return strShortYear;
        }

        /// <summary>
        /// Takes the century from the start year, so "2022-23" becomes "2022-" + "20" + "23" =
        /// "2022-2023". The end part is appended as given, so it must already be the two-digit
        /// form.
        /// </summary>
        public static string GetFullYearByShortYear(string shortYear)
        {
            string strFullYear = string.Empty;
            try
            {
                if (shortYear != null)
                {
                    // Split into two parts: "2022" and "23"
                    var parts = shortYear.Split('-');
                    if (parts.Length == 2)
                    {
                        // Get the first part (start year) and the two digits of the second part (end year)
                        string firstPart = parts[0];
                        string lastTwoDigit = parts[1];
                        // Combine them to get "2022-2023"
                        strFullYear = firstPart + "-" + firstPart.Substring(0,2) + lastTwoDigit;
                    }
                }
            }
            catch (System.Exception) { throw; }

            return strFullYear;
        }

        public static string GetStateNameByITStateID(int itStateID)
        {
            string strStateName = string.Empty;
            try
            {
                if (TorvaDorMasterTables.StateMaster != null)
                {
                    strStateName = TorvaDorMasterTables.StateMaster.AsEnumerable().Where(p => p.ID == itStateID)
                                                                            .Select(p => p.StateName).FirstOrDefault();
                }
                return strStateName;
            }
            catch (System.Exception) { throw; }
        }

        public static async Task<int> GetDatabaseVersion(string databaseName)
        {
            int intDbVersion = 0;
            try
            {
                string strQry = "Select REPLACE(db_version,'.','') from db_version";
                intDbVersion = System.Convert.ToInt32(await PGSQLDataAccess.SQLExecuteScalarAsync(databaseName, strQry));
            }
            catch (System.Exception) { throw; }

            return intDbVersion;
        }
    }
}
