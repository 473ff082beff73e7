/*
 * Shows the licences that the activation server lists for the current user and lets the user
 * surrender one. LoadRegisteredSoftwares runs when the window opens and again after the surrender
 * dialog reports success, so the grid is refreshed after each successful surrender. The selected
 * grid row is handed to the surrender dialog along with its product ID.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;
using BrisaRio.Core.Helper;
using BrisaRio.Core.Models.CRM;
using BrisaRio.Core.Models.CRM.CRMLicenses;

namespace BrisaRio.UI.Shared.ProductLicense
{
    /// <summary>
    /// Lists the customer's registered software from the activation server; Surrender gives a licence back.
    /// </summary>
    public partial class ProductLicenseManagementWindow : Window
    {
        private readonly ICRMLicenseService cRMLicenseService = new CRMLicenseService();

        public ProductLicenseManagementWindow()
        {
            InitializeComponent();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            await LoadRegisteredSoftwares();
        }

        private async Task LoadRegisteredSoftwares()
        {
            try
            {
                gridProgress.Visibility = Visibility.Visible;
                CRMApiResponse cRMApiResponse = await cRMLicenseService.GetRegisteredSoftwares(RegistrationHelper.UserName);
                // The overlay is hidden before the reply is examined, and the catch hides it again
                // if the call throws.
                gridProgress.Visibility = Visibility.Hidden;

                // Status 0 with an error shows the server's message. A null reply, or status 0
                // with no error, falls through and leaves the grid unchanged without any message.
                if (cRMApiResponse != null && cRMApiResponse.status_cd.Equals(0) && cRMApiResponse.error != null)
                {
                    MessageBox.Show(cRMApiResponse.error.message + Environment.NewLine + "Please contact product support.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (cRMApiResponse != null && cRMApiResponse.status_cd.Equals(1) && cRMApiResponse.data != null)
                {
                    // Newtonsoft turns the JSON array of row objects into a DataTable whose
                    // columns take the JSON property names, which is where the ProductID column
                    // read below comes from.
                    dgProductLicense.DataContext = JsonConvert.DeserializeObject<DataTable>(cRMApiResponse.data)?.DefaultView;
                }
            }
            catch (Exception ex)
            {
                gridProgress.Visibility = Visibility.Hidden;
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async void btnSurrender_Click(object sender, RoutedEventArgs e)
        {
            if (dgProductLicense.SelectedItem is not DataRowView drvProductLicense)
            {
                MessageBox.Show("Please select a product from the list and try again.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            ProductLicenseSurrenderWindow productLicenseSurrenderWindow = new ProductLicenseSurrenderWindow();
            productLicenseSurrenderWindow.Owner = this;
            // The surrender window gets both the product ID and the whole row. The list is
            // reloaded only when that window closes with true.
            productLicenseSurrenderWindow.productID = Convert.ToInt32(drvProductLicense.Row["ProductID"]);
            productLicenseSurrenderWindow.drvProductLicense = drvProductLicense;
            if (productLicenseSurrenderWindow.ShowDialog() == true)
            {
                await LoadRegisteredSoftwares();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
