/*
 * Activates a licence for the chosen product with two requests to the CRM licence service. The
 * first request returns a product key for the user, product and product type; the second activates
 * that key for this machine's ID and name. Each reply is checked before going on. Only when both
 * succeed is a licence saved locally and the shared LicenseDetails product table reloaded.
 * DialogResult true then tells the opener that activation happened.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using BrisaRio.Core.Helper;
using BrisaRio.Core.Models.CRM;
using BrisaRio.Core.Models.CRM.CRMLicenses;
using BrisaRio.Core.Models.Licenses;

namespace BrisaRio.UI.Shared.ProductLicense
{
    /// <summary>
    /// Activates a product on this computer: the activation server gives the product key, then the activation,
    /// which is saved as a Registered licence.
    /// </summary>
    public partial class ProductActivationWindow : Window
    {
        private readonly ICRMLicenseService cRMLicenseService = new CRMLicenseService();
        private readonly ILicenseService licenseService = new LicenseService();

        public ProductActivationWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The grid shows the product table that LicenseDetails already holds. If that table is
            // null, the grid gets null and stays empty.
            dgProducts.DataContext = LicenseDetails.dtProductsLicense?.DefaultView;
        }

        private bool IsRefused(CRMApiResponse cRMApiResponse)
        {
            // Only status_cd 1 with data counts as success. A null reply, any other status, or
            // missing data shows the server's error message, or a fallback message, and returns
            // true so the caller stops.
            if (cRMApiResponse != null && cRMApiResponse.status_cd.Equals(1) && cRMApiResponse.data != null)
            {
                return false;
            }
            string message = cRMApiResponse?.error?.message ?? "No answer from the activation server.";
            MessageBox.Show(message + Environment.NewLine + "Please contact product support.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
            return true;
        }

        private async void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dgProducts.SelectedItem is not DataRowView drvProduct)
                {
                    MessageBox.Show("Please select a product from the list and try again.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                int productID = Convert.ToInt32(drvProduct.Row["product_id"]);
                // The product type is the text of the selected ComboBoxItem. It is sent in both
                // requests and stored in the saved licence.
                string productType = ((ComboBoxItem)cmbProductType.SelectedItem).Content.ToString();

                ShowProgress("Getting product key...");
                CRMApiResponse cRMApiResponse = await cRMLicenseService.GetProductKey(RegistrationHelper.UserName, productID, productType);
                if (IsRefused(cRMApiResponse))
                {
                    HideProgress();
                    return;
                }
                // data holds a JSON string, so deserializing it to string removes the quotes; for
                // example, "\"K1\"" becomes K1.
                string productKey = JsonConvert.DeserializeObject<string>(cRMApiResponse.data);

                ShowProgress("Activating...");
                cRMApiResponse = await cRMLicenseService.GetActivateLicense(RegistrationHelper.UserName, productID, productType, productKey,
                    LicenseDetails.MachineID, Environment.MachineName);
                if (IsRefused(cRMApiResponse))
                {
                    HideProgress();
                    return;
                }

                License license = new License();
                license.ProductID = productID;
                license.LicenseType = "Registered";
                license.ProductType = productType;
                license.ProductKey = productKey;
                license.MachineID = LicenseDetails.MachineID;
                license.ActivationID = JsonConvert.DeserializeObject<string>(cRMApiResponse.data);
                license.ActivationDate = DateTime.Now;
                license.LicenseStatus = "Activated";
                await licenseService.SaveLicense(license);
                // Reloading the shared table lets any code that reads LicenseDetails see the new
                // licence.
                await LicenseDetails.LoadProductsLicense();

                HideProgress();
                MessageBox.Show("Product activated successfully.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Information);
                // Setting DialogResult closes the window and makes ShowDialog return true to the
                // opener.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show("Unable to activate." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ShowProgress(string status)
        {
            // Both steps reuse the same overlay; only its status text changes.
            lblProgressStatus.Text = status;
            gridProgress.Visibility = Visibility.Visible;
            btnActivate.IsEnabled = false;
        }

        private void HideProgress()
        {
            gridProgress.Visibility = Visibility.Hidden;
            btnActivate.IsEnabled = true;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
