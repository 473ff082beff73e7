/*
 * Gives the logged-in user one button per screen. All but one navigate the hosting
 * NavigationService to a new page instance, so no page state carries over between visits. Change
 * password instead opens a modal dialog owned by the main window. My Account and change password
 * fill their screens from UserHelper's details of the current user.
 */
using System.Windows;
using System.Windows.Controls;
using BrisaRio.Core.Helper;
using BrisaRio.UI.Shared.Help;
using BrisaRio.UI.Shared.Mail;
using BrisaRio.UI.Shared.ProductLicense;
using BrisaRio.UI.Shared.Setup;
using BrisaRio.UI.Shared.Utility.ContactDetails;

namespace BrisaRio
{
    /// <summary>
    /// Where login leads: opens each of the shared pages and windows.
    /// </summary>
    public partial class HomePage : Page
    {
        public HomePage()
        {
            InitializeComponent();
        }

        private void btnAddUser_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new AddEditUserPage());
        }

        private void btnMyAccount_Click(object sender, RoutedEventArgs e)
        {
            // Opens the same page as Add User, switched to edit mode on the current user's id.
            AddEditUserPage addEditUserPage = new AddEditUserPage();
            addEditUserPage.isEdit = true;
            addEditUserPage.userID = UserHelper.UserID;
            addEditUserPage.IsSystemDefined = UserHelper.IsSystemDefined == true;
            NavigationService.Navigate(addEditUserPage);
        }

        private void btnUserRoles_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new UserRolesPage());
        }

        private void btnChangePassword_Click(object sender, RoutedEventArgs e)
        {
            ChangeUserPasswordWindow changeUserPasswordWindow = new ChangeUserPasswordWindow();
            // Owned by the main window so the dialog stays above it; ShowDialog blocks input to
            // that window until the dialog closes.
            changeUserPasswordWindow.Owner = Application.Current.MainWindow;
            changeUserPasswordWindow.userID = UserHelper.UserID;
            changeUserPasswordWindow.userName = UserHelper.UserName;
            // ShowDialog returns only when the dialog closes, and its result is not used.
            changeUserPasswordWindow.ShowDialog();
        }

        private void btnEmailAccounts_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new EmailAccountsPage());
        }

        private void btnComposeMail_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new ComposeMailPage());
        }

        private void btnSentMails_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new SentMailsPage());
        }

        private void btnContacts_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new ContactDetailsPage());
        }

        private void btnDemoRegistration_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new RegistrationPage());
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new HelpPage());
        }
    }
}
