/*
 * One row of the options table: a value stored under a type and name pair.
 */
namespace BrisaRio.Core.Models.Options
{
    public class Option
    {
        public int ID { get; set; }
        public Guid OptionID { get; set; }
        public string OptionType { get; set; } = string.Empty;
        public string OptionName { get; set; } = string.Empty;
        public string OptionValue { get; set; } = string.Empty;
    }
}
