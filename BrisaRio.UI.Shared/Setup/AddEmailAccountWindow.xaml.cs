/*
 * Dialog that collects a mail account's name, address, password, SMTP and POP settings and an RTF
 * footer, proves the outgoing settings by sending a test message, and stores the account through
 * IMailAccountService. On load it fills the provider list and, in edit mode, copies the stored
 * account identified by mailAccountID into the controls. Choosing a provider rewrites the server,
 * port and SSL fields from a fixed table keyed by list position. A successful test sets
 * isSettingsTested, address edits clear it, and Save refuses to store anything until it is set.
 * After an insert, the returned ID and isEdit are kept so the same window then updates that
 * record.
 */
using MahApps.Metro.Controls;
using MailKit.Net.Smtp;
using MimeKit;
using BrisaRio.Core.Helper;
using BrisaRio.Core.Models.MailAccounts;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Diagnostics;



namespace BrisaRio.UI.Shared.Setup
{
    /// <summary>
    /// Interaction logic for AddEmailAccountWindow.xaml
    /// </summary>
    public partial class AddEmailAccountWindow : Window
    {
        /// <summary>
        /// Key of the stored account. When isEdit is true the caller must set it before the window
        /// loads. A successful insert in Save overwrites it with the new ID, or with Guid.Empty
        /// when none comes back.
        /// </summary>
        public System.Guid mailAccountID;
        /// <summary>
        /// Chooses between loading and updating an existing account and inserting a new one. Save
        /// sets it to true after an insert, so a second save updates instead of inserting again.
        /// </summary>
        public bool isEdit = false;
        /// <summary>
        /// Save only proceeds while this is true. Only a completed test in btnTestSettings_Click
        /// sets it; SettingsChanged or a failed test clears it.
        /// </summary>
        private bool isSettingsTested = false;
        /// <summary>
        /// Checked by btnCancel_Click: while it holds a client, Cancel disconnects it and keeps the
        /// window open; while it is null, Cancel closes the window.
        /// </summary>
        private SmtpClient smtpClient = null;


        /// <summary>
        /// Service used for the lookup in LoadMailAccountDetails and for the insert or update in
        /// Save.
        /// </summary>
        private readonly IMailAccountService mailAccountService = new MailAccountService();
        public AddEmailAccountWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the progress overlay for the whole load so the form can't be edited while an
        /// edit-mode record is fetched. Any failure hides the overlay again and reports the
        /// message, rather than leaving the form disabled.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ShowProgress();
                // The provider list must exist before LoadMailAccountDetails assigns the provider
                // text, so the stored provider name has an item to match.
                this.FillComboBoxItems();

                if (isEdit)
                {
                    await this.LoadMailAccountDetails();
                }

                this.HideProgress();
                this.txtAccountName.Focus();

            }
            catch (Exception ex)
            {
                this.HideProgress();
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor TDS", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void FillComboBoxItems()
        {
            try
            {
                // Fills only when empty, so a second call leaves the list and the current
                // selection alone. The order here fixes positions 0 to 4, which
                // cmbMailProvider_SelectionChanged and txtEmailID_LostFocus rely on; reordering or
                // inserting an item would attach the wrong server defaults.
                if (this.cmbMailProvider.Items.Count.Equals(0))
                {
                    this.cmbMailProvider.Items.Clear();
                    this.cmbMailProvider.Items.Add("Gmail");
                    this.cmbMailProvider.Items.Add("Rediffmail");
                    this.cmbMailProvider.Items.Add("Yahoo");
                    this.cmbMailProvider.Items.Add("Hotmail");
                    this.cmbMailProvider.Items.Add("Other");
                    this.cmbMailProvider.SelectedIndex = 0;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Copies the stored account into the controls. A null result leaves the form as
        /// FillComboBoxItems left it.
        /// </summary>
        private async Task LoadMailAccountDetails()
        {
            try
            {
                MailAccount mailAccount = await this.mailAccountService.GetMailAccountByID(this.mailAccountID);

                if (mailAccount != null)
                {
                    this.txtAccountName.Text = mailAccount.AccountName;
                    // The provider is set before the server, port and SSL fields. If the selection
                    // change refills those fields with defaults, the stored values written next
                    // still take effect.
                    this.cmbMailProvider.Text = mailAccount.MailProvider;
                    this.txtEmailID.Text = mailAccount.EmailID;
                    this.txtPassword.Password = mailAccount.MailPassword;
                    this.txtOutgoingMailServer.Text = mailAccount.OutgoingMailServer;
                    this.txtIncomingMailServer.Text = mailAccount.IncomingMailServer;
                    this.txtOutgoingMailPort.Text = Convert.ToString(mailAccount.OutgoingMailPort);
                    this.txtIncomingMailPort.Text = Convert.ToString(mailAccount.IncomingMailPort);
                    this.chkIncomingMailSSL.IsChecked = mailAccount.IncomingMailSSL;
                    this.chkOutgoingMailSSL.IsChecked = mailAccount.OutgoingMailSSL;

                    string mailFooterText = string.Empty;
                    // The footer is kept as RTF text. A null or empty value skips loading, so the
                    // editor keeps its blank document and GetMemoryStreamFromString is never asked
                    // to return null here.
                    mailFooterText = Convert.ToString(mailAccount.MailFooterText);

                    if (!string.IsNullOrEmpty(mailFooterText))
                    {
                        // The range spans the whole document, so Load replaces its entire content
                        // with the parsed RTF.
                        TextRange textRange = new TextRange(this.txtMailFooter.Document.ContentStart, this.txtMailFooter.Document.ContentEnd);
                        MemoryStream stream = GetMemoryStreamFromString(mailFooterText);
                        textRange.Load(stream, DataFormats.Rtf);
                    }
                }
            }
            catch (Exception)
            {

                throw;
            }

        }

        /// <summary>
        /// Wraps a string in a readable stream for TextRange.Load. The text is written through a
        /// StreamWriter with its default UTF-8 encoding and flushed so the bytes reach the stream.
        /// The position is then rewound to 0 so reading starts at the first byte. Null or empty
        /// input returns null. The writer is not disposed, because disposing it would also close
        /// the returned stream.
        /// </summary>
        public MemoryStream GetMemoryStreamFromString(string s)
        {
            if (s == null || s.Length == 0)
                return null;

            MemoryStream memoryStream = new MemoryStream();

            StreamWriter streamWriter = new StreamWriter(memoryStream);
            streamWriter.Write(s);
            streamWriter.Flush();
            memoryStream.Position = 0;

            return memoryStream;
        }

        /// <summary>
        /// Checks the four required inputs and gathers one line per failure into a single warning.
        /// Each failing box gets a red border, and each passing box gets its styled border back.
        /// Returns true only when no line was gathered; any exception is reported and counts as a
        /// failure. Example: with an empty account name and password, the warning lists "* Account
        /// Name" and then "* Password" on the next line.
        /// </summary>
        private bool ValidateFields()
        {
            try
            {
                string mandatoryField = string.Empty;

                if (string.IsNullOrEmpty(this.txtAccountName.Text))
                {
                    mandatoryField = mandatoryField + "* Account Name";
                    this.txtAccountName.BorderBrush = Brushes.Red;
                }
                else
                {
                    mandatoryField.Replace("* Account Name", "");
                    this.txtAccountName.ClearValue(Border.BorderBrushProperty);
                }

                if (string.IsNullOrEmpty(this.txtEmailID.Text))
                {
                    // Every entry after the first is prefixed with a newline. So when only the
                    // address is missing, the text starts with a line break before "* Email ID".
                    mandatoryField = mandatoryField + Environment.NewLine + "* Email ID";
                    this.txtEmailID.BorderBrush = Brushes.Red;
                }
                else
                {
                    mandatoryField.Replace("* Email ID", "");
                    this.txtEmailID.ClearValue(Border.BorderBrushProperty);
                }

                // Format is checked only for a non-empty address, so an empty one reports "* Email
                // ID" once rather than also reporting an invalid address.
                if (!string.IsNullOrEmpty(this.txtEmailID.Text))
                {
                    if(!Common.IsValidEmailID(this.txtEmailID.Text))
                    {
                        mandatoryField = mandatoryField + Environment.NewLine + "* Invalid Email ID. Please enter correct email id.";
                        this.txtEmailID.BorderBrush = Brushes.Red;
                    }
                    else
                    {
                        mandatoryField.Replace("* Invalid Email ID. Please enter correct email id.", "");
                        this.txtEmailID.ClearValue(Border.BorderBrushProperty);
                    }
                }

                if (string.IsNullOrEmpty(this.txtPassword.Password))
                {
                    mandatoryField = mandatoryField + Environment.NewLine + "* Password";
                    this.txtPassword.BorderBrush = Brushes.Red;
                }
                else
                {
                    mandatoryField.Replace("* Password", "");
                    this.txtPassword.ClearValue(Border.BorderBrushProperty);
                }

                if (string.IsNullOrEmpty(mandatoryField))
                {
                    return true;
                }
                else
                {
                    MessageBox.Show("Following Fields are mandatory " + Environment.NewLine + Environment.NewLine + mandatoryField, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to Validate Login Data. Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Stores the form only after ValidateFields passes and a test has succeeded; otherwise it
        /// shows the matching message and changes nothing. Exceptions, such as a FormatException
        /// from an empty or non-numeric port box, reach btnSave_Click, which reports them and hides
        /// the progress overlay.
        /// </summary>
        private async Task Save()
        {
            try
            {
                if (ValidateFields())
                {
                    if (isSettingsTested.Equals(true))
                    {
                        MailAccount mailAccount = new MailAccount();
                        mailAccount.AccountName = this.txtAccountName.Text.Trim();
                        mailAccount.MailProvider = this.cmbMailProvider.Text.Trim();
                        mailAccount.EmailID = this.txtEmailID.Text.Trim();
                        mailAccount.MailPassword = this.txtPassword.Password;
                        mailAccount.OutgoingMailServer = this.txtOutgoingMailServer.Text.Trim();
                        mailAccount.IncomingMailServer = this.txtIncomingMailServer.Text.Trim();
                        // Convert.ToInt32 throws FormatException on empty or non-numeric text, for
                        // example after Other has cleared the port boxes. That exception ends the
                        // save before anything is stored.
                        mailAccount.OutgoingMailPort = Convert.ToInt32(this.txtOutgoingMailPort.Text.Trim());
                        mailAccount.IncomingMailPort = Convert.ToInt32(this.txtIncomingMailPort.Text.Trim());
                        // IsChecked is a nullable bool, and Convert.ToBoolean turns a null
                        // (indeterminate) state into false.
                        mailAccount.IncomingMailSSL = Convert.ToBoolean(this.chkIncomingMailSSL.IsChecked);
                        mailAccount.OutgoingMailSSL = Convert.ToBoolean(this.chkOutgoingMailSSL.IsChecked);

                        // Serializes the whole footer document to RTF and reads it back as a
                        // string. The stream is rewound to 0 before reading; otherwise ReadToEnd
                        // would start at the end and return an empty string.
                        TextRange textRange = new TextRange(this.txtMailFooter.Document.ContentStart, this.txtMailFooter.Document.ContentEnd);
                        MemoryStream memoryStream = new MemoryStream();
                        textRange.Save(memoryStream, DataFormats.Rtf);
                        memoryStream.Position = 0;
                        StreamReader streamReader = new StreamReader(memoryStream);
                        mailAccount.MailFooterText = streamReader.ReadToEnd();
                        streamReader.Close();
                        memoryStream.Close();

                        // success is nullable to match the service's result tuples, and
                        // GetValueOrDefault treats null as failure.
                        bool? success = false;
                        string message = string.Empty;

                        if (!isEdit)
                        {
                            (success, message, System.Guid? insertedID) = await this.mailAccountService.SaveMailAccount(mailAccount);

                            if (success.GetValueOrDefault())
                            {
                                // Keeping the new ID and switching to edit mode makes any later
                                // Save on this window update the inserted record instead of
                                // inserting another.
                                this.mailAccountID = insertedID.HasValue ? insertedID.GetValueOrDefault() : System.Guid.Empty;
                                this.isEdit = true;
                            }
                            else
                            {
                                isEdit = false;
                            }
                        }
                        else
                        {
                            (success, message) = await this.mailAccountService.UpdateMailAccount(this.mailAccountID, mailAccount);
                        }

                        // Setting DialogResult reports success to the caller of ShowDialog. On
                        // failure the window stays open and shows the service's message, so the
                        // user can correct the input and retry.
                        if (success.GetValueOrDefault())
                        {
                            MessageBox.Show("Mail Account details saved successfully.", "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            this.DialogResult = true;
                            this.Close();
                        }
                        else
                        {
                            MessageBox.Show("Unable to save Mail Account details." + Environment.NewLine + "Error is: " + message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Please first Test account settings, by clicking on Test Settings button.", "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Disables the form for the duration of the save. The catch hides the overlay again, so a
        /// thrown error does not leave the buttons disabled. Rejections for failed validation or
        /// untested settings return normally and also reach HideProgress.
        /// </summary>
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ShowProgress();
                await this.Save();
                this.HideProgress();
            }
            catch (Exception ex)
            {
                this.HideProgress();
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor TDS", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Fills server, port and SSL defaults by list position, matching the order in
        /// FillComboBoxItems: 0 Gmail, 1 Rediffmail, 2 Yahoo, 3 Hotmail. Any other position (Other)
        /// blanks the fields and expands the settings panel so they can be typed. Only the Other
        /// branch changes the panel's visibility; the others leave it as it was.
        /// </summary>
        private void cmbMailProvider_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.cmbMailProvider.SelectedIndex.Equals(0))
            {
                this.txtIncomingMailServer.Text = "pop.gmail.com";
                this.txtIncomingMailPort.Text = "995";
                this.chkIncomingMailSSL.IsChecked = true;

                this.txtOutgoingMailServer.Text = "smtp.gmail.com";
                this.txtOutgoingMailPort.Text = "465";
                this.chkOutgoingMailSSL.IsChecked = true;
            }
            else if (this.cmbMailProvider.SelectedIndex.Equals(1))
            {
                this.txtIncomingMailServer.Text = "pop.rediffmail.com";
                this.txtIncomingMailPort.Text = "110";
                this.chkIncomingMailSSL.IsChecked = true;

                this.txtOutgoingMailServer.Text = "smtp.rediffmail.com";
                this.txtOutgoingMailPort.Text = "587";
                this.chkOutgoingMailSSL.IsChecked = false;
            }
            else if (this.cmbMailProvider.SelectedIndex.Equals(2))
            {
                this.txtIncomingMailServer.Text = "pop.mail.yahoo.com";
                this.txtIncomingMailPort.Text = "995";
                this.chkIncomingMailSSL.IsChecked = true;

                this.txtOutgoingMailServer.Text = "smtp.mail.yahoo.com";
                this.txtOutgoingMailPort.Text = "465";
                this.chkOutgoingMailSSL.IsChecked = true;
            }
            else if(this.cmbMailProvider.SelectedIndex.Equals(3))
            {
                this.txtIncomingMailServer.Text = "mail.outlook.com";
                this.txtIncomingMailPort.Text = "993";
                this.chkIncomingMailSSL.IsChecked = false;

                this.txtOutgoingMailServer.Text = "smtp-mail.outlook.com";
                this.txtOutgoingMailPort.Text = "587";
                this.chkOutgoingMailSSL.IsChecked = false;
            }
            else
            {

                this.expEmailSettings.Visibility = Visibility.Visible;
                this.expEmailSettings.IsExpanded = true;
                this.txtIncomingMailServer.Text = string.Empty;
                this.txtIncomingMailPort.Text = string.Empty;
                this.chkIncomingMailSSL.IsChecked = false;

                this.txtOutgoingMailServer.Text = string.Empty;
                this.txtOutgoingMailPort.Text = string.Empty;
                this.chkOutgoingMailSSL.IsChecked = false;

            }
        }

        /// <summary>
        /// While smtpClient holds a client, Cancel disconnects it, clears the field and hides the
        /// overlay, but keeps the window open. When no client is held, Cancel closes the window.
        /// </summary>
        private async void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (this.smtpClient is not null)
            {
                 await this.smtpClient.DisconnectAsync(true);
                this.smtpClient = null;
                this.HideProgress();
            }
            else
            {
                this.Close();
            }
            
        }

        /// <summary>
        /// Proves the outgoing settings by connecting to the SMTP server, authenticating with the
        /// entered address and password, and sending a short message from the address to itself.
        /// Only the outgoing server is contacted; the incoming server and port are not. Success
        /// sets isSettingsTested, which Save requires; any failure clears it and reports the error.
        /// </summary>
        private async void btnTestSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ValidateFields())
                {
                    this.ShowProgress();

                    // Both using blocks dispose the client and the message even when a step
                    // throws, so a failed test still releases the connection.
                    using (SmtpClient smtpClient = new SmtpClient())
                    {

                        using (MimeMessage message = new MimeMessage())
                        {
                            MailboxAddress from = new MailboxAddress(this.txtAccountName.Text, this.txtEmailID.Text);
                            MailboxAddress to = new MailboxAddress(this.txtAccountName.Text, this.txtEmailID.Text);

                            message.From.Add(from);
                            message.To.Add(to);
                            message.Subject = "TorvaDor GST Mail Account Test Message";

                            var builder = new BodyBuilder();
                            builder.TextBody = "This is an e-mail message sent automatically by TorvaDor GST while testing the settings for your account.";

                            message.Body = builder.ToMessageBody();

                            // Port text is parsed here, so an empty port, as after choosing Other,
                            // fails with a FormatException that lands in the catch below. A null
                            // check box state becomes false.
                            await smtpClient.ConnectAsync(this.txtOutgoingMailServer.Text, Convert.ToInt32(this.txtOutgoingMailPort.Text), Convert.ToBoolean(this.chkOutgoingMailSSL.IsChecked));
                            await smtpClient.AuthenticateAsync(this.txtEmailID.Text, this.txtPassword.Password);
                            await smtpClient.SendAsync(message);
                            // Passing true sends QUIT before closing, which ends the SMTP session
                            // in an orderly way.
                            await smtpClient.DisconnectAsync(true);
                        }
                    }

                    this.HideProgress();
                    MessageBox.Show("Account settings tested sucessfully.", "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                    // The flag is set only after every step above has completed without throwing.
                    isSettingsTested = true;
                }
            }
            catch (Exception ex)
            {
                this.HideProgress();
                MessageBox.Show("Unable to Test Settings." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
                isSettingsTested = false;
                // After a failed test with Gmail selected, the panel linking to app-password setup
                // is shown; for any other provider it is hidden again.
                if (this.cmbMailProvider.SelectedIndex.Equals(0))
                {
                    this.gridGmailAppsSettings.Visibility = Visibility.Visible;
                }
                else
                {
                    this.gridGmailAppsSettings.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void txtEmailID_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.txtEmailID.Text))
            {
                string domain = this.txtEmailID.Text.Substring(this.txtEmailID.Text.IndexOf('@') + 1);
                if (domain.Contains("gmail"))
                {
                    this.cmbMailProvider.SelectedIndex = 0;
                }
                else if (domain.Contains("rediffmail"))
                {
                    this.cmbMailProvider.SelectedIndex = 1;
                }
                else if (domain.Contains("yahoo"))
                {
                    this.cmbMailProvider.SelectedIndex = 2;
                }
                else if (domain.Contains("hotmail") || domain.Contains("live"))
                {
                    this.cmbMailProvider.SelectedIndex = 3;
                }
                else
                {
                    this.cmbMailProvider.SelectedIndex = 4;
                }
            }
        }

        /// <summary>
        /// Clears the tested flag so Save demands a new test after a setting changes;
        /// txtEmailID_TextChanged calls it directly.
        /// </summary>
        private void SettingsChanged(object sender, RoutedEventArgs e)
        {
            isSettingsTested = false;
        }

        /// <summary>
        /// Shows the overlay and disables the form body, Test Settings and Save. Cancel is not
        /// disabled, so it stays available while work is in progress. Each call must be paired with
        /// HideProgress, including on error paths.
        /// </summary>
        private void ShowProgress()
        {
            this.gridProgress.Visibility = Visibility.Visible;
            this.gridBody.IsEnabled = false;
            this.btnTestSettings.IsEnabled = false;
            this.btnSave.IsEnabled = false;
        }

        private void HideProgress()
        {
            this.gridProgress.Visibility = Visibility.Collapsed;
            this.gridBody.IsEnabled = true;
            this.btnTestSettings.IsEnabled = true;
            this.btnSave.IsEnabled = true;
        }

        /// <summary>
        /// Opens the app-passwords web page in an external browser process through the shell. A
        /// failure to start the process is shown as an error instead of propagating.
        /// </summary>
        private void lnkTurnOn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo("chrome.exe", "https://myaccount.google.com/apppasswords") { UseShellExecute = true });
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void lnkAddGmailAccountHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(!string.IsNullOrEmpty(this.txtEmailID.Text))
                {
                    string emailId = this.txtEmailID.Text;

                    if(emailId.EndsWith("@gmail.com"))
                    {
                        Process.Start(new ProcessStartInfo(@"Documents\ConfigureGmailAccountGuide.pdf") { UseShellExecute = true });
                    }
                    else if (emailId.EndsWith("@yahoo.com"))
                    {
                        Process.Start(new ProcessStartInfo(@"Documents\ConfigureYahooAccountGuide.pdf") { UseShellExecute = true });
                    }
                }
                else
                {
                    Process.Start(new ProcessStartInfo(@"Documents\ConfigureGmailAccountGuide.pdf") { UseShellExecute = true });
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Every change to the address text clears the tested flag, then retitles the help link for
        /// Gmail or Yahoo addresses. Other addresses keep whatever title was shown last.
        /// </summary>
        private void txtEmailID_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                SettingsChanged(sender, e);
                if (!string.IsNullOrEmpty(this.txtEmailID.Text))
                {
                    string emailId = this.txtEmailID.Text;

                    if (emailId.EndsWith("@gmail.com"))
                    {
                        this.lnkAddGmailAccountHelp.Inlines.Clear();
                        this.lnkAddGmailAccountHelp.Inlines.Add("Steps to Add Gmail Account");
                    }
                    else if (emailId.EndsWith("@yahoo.com"))
                    {
                        this.lnkAddGmailAccountHelp.Inlines.Clear();
                        this.lnkAddGmailAccountHelp.Inlines.Add("Steps to Add Yahoo Account");
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

 
}
