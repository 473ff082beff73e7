/*
 * Holds one mail account: its login, the incoming and outgoing server hosts, ports and SSL flags,
 * and a footer text.
 */
namespace BrisaRio.Core.Models.MailAccounts
{
    public class MailAccount
    {
        public int ID { get; set; }
        public int SrNo { get; set; }
        public Guid MailAccountID { get; set; }
        public string AccountName { get; set; } = string.Empty;
        public string MailProvider { get; set; } = string.Empty;
        public string EmailID { get; set; } = string.Empty;
        /// <summary>
        /// ComposeMailPage.SendMail uses this as the SMTP login password, unchanged, together with
        /// EmailID.
        /// </summary>
        public string MailPassword { get; set; } = string.Empty;
        public string OutgoingMailServer { get; set; } = string.Empty;
        public string IncomingMailServer { get; set; } = string.Empty;
        public int OutgoingMailPort { get; set; }
        public int IncomingMailPort { get; set; }
        public bool IncomingMailSSL { get; set; }
        public bool OutgoingMailSSL { get; set; }
        /// <summary>
        /// This can be RTF or plain text; ComposeMailPage.MailFooterToText turns either into plain
        /// text.
        /// </summary>
        public string MailFooterText { get; set; } = string.Empty;
    }
}
