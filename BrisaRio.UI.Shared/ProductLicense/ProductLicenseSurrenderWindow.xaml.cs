/*
 * Shows one product license row in a dialog and lets the user surrender that license. The caller
 * sets productID and drvProductLicense before showing the window. Window_Loaded copies the row's
 * columns into labels. The surrender button asks for confirmation, sends the surrender request to
 * the CRM license service and, on a success status, deletes the local license record and sets
 * DialogResult to true. ShowProgress and HideProgress lock and unlock the form around the request,
 * and exceptions are reported in message boxes.
 */
using System;
using System.Windows;
using BrisaRio.Core.Helper;
using BrisaRio.Core.Models.CRM;
using BrisaRio.Core.Models.CRM.CRMLicenses;
using BrisaRio.Core.Models.Licenses;

namespace BrisaRio.UI.Shared.ProductLicense
{
    /// <summary>
    /// Interaction logic for ProductLicenseSurrenderWindow.xaml
    /// </summary>
    public partial class ProductLicenseSurrenderWindow : Window
    {
        /// <summary>
        /// Remote service that receives the surrender request.
        /// </summary>
        private readonly ICRMLicenseService cRMLicenseService = new CRMLicenseService();
        /// <summary>
        /// Local license store, used only after the remote call reports success, to delete the
        /// record by productID.
        /// </summary>
        private readonly ILicenseService licenseService = new LicenseService();

        /// <summary>
        /// Must be set by the caller before the window is shown; the same id is used for the remote
        /// surrender and the local delete, and it stays 0 if never set.
        /// </summary>
        public int productID = 0;
        /// <summary>
        /// Source row for both the labels and the surrender request; when it is null the labels
        /// stay empty and the surrender button does nothing.
        /// </summary>
        public System.Data.DataRowView drvProductLicense = null;

        public ProductLicenseSurrenderWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                string productName = string.Empty;
                string productType = string.Empty;
                string productKey = string.Empty;
                string registrationDate = string.Empty;
                string licenseState = string.Empty;
                string licenseStatus = string.Empty;
                string machineName = string.Empty;

                if (drvProductLicense != null)
                {
                    // Columns are read by name, so a missing column throws and the catch below
                    // reports it.
                    productName = drvProductLicense.Row["ProductName"].ToString();
                    lblProductName.Text = productName;

                    productType = drvProductLicense.Row["ProductType"].ToString();
                    lblProductType.Text = productType;

                    productKey = drvProductLicense.Row["ProductKey"].ToString();
                    lblProductKey.Text = productKey;

                    // A DBNull value becomes an empty string, so the label is set only when
                    // Common.IsValidDate accepts the text, and it is shown as day, month and
                    // four-digit year.
                    registrationDate = drvProductLicense.Row["RegistrationDate"].ToString();
                    if (registrationDate is not null && Common.IsValidDate(registrationDate))
                    {
                        lblRegistrationDate.Text = Convert.ToDateTime(registrationDate).ToString("dd/MM/yyyy");
                    }

                    licenseState = drvProductLicense.Row["LicenseState"].ToString();
                    lblLicenseState.Text = licenseState;

                    licenseStatus = drvProductLicense.Row["LicenseStatus"].ToString();
                    lblLicenseStatus.Text = licenseStatus;

                    machineName = drvProductLicense.Row["MachineName"].ToString();
                    lblMachineName.Text = machineName;
                }
            }
            catch (Exception ex)
            {
                // Re-enables the body here too, so the form stays usable after a load error.
                HideProgress();
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// An async void handler, so exceptions from the awaited service calls can only be handled
        /// by this method's own catch.
        /// </summary>
        private async void btnSurrenderLicense_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (drvProductLicense != null)
                {
                    string productType = string.Empty;
                    string action = string.Empty;

                    productType = drvProductLicense.Row["ProductType"].ToString();
                    action = drvProductLicense.Row["Action"].ToString();

                    MessageBoxResult confirmation = MessageBox.Show("Are you sure you want to surrender this license?", "TorvaDor GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (confirmation == MessageBoxResult.Yes)
                    {
                        // The form is locked before the await so the request cannot be sent twice
                        // while one is in flight.
                        ShowProgress();
                        lblProgressStatus.Text = "Surrendering License Please Wait...";

                        string username = string.Empty;
                        string password = string.Empty;

                        username = RegistrationHelper.UserName;
                        password = RegistrationHelper.Password;

                        CRMApiResponse apiResponse = new CRMApiResponse();
                        // The machine id comes from the static LicenseDetails, not from the row.
                        apiResponse = await cRMLicenseService.SurrenderLicense(username, productID, productType, LicenseDetails.MachineID);

                        if (apiResponse is null)
                        {
                            HideProgress();

                            MessageBox.Show("Unable to Surrender Licence.", "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }

                        if (apiResponse is not null)
                        {
                            // Status 0 with an error object shows the error message and stops
                            // here; status 0 without an error falls through to the final
                            // HideProgress with no message.
                            if (apiResponse.status_cd.Equals(0))
                            {
                                if (apiResponse.error is not null)
                                {
                                    HideProgress();

                                    MessageBox.Show("Unable to Surrender Licence." + Environment.NewLine + "Erros is: " + apiResponse.error.message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    return;
                                }
                            }

                            // The local license is removed only after the server reports success,
                            // and setting DialogResult to true closes the dialog and tells the
                            // caller the surrender succeeded.
                            if (apiResponse.status_cd.Equals(1))
                            {
                                await licenseService.DeleteLicenseByProductID(productID);

                                HideProgress();

                                MessageBox.Show("License Surrendered Sucessfully.", "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Information);

                                DialogResult = true;
                            }
                        }
                        // Reached for any status not handled above, and also after success, so the
                        // form is always unlocked.
                        HideProgress();
                    }
                }
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region Common Methods

        /// <summary>
        /// Locks the body and the button while the progress overlay is visible; HideProgress undoes
        /// each step.
        /// </summary>
        private void ShowProgress()
        {
            gridBody.IsEnabled = false;
            gridProgress.Visibility = Visibility.Visible;
            btnSurrenderLicense.IsEnabled = false;
        }

        private void HideProgress()
        {
            gridBody.IsEnabled = true;
            // Hidden rather than Collapsed, so the overlay keeps its layout space.
            gridProgress.Visibility = Visibility.Hidden;
            btnSurrenderLicense.IsEnabled = true;
        }

        #endregion Common Methods
    }
}
