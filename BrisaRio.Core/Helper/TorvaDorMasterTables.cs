/*
 * Holds state and year master lists in static properties shared by the whole process.
 * SetMasterTables reloads them from their services.
 */
using System.Collections.ObjectModel;
using BrisaRio.Core.Models.StateMasters;
using BrisaRio.Core.Models.YearMasters;

namespace BrisaRio.Core.Helper
{
    public class TorvaDorMasterTables
    {
        public static ObservableCollection<StateMaster> StateMaster { get; set; }
        public static ObservableCollection<YearMaster> YearMaster { get; set; }

        private static readonly IStateMasterService stateMasterService = new StateMasterService();
        private static readonly IYearMasterService yearMasterService = new YearMasterService();

        /// <summary>
        /// The loads run in order, states then years. If the year load throws, StateMaster already
        /// holds the new list.
        /// </summary>
        public static async Task SetMasterTables()
        {
            try
            {
                StateMaster = await stateMasterService.GetStates(false);
                YearMaster = await yearMasterService.GetYearMaster();
            }
            catch (Exception) { throw; }
        }
    }
}
