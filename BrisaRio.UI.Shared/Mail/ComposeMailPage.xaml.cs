/*
 * Lets the user write a mail on a WPF page and send it over SMTP with MailKit from one of the
 * saved mail accounts. On load, the account list fills the From box, and contacts and chosen files
 * are gathered into the To box and the attachment list. Send validates the form, reloads the
 * chosen account and its footer, sends the mail, and only after it has gone saves a SentMail
 * record and navigates back. Attachments pass between the list, the saved record and AttachFile as
 * one '|'-joined string. SendMail and MailFooterToText are static and use no page state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MailKit.Net.Smtp;
using MimeKit;
using Microsoft.Win32;
using BrisaRio.Core.Helper;
using BrisaRio.Core.Models.MailAccounts;
using BrisaRio.Core.Models.SentMails;
using BrisaRio.UI.Shared.Utility.ContactDetails;

namespace BrisaRio.UI.Shared.Mail
{
    /// <summary>
    /// Writes a mail, sends it through a saved mail account and records it in the sent mails.
    /// </summary>
    public partial class ComposeMailPage : Page
    {
        /// <summary>
        /// Separates the attachments' paths in SentMail.MailAttachments.
        /// </summary>
        public const char AttachmentSeparator = '|';

        /// <summary>
        /// Each page instance creates its own services, and the page reaches the database only
        /// through them.
        /// </summary>
        private readonly IMailAccountService mailAccountService = new MailAccountService();
        private readonly ISentMailService sentMailService = new SentMailService();

        public ComposeMailPage()
        {
            InitializeComponent();
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                cmbMailAccount.ItemsSource = await mailAccountService.GetMailAccounts();
                // Index 0 makes the first account the default sender. ValidateFields still catches
                // the case where nothing ends up selected.
                cmbMailAccount.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Adds attachments given as SentMail.MailAttachments holds them.
        /// </summary>
        public void AttachFile(string attachments)
        {
            // Null means no attachments. Entries are trimmed and empty ones dropped, so "a.txt|
            // |b.txt" yields a.txt and b.txt. Windows file names cannot contain '|', so splitting
            // on it keeps each path whole.
            foreach (string file in (attachments ?? string.Empty).Split(AttachmentSeparator, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                // A path that is already listed is skipped, so attaching the same file twice keeps
                // one entry and sends it once.
                if (!lstAttachments.Items.Contains(file))
                {
                    lstAttachments.Items.Add(file);
                }
            }
        }

        /// <summary>
        /// The text of a mail account's footer, which AddEmailAccountWindow saves as RTF.
        /// </summary>
        public static string MailFooterToText(string mailFooterText)
        {
            // Plain text, null and empty strings are returned unchanged. Only text that starts
            // with the RTF header is parsed.
            if (string.IsNullOrEmpty(mailFooterText) || !mailFooterText.StartsWith(@"{\rtf"))
            {
                return mailFooterText;
            }
            // Loading the RTF into an empty FlowDocument and reading the range's Text drops the
            // formatting and keeps only the words. FlowDocument is a WPF object, so this has to
            // run on a thread WPF allows, such as the UI thread that btnSend_Click uses.
            FlowDocument flowDocument = new FlowDocument();
            TextRange textRange = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
            // TextRange.Load reads from a stream, so the RTF string is first turned into UTF-8
            // bytes.
            using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(mailFooterText)))
            {
                textRange.Load(memoryStream, DataFormats.Rtf);
            }
            return textRange.Text.Trim();
        }

        /// <summary>
        /// Sends a mail through the mail account: recipients separated by ";", the header, body and footer as its text.
        /// </summary>
        public static async Task SendMail(MailAccount mailAccount, string recipients, string subject, string header, string body, string footer, IEnumerable<string> attachments)
        {
            try
            {
                using (SmtpClient smtpClient = new SmtpClient())
                {
                    using (MimeMessage message = new MimeMessage())
                    {
                        message.From.Add(new MailboxAddress(mailAccount.AccountName, mailAccount.EmailID));
                        foreach (string recipient in recipients.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                        {
                            message.To.Add(MailboxAddress.Parse(recipient));
                        }
                        message.Subject = subject;

                        var builder = new BodyBuilder();
                        // Empty parts are skipped so no stray blank lines appear. For example,
                        // header "Dear Sir", an empty body and footer "Regards" give "Dear Sir",
                        // one blank line, then "Regards".
                        builder.TextBody = string.Join(Environment.NewLine + Environment.NewLine, new[] { header, body, footer }.Where(text => !string.IsNullOrEmpty(text)));
                        foreach (string file in attachments)
                        {
                            // Each path is read from disk here, so a moved or deleted file makes
                            // the send fail before the server is contacted.
                            builder.Attachments.Add(file);
                        }
                        message.Body = builder.ToMessageBody();

                        // The whole message is built before connecting. The SSL flag chooses
                        // whether the connection uses SSL, and the login uses the account's
                        // address and stored password.
                        await smtpClient.ConnectAsync(mailAccount.OutgoingMailServer, mailAccount.OutgoingMailPort, mailAccount.OutgoingMailSSL);
                        await smtpClient.AuthenticateAsync(mailAccount.EmailID, mailAccount.MailPassword);
                        await smtpClient.SendAsync(message);
                        // Passing true sends QUIT so the session ends cleanly. The using blocks
                        // dispose the client and the message even when a step throws.
                        await smtpClient.DisconnectAsync(true);
                    }
                }
            }
            catch (Exception) { throw; }
        }

        private bool ValidateFields()
        {
            // Missing fields are collected into one message. The first entry has no leading line
            // break and the others start with one, which Trim removes; so if only Subject is
            // missing, the message shows just "* Subject".
            string validateText = string.Empty;
            if (cmbMailAccount.SelectedItem == null)
            {
                validateText = validateText + "* From (add a mail account in Email Accounts)";
            }
            if (string.IsNullOrWhiteSpace(cmbEmailID.Text))
            {
                validateText = validateText + Environment.NewLine + "* To";
            }
            if (string.IsNullOrWhiteSpace(txtMailSubject.Text))
            {
                validateText = validateText + Environment.NewLine + "* Subject";
            }

            if (string.IsNullOrEmpty(validateText))
            {
                return true;
            }
            MessageBox.Show("Following Fields are mandatory " + Environment.NewLine + Environment.NewLine + validateText.Trim(), "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
        }

        private void btnSelectContacts_Click(object sender, RoutedEventArgs e)
        {
            SelectContactsWindow selectContactsWindow = new SelectContactsWindow();
            selectContactsWindow.Owner = Window.GetWindow(this);
            if (selectContactsWindow.ShowDialog() == true)
            {
                cmbEmailID.Text = string.IsNullOrWhiteSpace(cmbEmailID.Text) ? selectContactsWindow.selectedEmailID
                    : cmbEmailID.Text.TrimEnd(' ', ';') + "; " + selectContactsWindow.selectedEmailID;
            }
        }

        private void btnAttach_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog { Multiselect = true };
            if (openFileDialog.ShowDialog() == true)
            {
                // The selected files are joined with the separator and passed to AttachFile, which
                // applies its trimming and duplicate check to them.
                AttachFile(string.Join(AttachmentSeparator, openFileDialog.FileNames));
            }
        }

        private async void btnSend_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!ValidateFields())
                {
                    return;
                }
                // The form and the Send button are disabled so that a second click cannot start
                // another send while this one is running.
                ShowProgress();

                // The account is reloaded by its ID rather than taken from the combo box item. The
                // footer is fetched separately and reduced to plain text.
                MailAccount mailAccount = await mailAccountService.GetMailAccountByID(((MailAccount)cmbMailAccount.SelectedItem).MailAccountID);
                string footer = MailFooterToText(await mailAccountService.GetMailFooterText(mailAccount.MailAccountID));
                // The list is copied once, so the attachments that are sent and the ones that are
                // recorded are the same set.
                List<string> attachments = lstAttachments.Items.Cast<string>().ToList();

                // Sending comes before saving. If SendMail throws, nothing is recorded, and the
                // outer catch keeps the page open so the user can try again.
                await SendMail(mailAccount, cmbEmailID.Text, txtMailSubject.Text, txtMailHeader.Text, txtMailBody.Text, footer, attachments);

                SentMail sentMail = new SentMail();
                sentMail.EmailID = cmbEmailID.Text;
                sentMail.MailSubject = txtMailSubject.Text;
                sentMail.MailHeader = txtMailHeader.Text;
                sentMail.MailBody = txtMailBody.Text;
                sentMail.MailFooter = footer;
                // Stored in the same '|'-joined form that AttachFile reads.
                sentMail.MailAttachments = string.Join(AttachmentSeparator, attachments);
                // The send time is recorded in local time.
                sentMail.MailSentDate = DateTime.Now;
                try
                {
                    await sentMailService.SaveSentMail(sentMail);
                }
                catch (Exception ex)
                {
                    // the mail has gone: say so, and leave the page so that it is not sent twice
                    HideProgress();
                    MessageBox.Show("Mail sent, but it could not be saved in Sent Mails." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                    btnClose_Click(sender, e);
                    return;
                }

                HideProgress();
                MessageBox.Show("Mail sent successfully.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Information);
                btnClose_Click(sender, e);
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show("Unable to send mail." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The page goes back only when there is history. Without a back entry this does
            // nothing and the page stays shown.
            if (NavigationService?.CanGoBack == true)
            {
                NavigationService.GoBack();
            }
        }

        private void ShowProgress()
        {
            gridBody.IsEnabled = false;
            gridProgress.Visibility = Visibility.Visible;
            btnSend.IsEnabled = false;
        }

        private void HideProgress()
        {
            gridBody.IsEnabled = true;
            // Hidden keeps the overlay's layout space, so the page does not reflow when the
            // overlay disappears.
            gridProgress.Visibility = Visibility.Hidden;
            btnSend.IsEnabled = true;
        }
    }
}
