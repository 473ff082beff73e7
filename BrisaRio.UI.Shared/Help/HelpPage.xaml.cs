/*
 * Hosts the help links; most of them open a modal window owned by the application's main window
 * and return when it closes. Manage License first checks for an internet connection. If the
 * registration state or the credentials are incomplete, it shows registration. Then, only if
 * credentials exist, it opens either license management or activation and reloads the license
 * data. Check Updates asks the product update service and picks one of three messages from the
 * status code and payload. Close goes back through the navigation service that hosts the page.
 */
using MahApps.Metro.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using BrisaRio.Core.Helper;
using BrisaRio.UI.Shared.ProductLicense;
using BrisaRio.Core.Models.CRM;
using BrisaRio.Core.Models.CRM.ProductUpdates;
using Newtonsoft.Json;

namespace BrisaRio.UI.Shared.Help
{
    /// <summary>
    /// Interaction logic for HelpPage.xaml
    /// </summary>
    public partial class HelpPage : Page
    {
        /// <summary>
        /// Created with the page and used only by the update check.
        /// </summary>
        private readonly IProductUpdateService productUpdateService = new ProductUpdateService();

        public HelpPage()
        {
            InitializeComponent();
        }

        #region Events

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async void lnkManageLicense_Click(object sender, RoutedEventArgs e)
        {
            // With no connection, the handler returns before any dialog is shown.
            if (!await Common.IsInternetAvailable())
            {
                System.Windows.MessageBox.Show("Please check your internet connection.", "TorvaDor GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                return;
            }

            // Registration is shown if any one condition holds, for example a "Registered" state
            // with an empty password.
            if(RegistrationHelper.RegistrationType != "Registered" || string.IsNullOrEmpty(RegistrationHelper.UserName) || string.IsNullOrEmpty(RegistrationHelper.Password))
            {
                CRMRegistrationWindow cRMRegistrationWindow = new CRMRegistrationWindow();
                cRMRegistrationWindow.Owner = Application.Current.MainWindow;
                cRMRegistrationWindow.ShowDialog();
            }
            
            // The credentials are read again after the dialog, so a registration finished there
            // continues in the same click; if they are still empty, nothing more happens.
            if (!string.IsNullOrEmpty(RegistrationHelper.UserName) && !string.IsNullOrEmpty(RegistrationHelper.Password))
            {
                // Only a true result opens management; any other result opens activation.
                if (LicenseDetails.IsProductsLicensed() == true)
                {
                    ProductLicenseManagementWindow productLicenseManagementWindow = new ProductLicenseManagementWindow();
                    productLicenseManagementWindow.Owner = Application.Current.MainWindow;
                    productLicenseManagementWindow.ShowDialog();
                }
                else
                {
                    ProductActivationWindow productActivationWindow = new ProductActivationWindow();
                    productActivationWindow.Owner = Application.Current.MainWindow;
                    productActivationWindow.ShowDialog();
                }

                // Runs after whichever of the two dialogs was shown has closed.
                await LicenseDetails.LoadProductsLicense();
            }
        }

        private void lnkManageClientPCS_Click(object sender, RoutedEventArgs e)
        {
            // The window loads its own list in its Loaded handler, and its dialog result is not
            // read here.
            ClientPCManageWindow clientPCManageWindow = new ClientPCManageWindow();
            clientPCManageWindow.Owner = Application.Current.MainWindow;
            clientPCManageWindow.ShowDialog();
        }

        private async void lnkCheckUpdates_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CRMApiResponse cRMApiResponse = await productUpdateService.GetProductUpdate();
                // Status 0 with an error object is treated as a service-side failure; its message
                // is shown with a note to contact support.
                if (cRMApiResponse != null && cRMApiResponse.status_cd.Equals(0) && cRMApiResponse.error != null)
                {
                    MessageBox.Show(cRMApiResponse.error.message + Environment.NewLine + "Please contact product support.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else if (cRMApiResponse != null && cRMApiResponse.status_cd.Equals(1) && cRMApiResponse.data != null)
                {
                    // Status 1 with data: the data string is JSON deserialized with
                    // Newtonsoft.Json into ProductUpdate for the name, version and download link.
                    ProductUpdate productUpdate = JsonConvert.DeserializeObject<ProductUpdate>(cRMApiResponse.data);
                    MessageBox.Show("Update available: " + productUpdate.ProductName + " " + productUpdate.ProductVersion + Environment.NewLine +
                        "Download it from: " + productUpdate.UpdateURL, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    // Every other case lands here, including a null response, status 0 without an
                    // error, or status 1 without data.
                    MessageBox.Show("Your software is up to date.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // Failures from the service call or from deserialization end up here.
                MessageBox.Show("Unable to check for updates." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void lnkOnlineSupport_Click(object sender, RoutedEventArgs e)
        {
            OnlineSupportWindow onlineSupportWindow = new OnlineSupportWindow();
            onlineSupportWindow.Owner = Application.Current.MainWindow;
            onlineSupportWindow.ShowDialog();
        }

        private void lnkBankDetails_Click(object sender, RoutedEventArgs e)
        {
            BankDetailsWindow bankDetailsWindow = new BankDetailsWindow();
            bankDetailsWindow.Owner = Application.Current.MainWindow;
            bankDetailsWindow.ShowDialog();
        }

        private void lnkContactUs_Click(object sender, RoutedEventArgs e)
        {
            ContactUsWindow contactUsWindow = new ContactUsWindow();
            contactUsWindow.Owner = Application.Current.MainWindow;
            contactUsWindow.ShowDialog();
        }

        private void lnkSupportCenter_Click(object sender, RoutedEventArgs e)
        {
        }

        private void lnkAbout_Click(object sender, RoutedEventArgs e)
        {
            // The version comes from the entry assembly's name; if there is no entry assembly, ?.
            // yields null and the concatenation appends nothing.
            MessageBox.Show(BrisaRioFunctions.ProductName + Environment.NewLine + "Version: " + System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the previous journal entry of the frame that hosts this page.
            this.NavigationService.GoBack();
        }

        #endregion Events
    }
}
