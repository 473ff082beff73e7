/*
 * Runs a two-step demo registration page. In the first step the user enters contact and address
 * details and receives one-time codes by mobile and email. In the second step, if the typed codes
 * match, the details are saved to the local registration_details table and as a lead through the
 * CRM services. btnContinue_Click and btnBack_Click decide what to do from whether
 * gridDemoUserDetails or gridOTPVerificationDetails is visible, so those grids' visibility is the
 * page's record of the active step. The codes from the first step are held in the oTP field until
 * the second step compares them. StartProcess then runs its CRM checks in a fixed order (partner
 * ID, demo already registered, lead exists), and on success it refreshes the registration values
 * and navigates back.
 */
using MahApps.Metro.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using BrisaRio.Core.Helper;
using BrisaRio.Core.Models.CRM;
using BrisaRio.Core.Models.CRM.Leads;
using BrisaRio.Core.Models.CRM.OTP;
using BrisaRio.Core.Models.CRM.Partners;
using BrisaRio.Core.Models.RegistrationDetails;
using BrisaRio.Core.Models.StateMasters;
using BrisaRio.UI.Shared.Help;

namespace BrisaRio.UI.Shared.ProductLicense
{
    /// <summary>
    /// Interaction logic for RegistrationPage.xaml
    /// </summary>
    public partial class RegistrationPage : Page
    {
        /// <summary>
        /// Holds the codes returned by the OTP request in the first step of btnContinue_Click; the
        /// second step compares txtMobileOTP and txtEmailOTP against its MobileOTP and EmailOTP.
        /// Each new request replaces it. If deserialization produces null, or either code is null,
        /// the second step does nothing.
        /// </summary>
        OTP? oTP { get; set; } = new OTP();
        /// <summary>
        /// The services are created once with the page and reused for every click, so a user who
        /// retries after a failure goes through the same instances.
        /// </summary>
        readonly IOTPService oTPService = new OTPService();
        readonly ILeadService leadService = new LeadService();
        readonly IPartnerService partnerService = new PartnerService();
        readonly Core.Models.CRM.Clients.IClientService clientService = new Core.Models.CRM.Clients.ClientService();
        readonly IRegistrationDetailService registrationDetailService = new RegistrationDetailService();
        readonly IStateMasterService stateMasterService = new StateMasterService();

        public RegistrationPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Runs each time the page raises Loaded. Combo filling is written to tolerate repeats, and
        /// any failure is logged and shown while the page stays open.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                FillComboBoxItems();
                LoadState();
                txtFirstName.Focus();
            }
            catch (Exception ex)
            {
                SerilogService.Error("An error occurred", ex);
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #region Methods
        /// <summary>
        /// Fills the profession list only when the combo is still empty, so a second Loaded event
        /// does not duplicate the entries. Index 0 is the "Select" placeholder, which
        /// ValidateDemoUserDetailsFields treats as no choice.
        /// </summary>
        private void FillComboBoxItems()
        {
            try
            {
                if (cmbProfession.Items.Count.Equals(0))
                {
                    cmbProfession.Items.Clear();
                    cmbProfession.Items.Add("Select");
                    cmbProfession.Items.Add("Accountant");
                    cmbProfession.Items.Add("Chartered Accountant");
                    cmbProfession.Items.Add("Company");
                    cmbProfession.Items.Add("Lawyer");
                    cmbProfession.Items.Add("Tax Consultant");
                    cmbProfession.Items.Add("Other");
                    cmbProfession.SelectedIndex = 0;
                }
            }
            catch (Exception)
            {
                // Rethrows with the original stack so Page_Loaded's handler is the one that logs
                // and reports the error.
                throw;
            }
        }
        /// <summary>
        /// Binds the state combo to the shared master list with a "Select" entry in front. It is
        /// rebuilt on every call, so a repeated Loaded event replaces the binding rather than
        /// adding to it.
        /// </summary>
        private void LoadState()
        {
            try
            {
                ObservableCollection<StateMaster> lstStateMaster = new ObservableCollection<StateMaster>();
                // The ObservableCollection constructor copies the master list's elements, so
                // inserting the placeholder below changes only this page's copy and not
                // TorvaDorMasterTables.StateMaster.
                lstStateMaster = TorvaDorMasterTables.StateMaster == null ? null : new ObservableCollection<StateMaster>(TorvaDorMasterTables.StateMaster);
                // When the master list is null or empty the combo is left unbound, SelectedItem
                // stays null and validation always reports "* State".
                if (lstStateMaster != null && lstStateMaster.Count > 0)
                {
                    // The placeholder has ID 0. Validation rejects it by its text, so 0 never
                    // reaches StateID on a saved record.
                    StateMaster stateMaster = new StateMaster();
                    stateMaster.ID = 0;
                    stateMaster.StateName = "Select";

                    lstStateMaster.Insert(0, stateMaster);

                    cmbState.ItemsSource = lstStateMaster;
                    cmbState.DisplayMemberPath = "StateName";
                    // SelectedValue therefore yields the StateMaster ID, which StartProcess
                    // converts with Convert.ToInt32 for both the registration detail and the lead.
                    cmbState.SelectedValuePath = "ID";
                    cmbState.SelectedIndex = 0;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Checks every field of the detail step in turn. A failing field gets a red border and a
        /// "* name" line added to validateText; a passing field has its border reset. The method
        /// returns true only when no line was added; otherwise it shows all collected lines in one
        /// warning. It runs before any network call, so a form that fails validation never requests
        /// an OTP.
        /// </summary>
        private bool ValidateDemoUserDetailsFields()
        {
            try
            {
                // Collects one line per failed check. It stays empty only if every check below
                // passes, and that emptiness is the method's result.
                string validateText = "";

                // First Name
                if (string.IsNullOrEmpty(txtFirstName.Text) | txtFirstName.Text.Length < 3)
                {
                    // Fewer than 3 characters fails. For example, "Al" has length 2, so it is
                    // flagged, while "Ali" passes.
                    validateText = validateText + "* First Name";
                    // The red border stays until a later validation pass reaches the else branch
                    // for this field.
                    txtFirstName.BorderBrush = Brushes.Red;
                }
                else
                {
                    validateText.Replace("* First Name", "");
                    // ClearValue removes the local red brush so the border falls back to the
                    // style's value instead of being set to a fixed colour.
                    txtFirstName.ClearValue(Control.BorderBrushProperty);
                }

                // Last Name
                if (string.IsNullOrEmpty(txtLastName.Text) | txtLastName.Text.Length < 3)
                {
                    validateText = validateText + Environment.NewLine + "* Last Name";
                    txtLastName.BorderBrush = Brushes.Red;
                }
                else
                {
                    validateText.Replace("* Last Name", "");
                    txtLastName.ClearValue(Control.BorderBrushProperty);
                }

                //Company Name
                if (string.IsNullOrEmpty(txtCompanyName.Text) | txtCompanyName.Text.Length < 5)
                {
                    // The company name needs at least 5 characters: "Acme" (4) is flagged and
                    // "Acme1" (5) passes. The same limit applies to the contact person below.
                    validateText = validateText + Environment.NewLine + "* Company Name";
                    txtCompanyName.BorderBrush = Brushes.Red;
                }
                else
                {
                    validateText.Replace("* Company Name", "");
                    txtCompanyName.ClearValue(Control.BorderBrushProperty);
                }

                // Contact Person
                if (string.IsNullOrEmpty(txtContactPerson.Text) | txtContactPerson.Text.Length < 5)
                {
                    validateText = validateText + Environment.NewLine + "* Contact Person";
                    txtContactPerson.BorderBrush = Brushes.Red;
                }
                else
                {
                    validateText.Replace("* Contact Person", "");
                    txtContactPerson.ClearValue(Control.BorderBrushProperty);
                }

                // Profession
                if (cmbProfession.SelectedItem == null || cmbProfession.Text.Equals("Select"))
                {
                    // cmbProfession.Text is the displayed item, so the "Select" placeholder at
                    // index 0 counts as no profession chosen.
                    validateText = validateText + Environment.NewLine + "* Profession";
                    cmbProfession.BorderBrush = Brushes.Red;
                }
                else
                {
                    validateText.Replace("* Satatus", "");
                    cmbProfession.ClearValue(Control.BorderBrushProperty);
                }

                // Block/Flat No
                if (string.IsNullOrEmpty(txtBlockFlatNo.Text))
                {
                    // The address fields from here to City only have to be non-empty; no minimum
                    // length applies.
                    validateText = validateText + Environment.NewLine + "* Block/Flat No";
                    txtBlockFlatNo.BorderBrush = Brushes.Red;
                }
                else
                {
                    validateText.Replace("* Block/Flat No", "");
                    txtBlockFlatNo.ClearValue(Control.BorderBrushProperty);
                }

                // Building Name
                if (string.IsNullOrEmpty(txtBuildingName.Text))
                {
                    validateText = validateText + Environment.NewLine + "* Building Name";
                    txtBuildingName.BorderBrush = Brushes.Red;
                }
                else
                {
                    validateText.Replace("* Building Name", "");
                    txtBuildingName.ClearValue(Control.BorderBrushProperty);
                }

                // Street/Road
                if (string.IsNullOrEmpty(txtStreetRoad.Text))
                {
                    validateText = validateText + Environment.NewLine + "* Street/Road";
                    txtStreetRoad.BorderBrush = Brushes.Red;
                }
                else
                {
                    validateText.Replace("* Street/Road", "");
                    txtStreetRoad.ClearValue(Control.BorderBrushProperty);
                }

                // Area/Locality
                if (string.IsNullOrEmpty(txtAreaLocality.Text))
                {
                    validateText = validateText + Environment.NewLine + "* Area/Locality";
                    txtAreaLocality.BorderBrush = Brushes.Red;
                }
                else
                {
                    validateText.Replace("* Area/Locality", "");
                    txtAreaLocality.ClearValue(Control.BorderBrushProperty);
                }

                // City
                if (string.IsNullOrEmpty(txtCity.Text))
                {
                    validateText = validateText + Environment.NewLine + "* City";
                    txtCity.BorderBrush = Brushes.Red;
                }
                else
                {
                    validateText.Replace("* City", "");
                    txtCity.ClearValue(Control.BorderBrushProperty);
                }

                // Pin Code
                if (string.IsNullOrEmpty(txtPinCode.Text))
                {
                    validateText = validateText + Environment.NewLine + "* Pin Code";
                    txtPinCode.BorderBrush = Brushes.Red;
                }
                else
                {
                    validateText.Replace("* Pin Code", "");
                    txtPinCode.ClearValue(Control.BorderBrushProperty);
                }

                if (!string.IsNullOrEmpty(txtPinCode.Text))
                {
                    // Runs only for a non-empty pin code, which must be exactly 6 characters.
                    // "12345" adds "* Pin Code is invalid", while "123456" passes. StartProcess
                    // later converts this value to an int.
                    if (!txtPinCode.Text.Length.Equals(6))
                    {
                        validateText = validateText + Environment.NewLine + "* Pin Code is invalid";
                        txtPinCode.BorderBrush = Brushes.Red;
                    }
                    else
                    {
                        validateText.Replace("* Pin Code is invalid", "");
                        txtPinCode.ClearValue(Control.BorderBrushProperty);
                    }
                }

                // State
                if (cmbState.SelectedItem == null || cmbState.Text.Equals("Select"))
                {
                    // Like profession, the state is rejected when nothing is bound (SelectedItem
                    // null) or when the "Select" placeholder is shown.
                    validateText = validateText + Environment.NewLine + "* State";
                    cmbState.BorderBrush = Brushes.Red;
                }
                else
                {
                    validateText.Replace("* State", "");
                    cmbState.ClearValue(Control.BorderBrushProperty);
                }

                // Phone No
                if (string.IsNullOrEmpty(txtPhoneNo.Text))
                {
                    validateText = validateText + Environment.NewLine + "* Phone No";
                    txtPhoneNo.BorderBrush = Brushes.Red;
                }
                else
                {
                    validateText.Replace("* Phone No", "");
                    txtPhoneNo.ClearValue(Control.BorderBrushProperty);
                }

                // Mobile No
                if (string.IsNullOrEmpty(txtMobileNo.Text))
                {
                    validateText = validateText + Environment.NewLine + "* Mobile No";
                    txtMobileNo.BorderBrush = Brushes.Red;
                }
                else
                {
                    validateText.Replace("* Mobile No", "");
                    txtMobileNo.ClearValue(Control.BorderBrushProperty);
                }

                if (!string.IsNullOrEmpty(txtMobileNo.Text))
                {
                    if (!Common.IsValidMobileNo(txtMobileNo.Text))
                    {
                        // Format checking is left to Common.IsValidMobileNo and applies only when
                        // the box is non-empty, so an empty box produces just the "* Mobile No"
                        // line.
                        validateText = validateText + Environment.NewLine + "* Invalid Mobile No. Please enter correct mobile no.";
                        txtMobileNo.BorderBrush = Brushes.Red;
                    }
                    else
                    {
                        validateText.Replace("* Invalid Mobile No. Please enter correct mobile no.", "");
                        txtMobileNo.ClearValue(Control.BorderBrushProperty);
                    }
                }

                // Email ID
                if (string.IsNullOrEmpty(txtEmailID.Text))
                {
                    validateText = validateText + Environment.NewLine + "* Email ID";
                    txtEmailID.BorderBrush = Brushes.Red;
                }
                else
                {
                    validateText.Replace("* Email ID", "");
                    txtEmailID.ClearValue(Control.BorderBrushProperty);
                }

                if (!string.IsNullOrEmpty(txtEmailID.Text))
                {
                    if (!Common.IsValidEmailID(txtEmailID.Text))
                    {
                        // The email format is checked by Common.IsValidEmailID.
                        // txtEmailID_LostFocus has usually lowercased the text before this point.
                        validateText = validateText + Environment.NewLine + "* Invalid Email ID. Please enter correct email id.";
                        txtEmailID.BorderBrush = Brushes.Red;
                    }
                    else
                    {
                        validateText.Replace("* Invalid Email ID. Please enter correct email id.", "");
                        txtEmailID.ClearValue(Control.BorderBrushProperty);
                    }
                }

                // Demo ID
                if (string.IsNullOrEmpty(txtRegistrationNo.Password) & !(txtRegistrationNo.Password.Length == 5))
                {
                    validateText = validateText + Environment.NewLine + "* Incorrect Demo ID. Please enter valid Demo ID.";
                    txtRegistrationNo.BorderBrush = Brushes.Red;
                }
                else
                {
                    validateText.Replace("* Incorrect Demo ID. Please enter valid Demo ID.", "");
                    txtRegistrationNo.ClearValue(Control.BorderBrushProperty);
                }

                // Executive Name
                if (string.IsNullOrEmpty(cmbExecutiveName.Text) || cmbExecutiveName.Text.Equals("Select"))
                {
                    // The executive combo is filled only by txtRegistrationNo_LostFocus. If the
                    // entered number matched none of its branches, the combo has no items, Text is
                    // empty, and this check fails.
                    validateText = validateText + Environment.NewLine + "* Select Executive Name";
                    cmbExecutiveName.BorderBrush = Brushes.Red;
                }
                else
                {
                    validateText.Replace("* Select Executive Name", "");
                    cmbExecutiveName.ClearValue(Control.BorderBrushProperty);
                }

                // Passing means not one failure line was appended above.
                if (string.IsNullOrEmpty(validateText))
                {
                    return true;
                }
                else
                {
                    // A single message lists every failed field at once, so the user can correct
                    // them all before clicking again.
                    MessageBox.Show("Following Fields are mandatory " + Environment.NewLine + Environment.NewLine + validateText, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception during validation is reported and treated as a failed validation,
                // so btnContinue_Click does not go on to request an OTP.
                MessageBox.Show("Unable to Validate User Data. Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        #endregion

        #region Controls Events

        private void txtFirstName_LostFocus(object sender, RoutedEventArgs e)
        {
            // On leaving the box the text is converted by Common.ConvertTextCase in "TITLE" mode.
            // The same is done for the name and address boxes below, so validation and saving see
            // the converted text.
            txtFirstName.Text = Common.ConvertTextCase(txtFirstName.Text, "TITLE");
        }
        private void txtLastName_LostFocus(object sender, RoutedEventArgs e)
        {
            txtLastName.Text = Common.ConvertTextCase(txtLastName.Text, "TITLE");
        }
        private void txtCompanyName_LostFocus(object sender, RoutedEventArgs e)
        {
            txtCompanyName.Text = Common.ConvertTextCase(txtCompanyName.Text, "TITLE");
        }
        private void txtContactPerson_LostFocus(object sender, RoutedEventArgs e)
        {
            txtContactPerson.Text = Common.ConvertTextCase(txtContactPerson.Text, "TITLE");
        }
        private void txtBlockFlatNo_LostFocus(object sender, RoutedEventArgs e)
        {
            txtBlockFlatNo.Text = Common.ConvertTextCase(txtBlockFlatNo.Text, "TITLE");
        }
        private void txtBuildingName_LostFocus(object sender, RoutedEventArgs e)
        {
            txtBuildingName.Text = Common.ConvertTextCase(txtBuildingName.Text, "TITLE");
        }
        private void txtStreetRoad_LostFocus(object sender, RoutedEventArgs e)
        {
            txtStreetRoad.Text = Common.ConvertTextCase(txtStreetRoad.Text, "TITLE");
        }
        private void txtAreaLocality_LostFocus(object sender, RoutedEventArgs e)
        {
            txtAreaLocality.Text = Common.ConvertTextCase(txtAreaLocality.Text, "TITLE");
        }
        private void txtCity_LostFocus(object sender, RoutedEventArgs e)
        {
            txtCity.Text = Common.ConvertTextCase(txtCity.Text, "TITLE");
        }
        private void txtEmailID_LostFocus(object sender, RoutedEventArgs e)
        {
            // Lowercases the email on leaving the box, so the value sent for the OTP, the lead
            // checks and the saved records is the same lowercase string.
            txtEmailID.Text = txtEmailID.Text.ToLower();
        }
        /// <summary>
        /// Acts as a two-step state machine keyed on grid visibility. On the detail step it
        /// validates and requests the codes; on the code step it checks the typed codes and runs
        /// StartProcess. async void is needed for an event handler, so every failure must be caught
        /// here; the catch puts the page back on the detail step.
        /// </summary>
        private async void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Detail step. A failed ValidateDemoUserDetailsFields has already shown its own
                // message, so nothing else happens here.
                if (gridDemoUserDetails.Visibility == Visibility.Visible)
                {
                    if (ValidateDemoUserDetailsFields())
                    {

                        // Shows the progress panel and disables Continue before the await, so a
                        // second click cannot start another request while this one is in flight.
                        lblProgressStatus.Text = "Generating OTP. Please wait";
                        gridProgress.Visibility = Visibility.Visible;
                        gridRegistrationBody.Visibility = Visibility.Hidden;
                        btnContinue.IsEnabled = false;

                        CRMApiResponse? crmApiResponse = new CRMApiResponse();
                        // Asks the OTP service to send codes to the entered email and mobile
                        // number. Its response carries the codes, which are kept for the next
                        // step.
                        crmApiResponse = await oTPService.GetDemoRegistrationOTP(txtEmailID.Text, txtMobileNo.Text);

                        if (crmApiResponse == null)
                        {
                            // A null response brings back the detail form with Continue enabled,
                            // so the user can try again.
                            ShowGridRegistration();
                            MessageBox.Show("Unable to Generate OTP. Please contact product support.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        else
                        {
                            if (crmApiResponse != null)
                            {
                                // Status 0 is treated as an error: the form is shown again and the
                                // service's error message, when present, is displayed.
                                if (crmApiResponse.status_cd.Equals(0))
                                {
                                    // Error
                                    gridProgress.Visibility = Visibility.Hidden;
                                    gridRegistrationBody.Visibility = Visibility.Visible;
                                    gridDemoUserDetails.Visibility = Visibility.Visible;
                                    btnContinue.IsEnabled = true;
                                    if (crmApiResponse.error != null)
                                    {
                                        MessageBox.Show(crmApiResponse.error.message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                                        return;
                                    }

                                }
                                // Status 1 with data is success. The data is a JSON OTP object
                                // that is deserialized into the oTP field.
                                if (crmApiResponse.status_cd.Equals(1))
                                {
                                    if (crmApiResponse.data != null)
                                    {
                                        oTP = JsonConvert.DeserializeObject<OTP>(crmApiResponse.data);
                                        gridProgress.Visibility = Visibility.Hidden;
                                        gridRegistrationBody.Visibility = Visibility.Visible;
                                        // Switches to the code-entry step. btnBack becomes visible
                                        // so btnBack_Click can return from here to the detail
                                        // form.
                                        gridDemoUserDetails.Visibility = Visibility.Hidden;
                                        gridOTPVerificationDetails.Visibility = Visibility.Visible;
                                        btnBack.Visibility = Visibility.Visible;
                                        btnContinue.Content = "Continue";
                                        btnContinue.IsEnabled = true;

                                        // Clears codes typed for an earlier request, so stale
                                        // values are not compared against the new oTP.
                                        txtMobileOTP.Text = string.Empty;
                                        txtEmailOTP.Text = string.Empty;

                                        txtMobileOTP.Focus();
                                        txtMobileOTP.Focus();
                                    }
                                }
                            }

                        }

                    }
                }
                else if (gridOTPVerificationDetails.Visibility == Visibility.Visible)
                {
                    // Code step. Without stored codes from a successful first step the click does
                    // nothing.
                    if (oTP != null && oTP.MobileOTP != null && oTP.EmailOTP != null)
                    {
                        if (ValidateOTPVerificationDetailsFields(oTP.MobileOTP, oTP.EmailOTP))
                        {
                            // Awaited so that StartProcess's own catch handles its failures and
                            // this handler's catch sees only errors raised before it.
                            await StartProcess();

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Resets to the detail step, whichever step was active, with the Continue button
                // enabled again.
                gridProgress.Visibility = Visibility.Hidden;
                gridRegistrationBody.Visibility = Visibility.Visible;
                gridDemoUserDetails.Visibility = Visibility.Visible;
                gridOTPVerificationDetails.Visibility = Visibility.Hidden;
                btnContinue.Content = "Continue";
                btnContinue.IsEnabled = true;

                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Saves the demo registration after the codes were verified. It confirms an internet
        /// connection, looks up the partner ID from the registration number, rejects a mobile or
        /// email already registered for a demo, and checks whether a lead already exists. It then
        /// replaces the local registration detail and saves or updates the lead. Each failure shows
        /// a message and calls ChangeGrid("OTP"), so the user stays on the code step with the typed
        /// codes kept.
        /// </summary>
        private async Task StartProcess()
        {
            try
            {
                // ShowProgress hides only the outer body, so the inner step grids keep their
                // visibility. The catch below relies on that to tell which step to restore.
                ShowProgress();
                lblProgressStatus.Text = "Checking Internet Connection...";
                // Without a connection, every later CRM call would fail, so the method stops here
                // before touching the local table.
                bool isInternetAvailable = await Common.IsInternetAvailable();
                if (!isInternetAvailable)
                {
                    MessageBox.Show("Internet connection not available. Please connect to internet and try again.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                    ChangeGrid("OTP");
                    return;
                }

                lblProgressStatus.Text = "Saving Demo details please wait...";

                // Stays 0 if the lookup returns null or a status other than 0 or 1; that 0 is then
                // saved as the lead's PartnerID.
                int partnerID = 0;
                CRMApiResponse? crmApiResponsePartner = new CRMApiResponse();
                // Convert.ToInt32 throws a FormatException for an empty or non-numeric password.
                // That lands in this method's catch, which shows the error.
                crmApiResponsePartner = await partnerService.GetPartnerIDByRegistrationNo(Convert.ToInt32(txtRegistrationNo.Password));
                if (crmApiResponsePartner != null)
                {
                    if (crmApiResponsePartner.status_cd.Equals(1))
                    {
                        // Success
                        if (crmApiResponsePartner.data != null)
                        {
                            // On status 1 the data is a JSON integer, e.g. "17" becomes 17.
                            partnerID = JsonConvert.DeserializeObject<int>(crmApiResponsePartner.data);
                        }
                    }
                    if (crmApiResponsePartner.status_cd.Equals(0))
                    {
                        // Error
                        if (crmApiResponsePartner.error != null)
                        {
                            MessageBox.Show("Unable to Get Details.Error is: " + crmApiResponsePartner.error.message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                            ChangeGrid("OTP");
                            return;
                        }
                    }
                }

                bool isDemoAlreadyRegistered = false;
                CRMApiResponse? crmApiResponseDemo = new CRMApiResponse();
                // The first lead check passes true. A true result means the mobile or email is
                // already registered for a demo, and the process stops before anything is written.
                crmApiResponseDemo = await leadService.GetLeadExists(txtMobileNo.Text, txtEmailID.Text, true);
                if (crmApiResponseDemo != null)
                {
                    if (crmApiResponseDemo.status_cd.Equals(1))
                    {
                        // Success
                        if (crmApiResponseDemo.data != null)
                        {
                            // The data is a JSON boolean. A null data field leaves the default
                            // false, so the process continues.
                            isDemoAlreadyRegistered = JsonConvert.DeserializeObject<bool>(crmApiResponseDemo.data);
                        }
                    }
                    if (crmApiResponseDemo.status_cd.Equals(0))
                    {
                        // Error
                        if (crmApiResponseDemo.error != null)
                        {
                            MessageBox.Show("Unable to Get Details.Error is: " + crmApiResponseDemo.error.message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                            ChangeGrid("OTP");
                            return;
                        }
                    }
                }

                if (isDemoAlreadyRegistered)
                {
                    MessageBox.Show("Mobile No or Email ID already registered for Demo.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                    ChangeGrid("OTP");
                    return;
                }

                bool isLeadAlreadyExists = false;
                CRMApiResponse? crmApiResponse = new CRMApiResponse();
                // The second check, with false, does not stop the process. Its result only chooses
                // between SaveLead and UpdateLead further down.
                crmApiResponse = await leadService.GetLeadExists(txtMobileNo.Text, txtEmailID.Text, false);
                if (crmApiResponse != null)
                {
                    if (crmApiResponse.status_cd.Equals(1))
                    {
                        // Success
                        if (crmApiResponse.data != null)
                        {
                            isLeadAlreadyExists = JsonConvert.DeserializeObject<bool>(crmApiResponse.data);
                        }
                    }
                    if (crmApiResponse.status_cd.Equals(0))
                    {
                        // Error
                        if (crmApiResponse.error != null)
                        {
                            MessageBox.Show("Unable to Get Details.Error is: " + crmApiResponse.error.message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                            ChangeGrid("OTP");
                            return;
                        }
                    }
                }

                string query = string.Empty;
                query = "Delete from registration_details";
                // Empties the local registration_details table before the new detail is saved, so
                // earlier registration rows are not kept alongside this one. It runs after all the
                // remote checks, so a failed check leaves the local table untouched.
                await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", query, null);

                // Insert Registration Details
                RegistrationDetail registrationDetail = new RegistrationDetail();
                // Marks the locally stored registration as a demo. The fields that follow are
                // copied from the form as already validated and case-converted.
                registrationDetail.RegistrationType = "Demo";
                registrationDetail.UserName = string.Empty;
                registrationDetail.FirstName = txtFirstName.Text;
                registrationDetail.LastName = txtLastName.Text;
                registrationDetail.CompanyName = txtCompanyName.Text;
                registrationDetail.GSTIN = txtGSTIN.Text;
                registrationDetail.GSTINWEF = null;
                registrationDetail.PANNo = txtPANNo.Text;
                registrationDetail.ClientType = null;
                registrationDetail.Industry = "Other";
                registrationDetail.Profession = cmbProfession.Text;
                registrationDetail.ContactPerson = txtContactPerson.Text;
                registrationDetail.BlockFlatNo = txtBlockFlatNo.Text;
                registrationDetail.BuildingName = txtBuildingName.Text;
                registrationDetail.StreetRoad = txtStreetRoad.Text;
                registrationDetail.AreaLocality = txtAreaLocality.Text;
                // The State combo's SelectedValue is the ID of the chosen StateMaster; validation
                // has already excluded the placeholder with ID 0.
                registrationDetail.StateID = Convert.ToInt32(cmbState.SelectedValue);
                registrationDetail.City = txtCity.Text;
                registrationDetail.PinCode = txtPinCode.Text;
                registrationDetail.PhoneNo = txtPhoneNo.Text;
                registrationDetail.MobileNo = txtMobileNo.Text;
                registrationDetail.EmailID = txtEmailID.Text;
                registrationDetail.PartnerName = cmbExecutiveName.Text;
                // The registration time is the local machine's current time.
                registrationDetail.RegistrationDate = DateTime.Now;
                registrationDetail.AnalyticsDate = null;
                registrationDetail.ClientStatus = "Active";
                await registrationDetailService.SaveRegistrationDetails(registrationDetail);

                // The lead carries the same form values as the registration detail, plus fixed CRM
                // classification values and the demo period.
                Lead lead = new Lead();
                lead.PartnerID = partnerID;
                lead.UserID = 2;
                lead.FirstName = txtFirstName.Text;
                lead.LastName = txtLastName.Text;
                lead.CompanyName = txtCompanyName.Text;
                lead.GSTIN = txtGSTIN.Text;
                lead.PANNo = txtPANNo.Text;
                lead.ContactPerson = txtContactPerson.Text;
                lead.Industry = "Other";
                lead.Profession = cmbProfession.Text;
                lead.ProductCategory = "All";
                lead.ProductModule = "All";
                lead.ClientType = "Professional";
                lead.LeadSource = "Other";
                lead.BlockFlatNo = txtBlockFlatNo.Text;
                lead.BuildingName = txtBuildingName.Text;
                lead.StreetRoad = txtStreetRoad.Text;
                lead.AreaLocality = txtAreaLocality.Text;
                lead.City = txtCity.Text;
                lead.StateID = Convert.ToInt32(cmbState.SelectedValue);
                // The pin code was checked to be exactly 6 characters. A value such as "123456"
                // becomes 123456, while any non-digit text throws here and is caught below.
                lead.PinCode = Convert.ToInt32(txtPinCode.Text);
                lead.PhoneNo = txtPhoneNo.Text;
                lead.MobileNo1 = txtMobileNo.Text;
                lead.EmailID1 = txtEmailID.Text;
                lead.FollowupDate = null;
                lead.DemoStartDate = DateTime.Now;
                // The demo runs 30 days from the moment of saving: DemoEndDate is DateTime.Now
                // plus 30 days.
                lead.DemoEndDate = DateTime.Now.AddDays(30);
                lead.LeadStatus = "Demo Registered";
                lead.DemoGivenBy = cmbExecutiveName.Text;

                // A new lead is created only when the second existence check returned false;
                // otherwise the existing lead is found by mobile and email and updated.
                if (!isLeadAlreadyExists)
                {
                    // Save
                    crmApiResponse = await leadService.SaveLead(lead);
                }
                else
                {
                    // Update
                    int leadID = 0;
                    // Looks up the existing lead's ID with the same mobile and email used in the
                    // existence check.
                    crmApiResponse = await leadService.GetLeadIDByMobileEmail(txtMobileNo.Text, txtEmailID.Text);
                    if (crmApiResponse != null)
                    {
                        if (crmApiResponse.status_cd.Equals(1))
                        {
                            if (crmApiResponse.data != null)
                            {
                                leadID = JsonConvert.DeserializeObject<int>(crmApiResponse.data);
                            }
                        }
                    }

                    // An ID of 0 means the lookup gave no usable ID. The update is then abandoned
                    // with a message instead of updating record 0.
                    if (!leadID.Equals(0))
                    {
                        lead.ID = leadID;
                        crmApiResponse = await leadService.UpdateLead(leadID, lead);
                    }
                    else
                    {
                        MessageBox.Show("Unable to Save Demo Details.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                        ChangeGrid("OTP");
                        return;
                    }
                }
                // Whether from save or update, a response without data is treated as failure. The
                // local registration detail has already been written by this point.
                if (crmApiResponse == null || crmApiResponse.data == null)
                {
                    MessageBox.Show("Unable to Save Demo Details.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                    ChangeGrid("OTP");
                    return;
                }
                if (crmApiResponse != null)
                {
                    // A status 0 with an error object is also a failure, and its message is shown
                    // to the user.
                    if (crmApiResponse.status_cd.Equals(0))
                    {
                        // Error
                        if (crmApiResponse.error != null)
                        {
                            MessageBox.Show("Unable to Save Demo Details.Error is: " + crmApiResponse.error.message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                            ChangeGrid("OTP");
                            return;
                        }
                    }
                }

                // After confirming success, GotoHome refreshes the stored registration values and
                // leaves the page.
                MessageBox.Show("Demo details saved successfully.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Information);
                await GotoHome();
            }
            catch (Exception ex)
            {
                // The exception is shown first; the visible step grid then decides how the page is
                // restored.
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
                if (gridOTPVerificationDetails.Visibility == Visibility.Visible)
                {
                    // If the code step was active, the user goes back to it with the typed codes
                    // kept.
                    ChangeGrid("OTP");
                }

                if (gridDemoUserDetails.Visibility == Visibility.Visible)
                {
                    // This branch is reached only when the code step was not visible, because
                    // ChangeGrid("OTP") above hides the detail grid.
                    ShowGridRegistration();
                    ChangeGrid("REGISTRATION");
                }

                return;
            }


        }
        /// <summary>
        /// Switches the page to the detail step ("REGISTRATION") or the code step ("OTP") and
        /// re-enables Continue. Any other string changes nothing, and a null argument throws
        /// NullReferenceException, which the catch rethrows.
        /// </summary>
        private void ChangeGrid(string gridType)
        {
            try
            {
                if (gridType.Equals("REGISTRATION"))
                {
                    // The detail step labels the button "Next". btnBack_Click sets the same label
                    // when the user returns to this step.
                    gridProgress.Visibility = Visibility.Hidden;
                    gridRegistrationBody.Visibility = Visibility.Visible;
                    gridRegistrationHeader.Visibility = Visibility.Visible;
                    gridDemoUserDetails.Visibility = Visibility.Visible;
                    btnContinue.Content = "Next";
                    gridOTPVerificationDetails.Visibility = Visibility.Hidden;
                    btnContinue.IsEnabled = true;
                    return;
                }
                if (gridType.Equals("OTP"))
                {
                    // Keeps the current oTP, so the user can retype the codes without requesting
                    // new ones.
                    gridProgress.Visibility = Visibility.Hidden;
                    gridRegistrationBody.Visibility = Visibility.Visible;
                    gridDemoUserDetails.Visibility = Visibility.Hidden;
                    gridOTPVerificationDetails.Visibility = Visibility.Visible;
                    btnContinue.Content = "Continue";
                    btnContinue.IsEnabled = true;
                    txtMobileOTP.Focus();
                    txtMobileOTP.Focus();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Refreshes the stored registration values before navigating away, so the previous page
        /// sees the new demo registration. The caller awaits this.
        /// </summary>
        private async Task GotoHome()
        {
            await RegistrationHelper.SetRegistrationValues();
            NavigationService.GoBack(); // Return to previous page.
        }
        /// <summary>
        /// Shuts down the whole application, not just this page; btnExit_Click does the same.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
        /// <summary>
        /// Hides the form body and disables Continue while work runs. gridDemoUserDetails and
        /// gridOTPVerificationDetails keep their visibility, which the callers use to know which
        /// step to restore.
        /// </summary>
        private void ShowProgress()
        {
            gridProgress.Visibility = Visibility.Visible;
            gridRegistrationBody.Visibility = Visibility.Hidden;
            btnContinue.IsEnabled = false;

            if (gridDemoUserDetails.Visibility == Visibility.Visible)
            {
            }
        }
        /// <summary>
        /// Restores the detail step without changing the Continue button's label.
        /// </summary>
        private void ShowGridRegistration()
        {
            gridProgress.Visibility = Visibility.Hidden;
            gridRegistrationBody.Visibility = Visibility.Visible;
            gridDemoUserDetails.Visibility = Visibility.Visible;
            btnContinue.IsEnabled = true;
        }

        #endregion

        #region Buttons
        /// <summary>
        /// Opens the support window modally: ShowDialog blocks this handler until that window is
        /// closed.
        /// </summary>
        private void btnOnlineSupport_Click(object sender, RoutedEventArgs e)
        {
            OnlineSupportWindow onlineSupportWindow = new OnlineSupportWindow();
            onlineSupportWindow.ShowDialog();
            return;
        }
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
        /// <summary>
        /// A PreviewTextInput handler. [^0-9]+ matches any non-digit, and setting Handled to true
        /// discards that input. Typing "7" is accepted, while typing "a" or "-" is dropped.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
        /// <summary>
        /// Fills the executive combo from the registration number when the user leaves the password
        /// box. The combo's content is what ValidateDemoUserDetailsFields checks and what is saved
        /// as PartnerName and DemoGivenBy.
        /// </summary>
        private void txtRegistrationNo_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing first means that leaving the box again with another number replaces the
                // list instead of adding to it.
                cmbExecutiveName.Items.Clear();

                // Each branch compares the number exactly as typed. All the branch numbers are
                // different, so at most one branch adds a "Select" placeholder followed by its
                // executives; an unknown number leaves the combo empty.
                if (txtRegistrationNo.Password.Equals("99960"))
                {
                    cmbExecutiveName.Items.Add("Select");
                    cmbExecutiveName.Items.Add("Anil Verkar");
                    cmbExecutiveName.Items.Add("Mohan Pethe");
                    cmbExecutiveName.Items.Add("Sunil Joglekar");
                    cmbExecutiveName.Items.Add("Kiran Bapat");
                }

                if (txtRegistrationNo.Password.Equals("95956"))
                {
                    cmbExecutiveName.Items.Add("Select");
                    cmbExecutiveName.Items.Add("Deepak Rane");
                }

                if (txtRegistrationNo.Password.Equals("87876"))
                {
                    cmbExecutiveName.Items.Add("Select");
                    cmbExecutiveName.Items.Add("Ramesh Kulkarni");
                    cmbExecutiveName.Items.Add("Ashok Tawde");
                    cmbExecutiveName.Items.Add("Vivek Salve");
                    cmbExecutiveName.Items.Add("Rohit Gokhale");
                    cmbExecutiveName.Items.Add("Meena Gokhale");
                    cmbExecutiveName.Items.Add("Sneha Bhide");
                }

                if (txtRegistrationNo.Password.Equals("72724"))
                {
                    cmbExecutiveName.Items.Add("Select");
                    cmbExecutiveName.Items.Add("Manoj Karve");
                }

                if (txtRegistrationNo.Password.Equals("26263"))
                {
                    cmbExecutiveName.Items.Add("Select");
                    cmbExecutiveName.Items.Add("Harish Desai");
                    cmbExecutiveName.Items.Add("Imran Qureshi");
                }

                if (txtRegistrationNo.Password.Equals("49494"))
                {
                    cmbExecutiveName.Items.Add("Select");
                    cmbExecutiveName.Items.Add("Sagar Mhatre");
                }

                if (txtRegistrationNo.Password.Equals("32321"))
                {
                    cmbExecutiveName.Items.Add("Select");
                    cmbExecutiveName.Items.Add("Yogesh Jain");
                }

                if (txtRegistrationNo.Password.Equals("75752"))
                {
                    cmbExecutiveName.Items.Add("Select");
                    cmbExecutiveName.Items.Add("Nikhil Pawar");
                }

                if (txtRegistrationNo.Password.Equals("66115"))
                {
                    cmbExecutiveName.Items.Add("Select");
                    cmbExecutiveName.Items.Add("Sanjay Lele");
                }

                if (txtRegistrationNo.Password.Equals("37376"))
                {
                    cmbExecutiveName.Items.Add("Select");
                    cmbExecutiveName.Items.Add("Umesh Rao");
                }

                if (txtRegistrationNo.Password.Equals("58694"))
                {
                    cmbExecutiveName.Items.Add("Select");
                    cmbExecutiveName.Items.Add("Dinesh Bansal");
                    cmbExecutiveName.Items.Add("Naveen Bansal");
                }

                if (txtRegistrationNo.Password.Equals("44777"))
                {
                    cmbExecutiveName.Items.Add("Select");
                    cmbExecutiveName.Items.Add("Lata Shinde");
                }

                if (txtRegistrationNo.Password.Equals("88897"))
                {
                    cmbExecutiveName.Items.Add("Select");
                    cmbExecutiveName.Items.Add("Farhan S Ansari");
                }

                if (txtRegistrationNo.Password.Equals("36368"))
                {
                    cmbExecutiveName.Items.Add("Select");
                    cmbExecutiveName.Items.Add("Rajendra Singh");
                }

                if (txtRegistrationNo.Password.Equals("87848"))
                {
                    cmbExecutiveName.Items.Add("Select");
                    cmbExecutiveName.Items.Add("Ganesh More");
                }

                if (txtRegistrationNo.Password.Equals("54589"))
                {
                    cmbExecutiveName.Items.Add("Select");
                    cmbExecutiveName.Items.Add("Hitesh Modi");
                    cmbExecutiveName.Items.Add("Chirag Modi");
                    cmbExecutiveName.Items.Add("Parth Modi");
                }

                if (txtRegistrationNo.Password.Equals("63657"))
                {
                    cmbExecutiveName.Items.Add("Select");
                    cmbExecutiveName.Items.Add("Prasad Damle");
                }

                // Selects the "Select" placeholder, so the user must choose an executive before
                // validation passes.
                cmbExecutiveName.SelectedIndex = 0;


            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

        }
        /// <summary>
        /// On the detail step this leaves the page. On the code step it returns to the detail form,
        /// keeping oTP; the next Continue then requests fresh codes and replaces it.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            if (gridDemoUserDetails.Visibility == Visibility.Visible)
            {
                NavigationService.GoBack();  // Return to previous page.
            }
            else if (gridOTPVerificationDetails.Visibility == Visibility.Visible)
            { 
                // Unlike ChangeGrid("REGISTRATION"), this leaves gridProgress and
                // gridRegistrationBody as they are; they are already in their normal state when
                // the code step is visible.
                gridDemoUserDetails.Visibility = Visibility.Visible;
                gridOTPVerificationDetails.Visibility = Visibility.Hidden;
                btnContinue.Content = "Next";
                btnContinue.IsEnabled = true;
            }

        }

        #endregion

        /// <summary>
        /// Compares the typed codes with the ones received from the OTP service. Each mismatch gets
        /// a red border and a message line, and the method returns true only when both match. The
        /// comparison is exact and case-sensitive: if "123456" was received, typing "123456 " with
        /// a trailing space fails.
        /// </summary>
        private bool ValidateOTPVerificationDetailsFields(string recMobileOTP, string recEmailOTP)
        {
            try
            {
                string validateText = "";

                // Mobile OTP
                if (txtMobileOTP.Text != recMobileOTP)
                {
                    // The mobile code is checked first; its line starts validateText without a
                    // leading newline.
                    validateText = validateText + "* Enter correct Mobile OTP";
                    txtMobileOTP.BorderBrush = Brushes.Red;
                }
                else
                {
                    validateText.Replace("* Enter correct Mobile OTP", "");
                    txtMobileOTP.ClearValue(Control.BorderBrushProperty);
                }

                // Email OTP
                if (txtEmailOTP.Text != recEmailOTP)
                {
                    validateText = validateText + Environment.NewLine + "* Enter correct Email OTP";
                    txtEmailOTP.BorderBrush = Brushes.Red;
                }
                else
                {
                    validateText.Replace("* Enter correct Email OTP", "");
                    txtEmailOTP.ClearValue(Control.BorderBrushProperty);
                }


                // Both codes matched, so btnContinue_Click goes on to StartProcess.
                if (string.IsNullOrEmpty(validateText))
                {
                    return true;
                }
                else
                {
                    MessageBox.Show("Following Fields are mandatory " + Environment.NewLine + Environment.NewLine + validateText, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // An exception while checking counts as a failed check, so StartProcess is not
                // run.
                MessageBox.Show("Unable to Validate User Data. Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }
    }
}
