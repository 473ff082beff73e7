/*
 * A client PC as name, MAC, IP and entry date, with a display serial number.
 */
namespace BrisaRio.Core.Models.ClientPCDetails
{
    public class ClientPCDetail
    {
        public int ID { get; set; }
        public int SrNo { get; set; }
        public Guid ClientPCDetailID { get; set; }
        /// <summary>
        /// The string fields start as empty text, not null.
        /// </summary>
        public string ClientPCName { get; set; } = string.Empty;
        public string ClientPCMacID { get; set; } = string.Empty;
        public string ClientPCIP { get; set; } = string.Empty;
        public DateTime? EntryDate { get; set; }
    }
}
