/*
 * One sent mail as stored in sent_mails. The string parts default to empty rather than null, and
 * SentMailService treats empty strings and DateTime.MinValue as database NULL.
 */
namespace BrisaRio.Core.Models.SentMails
{
    public class SentMail
    {
        public int ID { get; set; }
        public int SrNo { get; set; }
        public Guid SentMailID { get; set; }
        public string EmailID { get; set; } = string.Empty;
        public string MailSubject { get; set; } = string.Empty;
        public string MailHeader { get; set; } = string.Empty;
        public string MailBody { get; set; } = string.Empty;
        public string MailFooter { get; set; } = string.Empty;
        public string MailAttachments { get; set; } = string.Empty;
        public DateTime MailSentDate { get; set; }
    }
}
