/*
 * Lets the user pick contacts from a grid and returns their email addresses as one
 * semicolon-separated string. On load it disables the header and body grids behind a progress
 * overlay, fetches the contacts through the service, wraps them in the default collection view
 * bound to the grid, and numbers the rows. The select-all checkbox sets or clears every row's
 * selection flag through that view. OK joins the selected emails into selectedEmailID and closes
 * the dialog with DialogResult set to true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using BrisaRio.Core.Models.ContactDetails;

namespace BrisaRio.UI.Shared.Utility.ContactDetails
{
    public partial class SelectContactsWindow : Window
    {
        /// <summary>
        /// Stays empty unless OK succeeds with at least one row selected; for example, two selected
        /// rows with emails A and B give "A; B".
        /// </summary>
        public string selectedEmailID = string.Empty;
        public System.Collections.ObjectModel.ObservableCollection<ContactDetail> lsContactDetails = null;
        /// <summary>
        /// Default view over lsContactDetails, shared by every handler; it is null until loading
        /// finishes, which is why the handlers check it first.
        /// </summary>
        ICollectionView cvContactDetail = null;

        private readonly IContactDetailService contactDetailService = new ContactDetailService();

        public SelectContactsWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// HideProgress runs on both the success and failure paths, so a failed load still
        /// re-enables the grids and hides the overlay.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowProgress();

                await LoadContactDetails();

                HideProgress();
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show("Unable to load." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async Task LoadContactDetails()
        {
            try
            {
                lsContactDetails = await contactDetailService.GetContactDetails();

                // GetDefaultView returns the same view for the same collection, so the grid and
                // the handlers see one shared item order.
                cvContactDetail = CollectionViewSource.GetDefaultView(lsContactDetails);

                dgContactsDetails.DataContext = cvContactDetail;

                // Numbering runs after binding so that it follows the view's order rather than the
                // raw list's order.
                SetSerialNo();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Numbers rows from 1 in the view's current order, and null entries don't use up a number,
        /// so [a, null, b] gives a=1 and b=2.
        /// </summary>
        private void SetSerialNo()
        {
            try
            {
                if (cvContactDetail != null)
                {
                    int sNo = 1;

                    foreach (ContactDetail contactDetail in cvContactDetail)
                    {
                        if (contactDetail != null)
                        {
                            contactDetail.SrNo = sNo++;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cvContactDetail == null) return;
                // ToList takes a snapshot before the rows are changed, and Refresh makes the grid
                // re-read the rows so the checkboxes show the new flags.
                cvContactDetail.Cast<ContactDetail>().ToList().ForEach(td => td.RecordSelected = true);
                cvContactDetail.Refresh();                
            }
            catch (Exception)
            {
                
            }
        }

        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cvContactDetail == null) return;
                cvContactDetail.Cast<ContactDetail>().ToList().ForEach(td => td.RecordSelected = false);
                cvContactDetail.Refresh();
            }
            catch (Exception)
            {
                
            }
        }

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
            gridProgress.Visibility = Visibility.Collapsed;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null view counts as nothing selected, so pressing OK before loading finishes
                // shows the prompt instead of throwing.
                bool selected = (cvContactDetail != null) && cvContactDetail.Cast<ContactDetail>().Any(td => td.RecordSelected);

                if (!selected)
                {
                    MessageBox.Show("Please select record(s) from the list.", "BrisaRio", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                if (selected)
                {
                    // Emails are joined in view order, and string.Join treats a null EmailID as an
                    // empty segment.
                    List<string> listEmails = cvContactDetail.Cast<ContactDetail>().Where(w => w.RecordSelected).Select(s => s.EmailID).ToList();

                    selectedEmailID = string.Join("; ", listEmails);

                    // Setting DialogResult closes a window that was opened with ShowDialog and
                    // makes that call return true.
                    DialogResult = true;
                }
                else
                {
                    MessageBox.Show("Please select record(s) from the list.", "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Information);
                }                
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to select record(s)." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Closes without setting DialogResult, so ShowDialog returns false and selectedEmailID
        /// keeps its earlier value.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
