/*
 * Collects a customer ID and password, prefilled from RegistrationHelper, and on OK checks that
 * both are non-empty before asking the client service for the client record by that ID. When the
 * response has status_cd 1 and its data deserializes into a Client, every row of
 * registration_details is deleted and a new "Registered" record built from the client's fields is
 * saved through the registration detail service. RegistrationHelper then reloads its values and
 * the window sets DialogResult to true. While the lookup runs, the form body is collapsed behind a
 * progress grid with OK disabled, and ShowGridRegistration brings the form back on the error
 * paths.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BrisaRio.Core.Helper;
using BrisaRio.Core.Models.CRM;
using BrisaRio.Core.Models.CRM.Clients;
using BrisaRio.Core.Models.RegistrationDetails;

namespace BrisaRio.UI.Shared.ProductLicense
{
    /// <summary>
    /// Interaction logic for CRMRegistrationWindow.xaml
    /// </summary>
    public partial class CRMRegistrationWindow : Window
    {
        /// <summary>
        /// Both services are constructed with the window and are used only by btnOK_Click.
        /// </summary>
        readonly IClientService clientService = new ClientService();
        readonly IRegistrationDetailService registrationDetailService = new RegistrationDetailService();
        public CRMRegistrationWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The boxes start with whatever values RegistrationHelper currently holds. An
                // exception while reading them is reported in a message box and does not stop the
                // window from loading.
                this.txtUsername.Text = RegistrationHelper.UserName;
                this.txtPassword.Password = RegistrationHelper.Password;
                this.txtUsername.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds a text of missing fields and returns true only when that text stays empty. An
        /// empty username adds "* Username"; an empty password adds a newline and "* UserPassword".
        /// For example, both empty gives "* Username", a newline and "* UserPassword", while only
        /// the password empty gives a leading newline before "* UserPassword". Whitespace counts as
        /// filled because only IsNullOrEmpty is tested. An exception also yields false.
        /// </summary>
        private bool ValidateFields()
        {
            try
            {
                string strValidationResults = "";
                if (string.IsNullOrEmpty(txtUsername.Text))
                {
                    strValidationResults = strValidationResults + "* Username";
                    // Each empty box gets a red border. ClearValue on a filled box removes that
                    // local brush so the border set by the style or template shows again.
                    txtUsername.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    strValidationResults.Replace("* Username", "");
                    txtUsername.ClearValue(TextBox.BorderBrushProperty);
                }

                if (string.IsNullOrEmpty(txtPassword.Password))
                {
                    strValidationResults = strValidationResults + Environment.NewLine + "* UserPassword";
                    txtPassword.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    strValidationResults.Replace("* UserPassword", "");
                    txtPassword.ClearValue(PasswordBox.BorderBrushProperty);
                }

                if (string.IsNullOrEmpty(strValidationResults))
                {
                    return true;
                }
                else
                {
                    MessageBox.Show("Following Fields are mandatory " + Environment.NewLine + Environment.NewLine + strValidationResults, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to Validate Login Data. Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// This is an async void handler, so exceptions from the awaited calls reach only the catch
        /// below, which restores the form.
        /// </summary>
        private async void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ValidateFields())
                {
                    // The progress grid is shown before the first await, which disables OK so it
                    // cannot be clicked again while the lookup is pending.
                    ShowGridProgress();
                    lblProgressStatus.Text = "Validating Username and UserPassword...";

                    CRMApiResponse cRMApiResponse = new CRMApiResponse();
                    // The lookup is keyed by the username text alone; the password box is only
                    // checked for emptiness.
                    cRMApiResponse = await clientService.GetClientByCustomerID(txtUsername.Text);
                    if (cRMApiResponse != null)
                    {
                        // A status_cd of 0 with an error object shows the server's message, brings
                        // the form back and returns before any local data is touched.
                        if (cRMApiResponse.status_cd.Equals(0))
                        {
                            if (cRMApiResponse.error != null)
                            {
                                // Message to the User.            
                                ShowGridRegistration();
                                MessageBox.Show(cRMApiResponse.error.message + Environment.NewLine + "Please contact product support.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return;
                            }
                        }
                        // For status_cd 1, data is a JSON string that is deserialized into Client.
                        // When data is null, the empty Client constructed just above is used
                        // instead.
                        if (cRMApiResponse.status_cd.Equals(1))
                        {
                            Client client = new Client();
                            if (cRMApiResponse.data != null)
                            {
                                client = Newtonsoft.Json.JsonConvert.DeserializeObject<Client>(cRMApiResponse.data);
                            }

                            // DeserializeObject returns null for JSON such as the literal null,
                            // and in that case nothing is deleted or saved.
                            if (client != null)
                            {
                                // First delete the older registration details.
                                string query = string.Empty;
                                // Deleting and saving are separate awaited calls. If the save
                                // throws, the catch runs after the old rows are already gone.
                                query = "Delete from registration_details";
                                // Delete All Existing Records.
                                await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", query);

                                // Save to Local Database
                                RegistrationDetail registrationDetail = new RegistrationDetail();
                                // Most fields copy across by name. Mobile and email take MobileNo1
                                // and EmailID1, and GSTINWEF and AnalyticsDate are set to null.
                                registrationDetail.RegistrationType = "Registered";
                                registrationDetail.UserName = client.CustomerID;
                                registrationDetail.Password = client.Password;
                                registrationDetail.FirstName = client.FirstName;
                                registrationDetail.LastName = client.LastName;
                                registrationDetail.CompanyName = client.CompanyName;
                                registrationDetail.GSTIN = client.GSTIN;
                                registrationDetail.GSTINWEF = null;
                                registrationDetail.PANNo = client.PANNo;
                                registrationDetail.ClientType = client.ClientType;
                                registrationDetail.Industry = client.Industry;
                                registrationDetail.Profession = client.Profession;
                                registrationDetail.ContactPerson = client.ContactPerson;
                                registrationDetail.BlockFlatNo = client.BlockFlatNo;
                                registrationDetail.BuildingName = client.BuildingName;
                                registrationDetail.StreetRoad = client.StreetRoad;
                                registrationDetail.AreaLocality = client.AreaLocality;
                                registrationDetail.StateID = client.StateID;
                                registrationDetail.City = client.City;
                                registrationDetail.PinCode = client.PinCode;
                                registrationDetail.PhoneNo = client.PhoneNo;
                                registrationDetail.MobileNo = client.MobileNo1;
                                registrationDetail.EmailID = client.EmailID1;
                                registrationDetail.PartnerName = client.PartnerName;
                                registrationDetail.RegistrationDate = client.RegistrationDate;
                                registrationDetail.AnalyticsDate = null;
                                registrationDetail.ClientStatus = client.ClientStatus;

                                await registrationDetailService.SaveRegistrationDetails(registrationDetail);
                            }
                        }
                    }
                    // The refresh of RegistrationHelper that follows comes before DialogResult is
                    // set, so the caller sees the new registration values once the dialog returns
                    // true.
                    MessageBox.Show("Registration details saved successfully.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Information);
                    // Set Registration details after Re-registration
                    await RegistrationHelper.SetRegistrationValues();

                    // Save
                    this.DialogResult = true;
                }

            }
            catch (Exception ex)
            {
                // A failure in the service, the deserialization or the database restores the form
                // and re-enables OK so the user can retry.
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
                ShowGridRegistration();
                return;
            }
        }

        /// <summary>
        /// Does the reverse of ShowGridProgress on the same two grids and the OK button.
        /// </summary>
        private void ShowGridRegistration()
        {
            gridProgress.Visibility = Visibility.Collapsed;
            gridBody.Visibility = Visibility.Visible;

            btnOK.IsEnabled = true;
        }

        private void ShowGridProgress()
        {
            gridProgress.Visibility = Visibility.Visible;
            gridBody.Visibility = Visibility.Collapsed;
            btnOK.IsEnabled = false;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel
            this.Close();
        }
    }
}
