/*
 * Lists mail accounts in a data grid that can be filtered and opens AddEmailAccountWindow to add
 * or edit them. Each load replaces lsMailAccounts, binds the grid to its default collection view
 * and then reapplies the filter, which also renumbers SrNo. The three filter text boxes write into
 * filterMailAccount, and that object survives reloads, so typed filters stay in force after add,
 * edit and delete. Add and edit show a modal window and reload when it closes. Delete asks for
 * confirmation, deletes through IMailAccountService and reloads under the progress overlay.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BrisaRio.Core.Models.MailAccounts;

namespace BrisaRio.UI.Shared.Setup
{
    /// <summary>
    /// Interaction logic for EmailAccountsPage.xaml
    /// </summary>
    public partial class EmailAccountsPage : Page
    {
        private readonly IMailAccountService mailAccountService = new MailAccountService();

        /// <summary>
        /// Replaced on every load, so a reference held elsewhere may point to an older list.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<MailAccount> lsMailAccounts = null;
        /// <summary>
        /// Default view of the current list and the grid's DataContext; the filter and the serial
        /// numbering work on this view, not on the list itself.
        /// </summary>
        private ICollectionView cvMailAccounts = null;
        /// <summary>
        /// Holds the current filter text for the three filterable columns; empty or null properties
        /// mean no filter on that column.
        /// </summary>
        private MailAccount filterMailAccount = new MailAccount();

        public EmailAccountsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The overlay disables header and body while loading and is hidden on both the success
        /// path and the error path.
        /// </summary>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowProgress();
                await LoadMailAccounts();
                HideProgress();
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The order matters: the view belongs to the newly fetched collection and carries no
        /// filter yet, so FilterSortDataGrid must run after binding or the typed filters and serial
        /// numbers would be lost. Errors are rethrown to the calling handler.
        /// </summary>
        private async Task LoadMailAccounts()
        {
            try
            {
                lsMailAccounts = await mailAccountService.GetMailAccounts();
                cvMailAccounts = CollectionViewSource.GetDefaultView(lsMailAccounts);
                dgMailAccounts.DataContext = cvMailAccounts;
                FilterSortDataGrid();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// ShowDialog blocks until the window closes, and the list is reloaded whether or not
        /// anything was saved.
        /// </summary>
        private async void btnAddNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AddEmailAccountWindow addEmailAccountWindow = new AddEmailAccountWindow();
                addEmailAccountWindow.Owner = Application.Current.MainWindow;
                addEmailAccountWindow.ShowDialog();

                await LoadMailAccounts();
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dgMailAccounts.SelectedItem != null)
                {
                    MailAccount selectedMailAccount = (MailAccount)dgMailAccounts.SelectedItem;
                    Guid mailAccountID = selectedMailAccount.MailAccountID;

                    AddEmailAccountWindow addEmailAccountWindow = new AddEmailAccountWindow();
                    addEmailAccountWindow.Owner = Application.Current.MainWindow;
                    // The edit window receives only the ID and the edit flag.
                    addEmailAccountWindow.mailAccountID = mailAccountID;
                    addEmailAccountWindow.isEdit = true;
                    addEmailAccountWindow.ShowDialog();

                    await LoadMailAccounts();
                }
                else
                {
                    MessageBox.Show("Please select Mail Account from the list and try again.", "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The selected item is read after confirmation, and the overlay covers only the reload,
        /// not the delete call itself.
        /// </summary>
        private async void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dgMailAccounts.SelectedItem == null)
                {
                    MessageBox.Show("Please select Mail Account from the list and try again.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                if (MessageBox.Show("Are you sure you want to delete selected record(s).", "TorvaDor GST", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    MailAccount selectedMailAccount = (MailAccount)dgMailAccounts.SelectedItem;
                    Guid mailAccountID = selectedMailAccount.MailAccountID;

                    await mailAccountService.DeleteMailAccount(mailAccountID);

                    ShowProgress();
                    await LoadMailAccounts();
                    HideProgress();

                    MessageBox.Show("Record Deleted Successfully.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show("Unable to Delete Record." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }

        private void dgMailAccounts_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (dgMailAccounts.SelectedItem != null)
                {
                    // Reuses the Edit button logic, which handles its own errors.
                    btnEdit_Click(sender, e);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to edit. Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Numbers only the items that pass the filter, in view order and starting at 1: if 3 of 5
        /// accounts match, they get 1, 2 and 3, and the hidden two keep their old SrNo.
        /// </summary>
        private void SetSerialNo()
        {
            try
            {
                if (cvMailAccounts != null)
                {
                    int srNo = 1;
                    foreach (MailAccount item in cvMailAccounts)
                    {
                        if (item != null)
                        {
                            item.SrNo = srNo++;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Disables input while work is running; HideProgress reverses both steps.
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
            gridProgress.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Rebuilds the predicate on each call from the current filterMailAccount values. An item
        /// is kept only if every column passes, and a column passes when its filter is empty or its
        /// value contains the filter text, ignoring case: "sal" matches "Sales". A null column
        /// value with a non-empty filter makes the comparison null, so the item is dropped. Items
        /// that are not MailAccount are always dropped.
        /// </summary>
        private void FilterSortDataGrid()
        {
            try
            {
                if (cvMailAccounts != null)
                {
                    cvMailAccounts.Filter = item =>
                    {
                        if (item is MailAccount mailAccount)
                        {
                            var filters = new Dictionary<string, string>
                            {
                                { "AccountName", filterMailAccount.AccountName },
                                { "MailProvider", filterMailAccount.MailProvider },
                                { "EmailID", filterMailAccount.EmailID }
                            };

                            return filters.All(filter =>
                            {
                                var value = filter.Key switch
                                {
                                    "AccountName" => mailAccount.AccountName,
                                    "MailProvider" => mailAccount.MailProvider,
                                    "EmailID" => mailAccount.EmailID,
                                    _ => null
                                };

                                return string.IsNullOrEmpty(filter.Value) || value?.IndexOf(filter.Value, StringComparison.OrdinalIgnoreCase) >= 0;
                            });
                        }
                        return false;
                    };
                    // Re-evaluates the new predicate over the whole collection.
                    cvMailAccounts.Refresh();
                }
                // Runs even when no view exists yet; SetSerialNo checks for that itself.
                SetSerialNo();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs on every keystroke: it stores the text for its column and refilters. The two
        /// handlers below do the same for their own columns.
        /// </summary>
        private void txtDGFAccountName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var textBox = sender as TextBox;
                if (textBox != null)
                {
                    filterMailAccount.AccountName = textBox.Text;
                    FilterSortDataGrid();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "BrisaRio", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void txtDGFMailProvider_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var textBox = sender as TextBox;
                if (textBox != null)
                {
                    filterMailAccount.MailProvider = textBox.Text;
                    FilterSortDataGrid();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "BrisaRio", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void txtDGFEmailID_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var textBox = sender as TextBox;
                if (textBox != null)
                {
                    filterMailAccount.EmailID = textBox.Text;
                    FilterSortDataGrid();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "BrisaRio", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
