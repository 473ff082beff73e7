/*
 * Lists the client PC records from a service in a data grid, lets the user delete one, and shows
 * how many client PCs the license allows. On load, the header and body are disabled behind a
 * progress overlay while LoadClientPCDetails fetches the collection, wraps it in its default
 * collection view, makes that view the grid's DataContext and numbers the rows with SetSerialNo.
 * Deleting a row re-runs the same load, so the grid and its numbering match the store afterwards.
 * OK and Cancel both end the dialog and differ only in the result ShowDialog returns.
 */
using MahApps.Metro.Controls;
using System;
using System.Buffers.Text;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BrisaRio.Core.Models.ClientPCDetails;
using BrisaRio.Core.Helper;

namespace BrisaRio.UI.Shared.Help
{
    /// <summary>
    /// Interaction logic for ClientPCManageWindow.xaml
    /// </summary>
    public partial class ClientPCManageWindow : Window
    {
        /// <summary>
        /// Public and replaced on each load rather than changed in place, so a reference taken
        /// before a reload keeps pointing at the old list.
        /// </summary>
        public ObservableCollection<ClientPCDetail> lsClientPCDetails = null;
        /// <summary>
        /// Default view of lsClientPCDetails, rebuilt on each load; SetSerialNo walks it so numbers
        /// follow the view's order.
        /// </summary>
        private ICollectionView cvClientPCDetails = null;
        private readonly IClientPCDetailService clientPCDetailService = new ClientPCDetailService();

        public ClientPCManageWindow()
        {
            InitializeComponent();
        }

        #region Events

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ShowProgress();
                await LoadClientPCDetails();
                this.HideProgress();
                // Set only after loading succeeds; when the load throws, the catch skips this and
                // the label is left unchanged.
                lblClientPCAllowed.Text = "Total Client PC's Allowed: " + Convert.ToString(LicenseDetails.GetClientPCS());
            }
            catch (Exception ex)
            {
                this.HideProgress();
                // HideProgress runs here too, so a failed load does not leave the form disabled
                // behind the overlay.
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async Task LoadClientPCDetails()
        {
            try
            {
                lsClientPCDetails = await clientPCDetailService.GetClientPCDetails();
                cvClientPCDetails = CollectionViewSource.GetDefaultView(lsClientPCDetails);
                dgClientPC.DataContext = cvClientPCDetails;
                // Numbering runs after binding and counts in view order, so three records get SrNo
                // 1, 2 and 3.
                SetSerialNo();
            }
            catch (Exception)
            {
                // A bare throw keeps the stack, and the caller's catch shows the message.
                throw;
            }
        }

        private async void lnkDeleteRow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ClientPCDetail? selectedClientPCDetail = (ClientPCDetail?)dgClientPC.SelectedItem;
                // The ID and name are read before the prompt and the reload, because the reload
                // replaces the grid's items.
                Guid clientPCDetailID = selectedClientPCDetail.ClientPCDetailID;
                string clientPCName = selectedClientPCDetail.ClientPCName ?? string.Empty;

                if (MessageBox.Show("Are you sure you want to Delete Client PC '" + clientPCName + "'", "TorvaDor", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // Delete, then reload, in that order, so the grid and serial numbers show the
                    // store after removal; the success message appears only once both awaits
                    // finish, and any failure goes to the catch.
                    await clientPCDetailService.DeleteClientPCDetail(clientPCDetailID);
                    await LoadClientPCDetails();
                    MessageBox.Show("Client PC " + clientPCName + " deleted successfully", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to Delete Client PC. Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return true.
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            this.Close();
        }

        #endregion Events

        #region Methods

        /// <summary>
        /// Blocks input to the header and body while an await is pending; callers pair it with
        /// HideProgress on both the success and the failure path.
        /// </summary>
        private void ShowProgress()
        {
            gridHeader.IsEnabled = false;
            gridBody.IsEnabled = false;
            gridProgress.Visibility = Visibility.Visible;
        }

        private void HideProgress()
        {
            gridHeader.IsEnabled = true;
            gridBody.IsEnabled = true;
            // Hidden keeps the overlay's layout space, unlike Collapsed.
            gridProgress.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Starts at 1 and skips null entries without using up a number, so [A, null, B] gives A 1
        /// and B 2; an empty view numbers nothing.
        /// </summary>
        private void SetSerialNo()
        {
            try
            {
                if (cvClientPCDetails != null)
                {
                    int intSrNo = 1;
                    foreach (ClientPCDetail clientPCDetail in cvClientPCDetails)
                    {
                        if (clientPCDetail != null)
                        {
                            clientPCDetail.SrNo = intSrNo++;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion Methods
    }
}
