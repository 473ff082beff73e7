/*
 * Hosts a WPF page that creates or edits one user role through IUserRoleService. Callers set
 * userRoleID and isEdit before the page loads, and in edit mode the loaded handler fills the text
 * boxes from the stored role. Both save buttons call Save, which validates the name (it must be
 * present and not already taken) and then inserts or updates depending on isEdit. After a
 * successful insert the page switches itself to edit mode with the returned ID, so the next save
 * updates that same record. While async work runs, the gridProgress overlay is shown, and it is
 * hidden again on completion or error.
 */
using MahApps.Metro.Controls;
using System;
using System.Data;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using BrisaRio.Core.Models.UserRoles;

namespace BrisaRio.UI.Shared.Setup
{
    public partial class AddEditUserRolePage : Page
    {
        /// <summary>
        /// Identifies the role to load and update, and is passed with the name to the exists check;
        /// a successful insert overwrites it with the new ID.
        /// </summary>
        public Guid userRoleID;
        /// <summary>
        /// False means Save inserts a new role; true means it loads and updates the role identified
        /// by userRoleID.
        /// </summary>
        public bool isEdit = false;

        private readonly IUserRoleService userRoleService = new UserRoleService();

        public AddEditUserRolePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Async void handler, so every exception must be caught here; the catch hides the overlay
        /// because the HideProgress call in the try may never be reached.
        /// </summary>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowProgress();
                if (isEdit)
                {
                    await LoadUserRoleDetails();
                }
                HideProgress();
                txtRoleName.Focus();
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show("Unable to load." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async Task LoadUserRoleDetails()
        {
            try
            {
                UserRole userRole = await userRoleService.GetUserRoleByID(userRoleID);
                // When no role is found, the text boxes keep their default contents and no error
                // is raised.
                if (userRole is not null)
                {
                    txtRoleName.Text = userRole.RoleName;
                    txtRoleDescription.Text = userRole.RoleDescription ?? string.Empty;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when no error row was collected. On failure it lists the errors in a
        /// modal FieldsValidationWindow, and it also returns false if a check throws.
        /// </summary>
        private async Task<bool> ValidateFields()
        {
            bool result = false;
            try
            {
                DataTable dtErrorReport = new DataTable();
                if (dtErrorReport.Columns.Count.Equals(0))
                {
                    dtErrorReport.Columns.Add("ErrorDescription");
                    dtErrorReport.Columns.Add("ErrorType");
                }
                if (string.IsNullOrWhiteSpace(txtRoleName.Text))
                {
                    // The blank-name and duplicate-name checks share one label; at most one of
                    // them runs, so the label shows a single message.
                    lblRoleNameVM.Text = "Enter Role Name";
                    lblRoleNameVM.Visibility = Visibility.Visible;
                    dtErrorReport.Rows.Add(lblRoleNameVM.Text, "Error");
                }
                else
                {
                    lblRoleNameVM.Visibility = Visibility.Collapsed;
                }
                // The exists check runs only for a non-blank name and uses the trimmed text,
                // matching what Save stores.
                if (!string.IsNullOrWhiteSpace(txtRoleName.Text))
                {
                    //Check whether User Role exists
                    if (await userRoleService.GetUserRoleNameExists(userRoleID, txtRoleName.Text.Trim()))
                    {
                        lblRoleNameVM.Text = "User Role already exists";
                        lblRoleNameVM.Visibility = Visibility.Visible;
                        dtErrorReport.Rows.Add(lblRoleNameVM.Text, "Error");
                    }
                    else
                    {
                        lblRoleNameVM.Visibility = Visibility.Collapsed;
                    }
                }
                if (dtErrorReport.Rows.Count > 0)
                {
                    FieldsValidationWindow fieldsValidationWindow = new FieldsValidationWindow();
                    // Owned by the main window; ShowDialog blocks until the user closes it, and
                    // only then does validation return false.
                    fieldsValidationWindow.Owner = Application.Current.MainWindow;
                    fieldsValidationWindow.dtErrorReport = dtErrorReport;
                    fieldsValidationWindow.ShowDialog();
                    result = false;
                }
                else
                {
                    result = true;
                }
                return result;
            }
            catch (Exception ex)
            {
                // Errors are reported here instead of being rethrown, so Save treats them as a
                // failed validation and saves nothing.
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor TDS", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Builds a UserRole from the trimmed text boxes and then inserts or updates it. It shows
        /// the service's message when showMessage is set, and navigates back only when isSaveClose
        /// is set and the save succeeded.
        /// </summary>
        private async Task Save(bool isSaveClose, bool isSaveNew, bool isAddMore, bool showMessage)
        {
            try
            {
                if (await ValidateFields())
                {
                    UserRole userRole = new UserRole();
                    userRole.UserRoleID = userRoleID;
                    userRole.RoleName = txtRoleName.Text.Trim();
                    userRole.RoleDescription = txtRoleDescription.Text.Trim();
                    // Roles saved from this page are always marked as user-defined and Active,
                    // whether they are inserted or updated.
                    userRole.IsSystemDefined = false;
                    userRole.UserRoleStatus = "Active";

                    bool? success = false;
                    string message = string.Empty;

                    if (!isEdit)
                    {
                        var result = await userRoleService.SaveUserRole(userRole);
                        success = result.Item1;
                        message = result.Item2;
                        // The third tuple item is the nullable ID the service assigned to the new
                        // role.
                        var insertedID = result.Item3;
                        if (success is true)
                        {
                            // For example, on a first save that returns an ID, the page becomes
                            // edit mode and a second Save click calls UpdateUserRole with that ID;
                            // a null ID falls back to Guid.Empty.
                            userRoleID = insertedID ?? Guid.Empty;
                            isEdit = true;
                        }
                        else
                        {
                            isEdit = false;
                        }
                    }
                    else
                    {
                        (success, message) = await userRoleService.UpdateUserRole(userRoleID, userRole);
                    }

                    if (showMessage)
                    {
                        // Hides the overlay before the blocking message box; the button handlers
                        // hide it again afterwards, which does no harm.
                        HideProgress();
                        // success is a bool?, so both null and false produce the warning icon.
                        MessageBox.Show(message, "BrisaRio", MessageBoxButton.OK, success is true ? MessageBoxImage.Information : MessageBoxImage.Warning);
                    }
                    if (isSaveClose && success is true)
                    {
                        // Runs only on success, so a failed save leaves the page open with the
                        // user's input.
                        this.NavigationService.GoBack();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Saves and stays on the page, showing the result message.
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
        /// Saves, shows the result, then navigates back if the save succeeded.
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
            // Leaves without saving; unsaved edits are discarded.
            this.NavigationService.GoBack();
        }

        private void ShowProgress()
        {
            gridProgress.Visibility = Visibility.Visible;
        }

        private void HideProgress()
        {
            gridProgress.Visibility = Visibility.Collapsed;
        }
    }
}
