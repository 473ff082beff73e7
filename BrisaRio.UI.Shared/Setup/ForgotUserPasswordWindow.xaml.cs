/*
 * Replaces a user's forgotten password with a random one and mails it. btnSend_Click checks three
 * things in order: the user name, the email id saved for that user, and a saved mail account. It
 * stops with a warning at the first one that is missing. Only then does it lock the form, mail the
 * new password through ComposeMailPage.SendMail and save it with UpdateUserPassword. Any exception
 * unlocks the form and shows the error, and the window stays open for another try.
 */
using System;
using System.Linq;
using System.Windows;
using BrisaRio.Core.Models.MailAccounts;
using BrisaRio.Core.Models.Users;
using BrisaRio.UI.Shared.Mail;

namespace BrisaRio.UI.Shared.Setup
{
    /// <summary>
    /// Mails a user a new password, to the email id saved for that user through the first saved mail account, then saves it
    /// (passwords are kept as hashes, so the old one cannot be sent).
    /// </summary>
    public partial class ForgotUserPasswordWindow : Window
    {
        private readonly IUserService userService = new UserService();
        private readonly IMailAccountService mailAccountService = new MailAccountService();

        public ForgotUserPasswordWindow()
        {
            InitializeComponent();
        }

        private async void btnSend_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Trimmed so that a name of only spaces counts as empty and surrounding spaces
                // don't break the lookup.
                string userName = txtUserName.Text.Trim();
                if (string.IsNullOrEmpty(userName))
                {
                    MessageBox.Show("Following Fields are mandatory " + Environment.NewLine + Environment.NewLine + "* User Name", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                string emailID = await userService.GetUserEmailIDByUserName(userName);
                if (string.IsNullOrEmpty(emailID))
                {
                    MessageBox.Show("No email id is saved for this user. Please contact your Administrator.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // The ?. covers a null list, and FirstOrDefault gives null for an empty one, so
                // both cases reach the warning below.
                MailAccount firstMailAccount = (await mailAccountService.GetMailAccounts())?.FirstOrDefault();
                if (firstMailAccount == null)
                {
                    MessageBox.Show("No mail account is saved to send the password from. Please contact your Administrator.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                ShowProgress(true);
                // The listed account is used only for its id; the account that sends the mail is
                // read again by that id.
                MailAccount mailAccount = await mailAccountService.GetMailAccountByID(firstMailAccount.MailAccountID);
                User user = await userService.GetUserByID(await userService.GetUserIDByUserName(userName));
                // Nine random bytes from the cryptographic generator give a 12-character Base64
                // string with no '=' padding, because 9 is a multiple of 3 (9 × 4 / 3 = 12).
                string newPassword = Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(9));

                await ComposeMailPage.SendMail(mailAccount, emailID, "TorvaDor Password", "Dear " + user.FullName + ",",
                    "Your new TorvaDor password for the user name " + user.UserName + " is: " + newPassword + Environment.NewLine + "Please change it after you log in.",
                    ComposeMailPage.MailFooterToText(await mailAccountService.GetMailFooterText(mailAccount.MailAccountID)), Enumerable.Empty<string>());
                // Only UserPassword is set on the new User. The save comes after the mail is sent,
                // so a failed send leaves the stored password unchanged.
                await userService.UpdateUserPassword(user.UserID, new User { UserPassword = newPassword });

                ShowProgress(false);
                MessageBox.Show("A new password has been mailed to " + emailID + ".", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Information);
                Close();
            }
            catch (Exception ex)
            {
                // Undoes ShowProgress(true) if the failure came after it; if the failure came
                // earlier, this call changes nothing.
                ShowProgress(false);
                MessageBox.Show("Unable to send password." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Disables the inputs and the Send button while the progress grid shows, so a second click
        /// can't start another send.
        /// </summary>
        private void ShowProgress(bool show)
        {
            gridBody.IsEnabled = !show;
            btnSend.IsEnabled = !show;
            gridProgress.Visibility = show ? Visibility.Visible : Visibility.Hidden;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
