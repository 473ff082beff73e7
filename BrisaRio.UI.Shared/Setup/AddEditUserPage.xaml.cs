/*
 * A WPF page for adding or editing one user record through the user and user-role services. The
 * caller sets userID, isEdit and IsSystemDefined before the page loads. On load the page locks
 * some fields, fills the state and role lists and, in edit mode, fills the form from the stored
 * user. Each save button runs ValidateFields, which flags field labels and lists the errors in a
 * dialog, and only then builds a User and either inserts or updates it. ShowProgress and
 * HideProgress bracket every awaited step so the form cannot be used or saved again mid-call.
 */
using MahApps.Metro.Controls;
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using BrisaRio.Core.Models.Users;
using BrisaRio.Core.Models.UserRoles;
using BrisaRio.Core.Models.StateMasters;
using BrisaRio.Core.Helper;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;

namespace BrisaRio.UI.Shared.Setup
{
    public partial class AddEditUserPage : Page
    {
        /// <summary>
        /// Key of the user being edited, and it is also passed to the user-name check. After a
        /// successful insert it takes the new ID, and ResetFields sets it back to Guid.Empty.
        /// </summary>
        public Guid userID;
        /// <summary>
        /// Read only by HideUnHideControls, so it must be set before the page loads to have any
        /// effect.
        /// </summary>
        public bool IsSystemDefined = false;
        /// <summary>
        /// Chooses whether the page loads details on start and whether Save updates or inserts.
        /// Save sets it to true after a successful insert, and ResetFields sets it to false.
        /// </summary>
        public bool isEdit = false;
        /// <summary>
        /// Both services are created once per page instance and reused by every load and save.
        /// </summary>
        private readonly IUserService userService = new UserService();
        private readonly IUserRoleService userRoleService = new UserRoleService();

        public AddEditUserPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both lists are bound before the user details load, so the SelectedValue assignments in
        /// LoadUserDetails have items to match. Any failure lands in the catch below, which
        /// re-enables the form that ShowProgress disabled.
        /// </summary>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                HideUnHideControls();
                ShowProgress();
                LoadStates();
                await LoadUserRoles();
                if (isEdit) { await LoadUserDetails(); }
                HideProgress();
                txtFullName.Focus();
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show("Unable to load." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void HideUnHideControls()
        {
            try
            {
                // Credentials and role are locked for system-defined users, or whenever the
                // current user is not an admin. Nothing in this page enables these controls again,
                // and HideProgress only toggles the surrounding grid and the save buttons.
                if (IsSystemDefined == true || UserHelper.IsAdmin == false)
                {
                    txtPassword.IsEnabled = false;
                    txtConfirmPassword.IsEnabled = false;
                    txtUserName.IsEnabled = false;
                    cmbUserRole.IsEnabled = false;
                    btnAddUserRole.IsEnabled = false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void LoadStates()
        {
            try
            {
                // States are bound by ID with StateName shown. Index 0 preselects the first state,
                // so a new user starts with a state already chosen.
                ObservableCollection<StateMaster> stateList = new ObservableCollection<StateMaster>(BrisaRioFunctions.GetAllStates()); 

                cmbState.ItemsSource = stateList;
                cmbState.DisplayMemberPath = "StateName";
                cmbState.SelectedValuePath = "ID";
                cmbState.SelectedIndex = 0;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private async Task LoadUserRoles()
        {
            try
            {
                ObservableCollection<UserRole> userRoles = await userRoleService.GetUserRoles();

                cmbUserRole.ItemsSource = userRoles;
                cmbUserRole.DisplayMemberPath = "RoleName";
                cmbUserRole.SelectedValuePath = "UserRoleID";
                // Roles are bound by UserRoleID, and the first role is preselected. Save reads
                // this selection back as a Guid.
                cmbUserRole.SelectedIndex = 0;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private async Task LoadUserDetails()
        {
            try
            {
                User user = await userService.GetUserByID(userID);
                if (user != null)
                {
                    txtFullName.Text = user.FullName;
                    txtBuildingFlatNo.Text = user.BuildingFlatNo;
                    txtFloorNo.Text = user.FloorNo;
                    txtBuildingName.Text= user.BuildingName;
                    txtRoadStreet.Text = user.RoadStreet;
                    txtAreaLocality.Text = user.AreaLocality;
                    // StateID goes through Convert.ToInt32, the same conversion Save uses when it
                    // reads the selected state back.
                    cmbState.SelectedValue = Convert.ToInt32(user.StateID);
                    txtCity.Text = user.City;
                    txtPinCode.Text = user.PinCode;
                    txtUserName.Text = user.UserName;
                    cmbUserRole.SelectedValue = user.UserRoleID;
                    // The stored password fills both boxes, so the confirm-match check in
                    // ValidateFields passes unless the user edits one of them.
                    txtPassword.Password = user.UserPassword;
                    txtConfirmPassword.Password = user.UserPassword;
                    txtContactPerson.Text = user.ContactPerson;
                    txtDesignation.Text = user.Designation;
                    txtMobileNo.Text = user.MobileNo;
                    txtEmailID.Text = user.EmailID;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs every check rather than stopping at the first error. Each failing check shows its
        /// label and adds a row to the error table. Returns true only when no rows were added, and
        /// returns false if an exception is shown.
        /// </summary>
        private async Task<bool> ValidateFields()
        {
            bool result = false;
            try
            {
                // Rows of (description, type) handed to FieldsValidationWindow to list every
                // failure at once.
                DataTable dtErrorReport = new DataTable();
                if (dtErrorReport.Columns.Count.Equals(0))
                {
                    dtErrorReport.Columns.Add("ErrorDescription");
                    dtErrorReport.Columns.Add("ErrorType");
                }


                if (string.IsNullOrEmpty(txtUserName.Text))
                {
                    lblUserNameVM.Text = "Enter Code No";
                    lblUserNameVM.Visibility = Visibility.Visible;
                    dtErrorReport.Rows.Add(lblUserNameVM.Text, "Error");
                }
                else { lblUserNameVM.Visibility = Visibility.Hidden; };

                // The same label serves both user-name checks. If the name is empty this check is
                // skipped and the "Enter Code No" message stays. Otherwise the service decides
                // whether the name exists for a user other than userID, and its answer sets the
                // label.
                if (!string.IsNullOrEmpty(txtUserName.Text))
                    if (await userService.GetUserNameExists(userID, txtUserName.Text))
                    {
                        lblUserNameVM.Text = "User Name already exists";
                        lblUserNameVM.Visibility = Visibility.Visible;
                        dtErrorReport.Rows.Add(lblUserNameVM.Text, "Error");
                    }
                    else { lblUserNameVM.Visibility = Visibility.Hidden; };

                if (string.IsNullOrEmpty(txtPassword.Password))
                {
                    lblPasswordVM.Text = "Enter UserPassword";
                    lblPasswordVM.Visibility = Visibility.Visible;
                    dtErrorReport.Rows.Add(lblPasswordVM.Text, "Error");
                }
                else { lblPasswordVM.Visibility = Visibility.Hidden; };

                // An exact string comparison, so two empty boxes pass here; an empty password is
                // already caught by the check above.
                if (!txtPassword.Password.Equals(txtConfirmPassword.Password))
                {
                    lblConfirmPasswordVM.Text = "Confirm UserPassword does not match";
                    lblConfirmPasswordVM.Visibility = Visibility.Visible;
                    dtErrorReport.Rows.Add(lblConfirmPasswordVM.Text, "Error");
                }
                else { lblConfirmPasswordVM.Visibility = Visibility.Hidden; };

                if (string.IsNullOrEmpty(txtFullName.Text))
                {
                    lblFullNameVM.Text = "Enter Name";
                    lblFullNameVM.Visibility = Visibility.Visible;
                    dtErrorReport.Rows.Add(lblFullNameVM.Text, "Error");
                }
                else { lblFullNameVM.Visibility = Visibility.Hidden; };

                // A state counts as missing if the combo text is empty, as after ResetFields
                // clears the selection, or if it reads "Select".
                if (string.IsNullOrEmpty(cmbState.Text) || cmbState.Text =="Select") 
                {
                    lblStateVM.Text = "Enter State";
                    lblStateVM.Visibility = Visibility.Visible;
                    dtErrorReport.Rows.Add(lblStateVM.Text, "Error");
                }
                else { lblStateVM.Visibility = Visibility.Hidden; };

                if (string.IsNullOrEmpty(txtCity.Text))
                {
                    lblCityVM.Text = "Enter City";
                    lblCityVM.Visibility = Visibility.Visible;
                    dtErrorReport.Rows.Add(lblCityVM.Text, "Error");
                }
                else { lblCityVM.Visibility = Visibility.Hidden; };

                if (string.IsNullOrEmpty(txtPinCode.Text))
                {
                    lblPinCodeVM.Text = "Enter Pin Code";
                    lblPinCodeVM.Visibility = Visibility.Visible;
                    dtErrorReport.Rows.Add(lblPinCodeVM.Text, "Error");
                }
                else { lblPinCodeVM.Visibility = Visibility.Hidden; };

                if (string.IsNullOrEmpty(txtMobileNo.Text))
                {
                    lblMobileNoVM.Text = "Enter Mobile No";
                    lblMobileNoVM.Visibility = Visibility.Visible;
                    dtErrorReport.Rows.Add(lblMobileNoVM.Text, "Error");
                }
                else { lblMobileNoVM.Visibility = Visibility.Hidden; };

                // Email is optional and is only checked for format when something is entered.
                if (!string.IsNullOrEmpty(txtEmailID.Text))
                {
                    if (!Common.IsValidEmailID(txtEmailID.Text))
                    {
                        lblEmailIDVM.Text = "Invalid Email ID. Please enter correct email id";
                        lblEmailIDVM.Visibility = Visibility.Visible;
                        dtErrorReport.Rows.Add(lblEmailIDVM.Text, "Error");
                    }
                    else { lblEmailIDVM.Visibility = Visibility.Hidden; };
                }

                // The dialog is modal and owned by the main window, so the page waits until the
                // user closes it before returning false.
                if (dtErrorReport.Rows.Count > 0)
                {
                    FieldsValidationWindow objFieldsValidate = new FieldsValidationWindow();
                    objFieldsValidate.Owner = Application.Current.MainWindow;
                    objFieldsValidate.dtErrorReport = dtErrorReport;
                    objFieldsValidate.ShowDialog();

                    result = false;
                }
                else { result = true; }               
            }
            catch (Exception ex)
            {
                // A validation exception is reported here and treated as invalid input, so Save
                // stops without writing anything.
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor TDS", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return result;
        }

        /// <summary>
        /// isSaveClose navigates back and isSaveNew clears the form, each only on success.
        /// showMessage decides whether the service's message is shown. When validation fails Save
        /// returns quietly, because the error dialog has already been shown.
        /// </summary>
        private async Task Save(bool isSaveClose, bool isSaveNew, bool isAddMore, bool showMessage)
        {
            try
            {
                if (await ValidateFields())
                {
                    User user = new User();
                    user.UserID = userID;
                    // With no role selected, as after ResetFields, SelectedValue is null and the
                    // role becomes Guid.Empty.
                    user.UserRoleID = cmbUserRole.SelectedValue as Guid? ?? Guid.Empty;
                    user.UserName = txtUserName.Text.Trim();
                    // Text fields are trimmed, but the password is saved exactly as typed.
                    user.UserPassword = txtPassword.Password;
                    user.FullName = txtFullName.Text.Trim();
                    user.BuildingFlatNo = txtBuildingFlatNo.Text.Trim();
                    user.FloorNo = txtFloorNo.Text.Trim();
                    user.BuildingName = txtBuildingName.Text.Trim();
                    user.RoadStreet = txtRoadStreet.Text.Trim();
                    user.AreaLocality = txtAreaLocality.Text.Trim();
                    // Convert.ToInt32 returns 0 for a null selection. Validation has already
                    // rejected an empty state before this runs.
                    user.StateID = Convert.ToInt32(cmbState.SelectedValue);
                    user.PinCode = txtPinCode.Text.Trim();
                    user.City = txtCity.Text.Trim();
                    user.ContactPerson = txtContactPerson.Text.Trim();
                    user.Designation = txtDesignation.Text.Trim();
                    user.MobileNo = txtMobileNo.Text.Trim();
                    user.EmailID = txtEmailID.Text.Trim();
                    // Every save, including edits, writes these fixed values for system-defined
                    // flag, status and remarks.
                    user.IsSystemDefined = false;
                    user.UserStatus = "Active";
                    user.Remarks = null;

                    bool? success = false;
                    string message = string.Empty;
                    if (!isEdit)
                    {
                        (success, message, Guid? insertedID) = await userService.SaveUser(user);
                        if (success == true)
                        {
                            // If the service reports success but returns no ID, userID becomes
                            // Guid.Empty while isEdit is still set to true.
                            this.userID = insertedID ?? Guid.Empty;
                            isEdit = true;
                        }
                        else { isEdit = false; }                                        
                    }
                    else
                    {
                        (success, message) = await userService.UpdateUser(userID, user);
                    }
                    // The form is re-enabled before the message box so it is not left disabled
                    // behind the dialog. The calling handler also calls HideProgress afterwards.
                    if (showMessage == true)
                    {
                        HideProgress();
                        MessageBox.Show(message, "BrisaRio", MessageBoxButton.OK, success == true ? MessageBoxImage.Information : MessageBoxImage.Warning);
                    }
                    // ResetFields also clears userID and isEdit, so the next save inserts a fresh
                    // user.
                    if (isSaveNew == true && success == true) { ResetFields(); }
                    // Navigation back happens only after a successful save, so a failed save
                    // leaves the form open with the typed values.
                    if (isSaveClose == true && success == true) { NavigationService.GoBack(); }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Save rethrows its exceptions, and they end up here, where the form is re-enabled and the
        /// error is shown.
        /// </summary>
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowProgress();
                await Save(false, false, false, true);
                HideProgress();
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor TDS", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same flow as Save, but a successful save clears the form for the next entry.
        /// </summary>
        private async void btnSaveNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowProgress();
                await Save(false, true, false, true);
                HideProgress();
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show("Unable to Save Details." + Environment.NewLine + "Error is: " + ex.Message, "BrisaRio", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same flow as Save, but a successful save returns to the previous page.
        /// </summary>
        private async void btnSaveClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowProgress();
                await Save(true, false, false, true);
                HideProgress();
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor TDS", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }

        /// <summary>
        /// Unlike the load path, the state and role selections are cleared rather than set to the
        /// first item. The user must pick a state again, and a role left empty saves as Guid.Empty.
        /// IsSystemDefined and the locked controls are left unchanged.
        /// </summary>
        private void ResetFields()
        {
            userID = Guid.Empty;
            isEdit = false;
            txtFullName.Text = string.Empty;
            txtBuildingFlatNo.Text = string.Empty;
            txtFloorNo.Text = string.Empty;
            txtBuildingName.Text = string.Empty;
            txtRoadStreet.Text = string.Empty;
            txtAreaLocality.Text = string.Empty;
            cmbState.SelectedItem = null;
            txtCity.Text = null;
            txtPinCode.Text = string.Empty;
            txtUserName.Text = string.Empty;
            cmbUserRole.SelectedItem = null;
            txtPassword.Password = string.Empty;
            txtConfirmPassword.Password = string.Empty;
            txtContactPerson.Text = string.Empty;
            txtDesignation.Text = string.Empty;
            txtMobileNo.Text = string.Empty;
            txtEmailID.Text = string.Empty;
        }

        /// <summary>
        /// Disables the form body and the three save buttons so a save or load that is waiting
        /// cannot be started a second time.
        /// </summary>
        private void ShowProgress()
        {
            gridBody.IsEnabled = false;
            gridProgress.Visibility = Visibility.Visible;
            btnSave.IsEnabled = false;
            btnSaveNew.IsEnabled = false;
            btnSaveClose.IsEnabled = false;
        }

        private void HideProgress()
        {
            gridBody.IsEnabled = true;
            gridProgress.Visibility = Visibility.Hidden;
            btnSave.IsEnabled = true;
            btnSaveNew.IsEnabled = true;
            btnSaveClose.IsEnabled = true;
        }

        /// <summary>
        /// Opens the roles page in the same navigation service this page uses.
        /// </summary>
        private void btnAddUserRole_Click(object sender, RoutedEventArgs e)
        {
            UserRolesPage userRolesPage = new UserRolesPage();
            this.NavigationService.Navigate(userRolesPage);
        }
     
    }
}
