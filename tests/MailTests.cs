/*
 * Runs full round trips through two database services, one for mail accounts and one for sent
 * mails. Each test saves a record and takes the generated ID from the returned tuple. It then
 * reads the record back by that ID and through the list call, and finally deletes it, so every
 * later step depends on the ID captured from the save.
 */
using BrisaRio.Core.Models.MailAccounts;
using BrisaRio.Core.Models.SentMails;
using Xunit;

namespace BrisaRio.Tests
{
    [Collection("Database")]
    public class MailTests
    {
        private readonly IMailAccountService mailAccountService = new MailAccountService();
        private readonly ISentMailService sentMailService = new SentMailService();

        [Fact]
        public async Task AddsEditsAndDeletesAMailAccount()
        {
            MailAccount account = new MailAccount
            {
                AccountName = "Office", MailProvider = "Other", EmailID = "office@example.com", MailPassword = "smtp-secret",
                OutgoingMailServer = "smtp.example.com", IncomingMailServer = "imap.example.com", OutgoingMailPort = 587, IncomingMailPort = 993,
                OutgoingMailSSL = true, IncomingMailSSL = true, MailFooterText = "Regards, Office"
            };
            // The save returns a success flag, an ignored second value and a nullable generated
            // ID. Calling .Value throws if no ID came back, which fails the test at this point.
            var (success, _, insertedID) = await mailAccountService.SaveMailAccount(account);
            Assert.True(success);
            Guid accountID = insertedID.Value;

            MailAccount saved = await mailAccountService.GetMailAccountByID(accountID);
            // The account password must read back exactly as entered. The user test in this
            // document asserts the opposite for user passwords.
            Assert.Equal("smtp-secret", saved.MailPassword);
            Assert.Equal(587, saved.OutgoingMailPort);
            Assert.Equal("Regards, Office", await mailAccountService.GetMailFooterText(accountID));
            Assert.Contains(await mailAccountService.GetMailAccounts(), a => a.MailAccountID == accountID);

            // Only the footer changes on the same object, so the update resends every other field
            // as it was. The footer read that follows shows whether the update was stored.
            account.MailFooterText = "Thanks";
            Assert.True((await mailAccountService.UpdateMailAccount(accountID, account)).success);
            Assert.Equal("Thanks", await mailAccountService.GetMailFooterText(accountID));

            Assert.True((await mailAccountService.DeleteMailAccount(accountID)).success);
            // Deleting the same ID a second time must fail, so a delete that matches no row
            // reports failure.
            Assert.False((await mailAccountService.DeleteMailAccount(accountID)).success);
        }

        [Fact]
        public async Task RecordsListsAndDeletesASentMail()
        {
            // The recipient field holds several addresses in one semicolon-separated string, and
            // the read-back check requires it to come back unchanged.
            SentMail mail = new SentMail
            {
                EmailID = "a@example.com; b@example.com", MailSubject = "Invoice", MailHeader = "Dear client,", MailBody = "Please find it attached.",
                MailFooter = "Regards", MailAttachments = "/tmp/invoice.pdf", MailSentDate = new DateTime(2026, 12, 1, 10, 30, 0)
            };
            var (success, _, insertedID) = await sentMailService.SaveSentMail(mail);
            Assert.True(success);
            Guid sentMailID = insertedID.Value;

            Assert.Contains(await sentMailService.GetSentMails(), m => m.SentMailID == sentMailID && m.MailSubject == "Invoice");
            SentMail saved = await sentMailService.GetSentMailByID(sentMailID);
            Assert.Equal(mail.EmailID, saved.EmailID);
            // Comparing the full value, including hour and minute, checks that the stored date
            // keeps its time of day.
            Assert.Equal(mail.MailSentDate, saved.MailSentDate);

            Assert.True((await sentMailService.DeleteSentMail(sentMailID)).success);
            // A lookup of a deleted sent mail returns an object whose ID is Guid.Empty, not null.
            // The contact lookup in this document returns null instead.
            Assert.Equal(Guid.Empty, (await sentMailService.GetSentMailByID(sentMailID)).SentMailID);
        }
    }
}
