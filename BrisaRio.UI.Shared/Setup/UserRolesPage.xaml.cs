/*
 * Lists user roles in a data grid and routes add, edit and delete actions from it. On load and
 * after each delete, the roles are fetched from the user role service, wrapped in the default
 * collection view bound to the grid, and numbered by SetSerialNo in view order. Add and edit
 * navigate to AddEditUserRolePage, with edit passing the selected role's ID and isEdit.
 * System-defined roles are refused for both edit and delete, and a role the service reports as in
 * use is not deleted.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrisaRio.Core.Models.UserRoles;

namespace BrisaRio.UI.Shared.Setup
{
    public partial class UserRolesPage : Page
    {
        /// <summary>
        /// Holds the list most recently returned by the service and is replaced on every reload.
        /// </summary>
        ObservableCollection<UserRole> lsUserRoles = null;
        /// <summary>
        /// This is the view the grid binds to through DataContext and that SetSerialNo walks, so
        /// numbering follows the view's current sort and filter order.
        /// </summary>
        System.ComponentModel.ICollectionView cvUserRoles = null;
        readonly IUserRoleService userRoleService = new UserRoleService();
        public UserRolesPage()
        {
            InitializeComponent();
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowProgress();

                await LoadUserRoles();

                HideProgress();
            }
            catch (Exception ex)
            {
                // HideProgress also runs here so the page body is not left disabled after a failed
                // load.
                HideProgress();
                MessageBox.Show("Unable to load. Please call product support. Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        private async Task LoadUserRoles()
        {
            try
            {
                // If the service returns null, the view and the grid context keep their previous
                // values (null on first load). SetSerialNo then renumbers the old view, or does
                // nothing.
                lsUserRoles = await userRoleService.GetUserRoles();
                if (lsUserRoles != null)
                {
                    cvUserRoles = System.Windows.Data.CollectionViewSource.GetDefaultView(lsUserRoles);
                    dgUserRoleDetails.DataContext = cvUserRoles;
                }
                // Numbering runs after the view is assigned because it iterates cvUserRoles, not
                // the raw list.
                this.SetSerialNo();
            }
            catch (Exception)
            {
                throw;
            }
        }
        private void btnAddNew_Click(object sender, RoutedEventArgs e)
        {
            AddEditUserRolePage addEditUserRolePage = new AddEditUserRolePage();
            this.NavigationService.Navigate(addEditUserRolePage);
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (dgUserRoleDetails.SelectedItem != null)
            {
                try
                {
                    // The cast assumes the selected grid item is a UserRole; any other item type
                    // throws and is reported by the catch below.
                    UserRole itemUserRole = (UserRole)dgUserRoleDetails.SelectedItem;
                    Guid userRoleID = itemUserRole.UserRoleID;
                    bool isSystemDefined = itemUserRole.IsSystemDefined;
                    if (isSystemDefined == true)
                    {
                        MessageBox.Show("This is a Software Administrator Role and hence cannot be edited.", "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    AddEditUserRolePage addEditUserRolePage = new AddEditUserRolePage();
                    // The ID and edit flag are set on the new page before Navigate is called.
                    addEditUserRolePage.userRoleID = userRoleID;
                    addEditUserRolePage.isEdit = true;

                    this.NavigationService.Navigate(addEditUserRolePage);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Unable to Edit. Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                MessageBox.Show("Please select record from the list and try again.", "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Information);
            }

        }

        /// <summary>
        /// The checks run in order: selection, the system-defined flag, the in-use query, then a
        /// Yes/No confirmation. Only a Yes answer deletes.
        /// </summary>
        private async void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dgUserRoleDetails.SelectedItem != null)
                {
                    UserRole selectedUserRole = (UserRole)dgUserRoleDetails.SelectedItem;
                    Guid userRoleID = selectedUserRole.UserRoleID;
                    bool isSystemDefined = selectedUserRole.IsSystemDefined;
                    if (isSystemDefined == true)
                    {
                        MessageBox.Show("This is a Software Administrator Role and hence cannot be deleted.", "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    bool isUserRoleIDInUse = await userRoleService.GetUserRoleIDInUse(userRoleID);
                    if (isUserRoleIDInUse == true)
                    {
                        MessageBox.Show("This User Role is in use.", "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    MessageBoxResult result = MessageBox.Show("Are you sure you want to delete selected record.", "TorvaDor GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        await userRoleService.DeleteUserRole(userRoleID);

                        MessageBox.Show("Record Deleted Successfully.", "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Information);

                        // Reloading after the delete builds a new view from the fresh list, so the
                        // remaining rows are renumbered from 1.
                        ShowProgress();
                        await LoadUserRoles();
                        HideProgress();
                    }
                }
                else
                {
                    MessageBox.Show("Please select record from the list and try again.", "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // This can run even when ShowProgress never ran; it only collapses the overlay and
                // re-enables the body.
                HideProgress();
                MessageBox.Show("Unable to Delete Record(s)." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.GoBack();
        }
        private void ShowProgress()
        {
            // Unlike the registration window, the body stays visible but disabled while the
            // progress grid is shown.
            gridProgress.Visibility = Visibility.Visible;
            gridBody.IsEnabled = false;
        }

        private void HideProgress()
        {
            gridProgress.Visibility = Visibility.Collapsed;
            gridBody.IsEnabled = true;
        }

        private void dgUserRoleDetails_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (dgUserRoleDetails.SelectedItem != null)
                {
                    // Double-click reuses the edit handler, so the selection and system-defined
                    // checks apply the same way.
                    btnEdit_Click(sender, e);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to edit. Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void txtDGFRoleName_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception)
            {
            }
        }

        private void txtDGFDescription_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Assigns SrNo 1, 2, 3 and so on in view enumeration order, skipping null items without
        /// using up a number. For example, three roles in the view receive 1, 2 and 3.
        /// </summary>
        private void SetSerialNo()
        {

            try
            {
                if (cvUserRoles != null)
                {
                    int i = 1;
                    foreach (UserRole item in cvUserRoles)
                    {
                        if (item != null)
                        {
                            item.SrNo = i++;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }

        }
    }
}
