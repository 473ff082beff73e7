/*
 * One row of state_master: its integer ID, full name and short name.
 */
namespace BrisaRio.Core.Models.StateMasters
{
    public class StateMaster
    {
        public int ID { get; set; }
        public string? StateName { get; set; }
        public string? ShortName { get; set; }
    }
}
