/*
 * Shows the contact list in a WPF DataGrid, with checkbox selection, add, edit, delete, live
 * filtering and CSV import and export. LoadContactDetails fetches the list from the contact
 * service and wraps it in its default collection view, which the grid binds to. Every handler that
 * changes data reloads through that method. Selection, deletion, export and serial numbering all
 * read the view rather than the raw collection, so they see only the rows that pass the current
 * filter, in view order. The three filter text boxes share filterContactDetail, so their
 * conditions combine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.VisualBasic.FileIO;
using Microsoft.Win32;
using System.Windows.Data;
using BrisaRio.Core.Models.ContactDetails;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BrisaRio.UI.Shared.Utility.ContactDetails
{
    /// <summary>
    /// Interaction logic for ContactDetailsPage.xaml
    /// </summary>
    public partial class ContactDetailsPage : Page
    {
        /// <summary>
        /// Holds the collection from the last load; each call to LoadContactDetails replaces it.
        /// </summary>
        public ObservableCollection<ContactDetail> lsContactDetails = null;
        /// <summary>
        /// View over lsContactDetails that the grid binds to; it stays null until the first load
        /// finishes, which is why most readers use ?. or a null check.
        /// </summary>
        ICollectionView cvContactDetail = null;
        /// <summary>
        /// Holds the text typed into the three filter boxes; it is kept for the page's lifetime,
        /// while the predicate built from it is set on each view instance.
        /// </summary>
        ContactDetail filterContactDetail = new ContactDetail();
        private readonly IContactDetailService contactDetailService = new ContactDetailService();

        /// <summary>
        /// Only builds the XAML tree; data is fetched later, in Page_Loaded.
        /// </summary>
        public ContactDetailsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The progress overlay disables the header and body grids while the first load runs, and
        /// the catch hides it again so a failed load does not leave the page locked.
        /// </summary>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Show progress
                ShowProgress();

                await LoadContactDetails();

                // Hide progress
                HideProgress();

            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Fetches the contacts and rebinds the grid to a freshly obtained default view, then
        /// renumbers the rows. The filter predicate lives on the view instance, so a reload does
        /// not reapply the typed filter text; only FilterSortDataGrid sets it.
        /// </summary>
        private async Task LoadContactDetails()
        {
            try
            {
                // Get Contacts
                lsContactDetails = await contactDetailService.GetContactDetails();

                cvContactDetail = CollectionViewSource.GetDefaultView(lsContactDetails);

                // DataContext is set instead of ItemsSource, so the grid's ItemsSource binding in
                // the XAML resolves against this view.
                dgContactsDetails.DataContext = cvContactDetail;

                // Numbers must be assigned after the view exists, because SetSerialNo walks the
                // view and not the list.
                SetSerialNo();

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Marks only the rows the view currently shows, so hidden rows keep their old
        /// RecordSelected value. ToList materialises the view before ForEach mutates the items.
        /// </summary>
        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                cvContactDetail?.Cast<ContactDetail>().ToList().ForEach(td => td.RecordSelected = true);
                // Refresh makes the view rebuild, so the grid redraws the checkbox column with the
                // new values.
                cvContactDetail.Refresh();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Mirror of chkSelectAll_Checked: it clears RecordSelected on the visible rows only.
        /// </summary>
        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                cvContactDetail?.Cast<ContactDetail>().ToList().ForEach(td => td.RecordSelected = false);
                cvContactDetail.Refresh();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// ShowDialog blocks until the add window closes. The list is then reloaded whether or not
        /// anything was saved.
        /// </summary>
        private async void btnAddNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var addContactWindow = new AddContactWindow();
                addContactWindow.Owner = Application.Current.MainWindow;
                addContactWindow.ShowDialog();

                await LoadContactDetails();
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Editing works on the grid's highlighted row (SelectedItem), not on the RecordSelected
        /// checkboxes that delete uses.
        /// </summary>
        private async void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dgContactsDetails.SelectedItem != null)
                {
                    var selectedContactDetail = (ContactDetail)dgContactsDetails.SelectedItem;

                    var contactDetailID = selectedContactDetail.ContactDetailID;

                    var addContactWindow = new AddContactWindow();
                    addContactWindow.Owner = Application.Current.MainWindow;
                    // The window receives only the ID and the edit flag; it loads the record
                    // itself.
                    addContactWindow.contactDetailID = contactDetailID;
                    addContactWindow.isEdit = true;

                    addContactWindow.ShowDialog();

                    await LoadContactDetails();
                }
                else
                {
                    MessageBox.Show("Please select Contact from the list and try again.", "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Delete acts on rows ticked through RecordSelected and visible through the filter, not on
        /// the highlighted row. The user answers a Yes/No prompt before the tick check and another
        /// after it.
        /// </summary>
        private async void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Are you sure you want to delete selected record(s).", "TorvaDor GST", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                try
                {
                    bool isRecordSelected = cvContactDetail?.Cast<ContactDetail>().Any(td => td.RecordSelected) ?? false;

                    if (!isRecordSelected)
                    {
                        MessageBox.Show("Please select record(s) from the list.", "BrisaRio", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        if (MessageBox.Show("Are you sure you want to delete selected record(s)." + Environment.NewLine + Environment.NewLine + "Note: Transactions which are Linked will not be deleted.", "BrisaRio", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                        {
                            // The null-conditional test drops any null items, so only IDs of
                            // ticked ContactDetail rows reach the service.
                            var contactDetailIDs = cvContactDetail.Cast<ContactDetail>().Where(w => w?.RecordSelected ?? false).Select(s => s.ContactDetailID).ToList();

                            // Delete Contact details
                            await contactDetailService.DeleteContactDetailByIDS(contactDetailIDs);

                            // Reloading rebuilds the view and the serial numbers from what the
                            // service now returns.
                            await LoadContactDetails();

                            HideProgress();

                            // The service call does not return a count here, so the message cannot
                            // say how many rows were deleted.
                            MessageBox.Show("Record(s) Deleted Successfully." + Environment.NewLine + Environment.NewLine + "Note: Only Transactions which are not Linked are deleted.", "BrisaRio", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Unable to Delete Record." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// GoBack needs a back entry in the hosting navigation journal; without one the call
        /// throws.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }

        /// <summary>
        /// Double-click opens the same editor as the Edit button when a row is highlighted.
        /// </summary>
        private void dgContactsDetails_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (dgContactsDetails.SelectedItem != null)
                {
                    // btnEdit_Click is async void and is not awaited here; its own try/catch
                    // reports the errors raised inside it.
                    btnEdit_Click(sender, e);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to edit. Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Numbers the rows 1..n in the order the view yields them, skipping null entries. Rows the
        /// filter hides keep whatever number they had before. Example: with three contacts and the
        /// second filtered out, the first and third get SrNo 1 and 2.
        /// </summary>
        private void SetSerialNo()
        {
            try
            {
                if (cvContactDetail != null)
                {
                    int SrNo = 1;

                    foreach (ContactDetail cd in cvContactDetail)
                    {
                        if (cd != null)
                        {
                            cd.SrNo = SrNo++;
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
        /// Disables input on the header and body and shows the overlay; each path that calls it is
        /// expected to call HideProgress, including catch blocks.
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
            gridProgress.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Reads a comma-separated file whose first line is a header. Columns 0 to 5 map to name,
        /// email, address, mobile, STD code and phone, the same order that btnExport_Click writes.
        /// Rows are checked and saved one at a time, awaiting the service for each.
        /// </summary>
        private async void btnImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "CSV files (*.csv)|*.csv";
                if (openFileDialog.ShowDialog() == true)
                {
                    ShowProgress();

                    int imported = 0, skipped = 0;
                    using (TextFieldParser parser = new TextFieldParser(openFileDialog.FileName))
                    {
                        parser.SetDelimiters(",");
                        // Quoted fields may contain commas and line breaks, and leading or
                        // trailing spaces are kept as typed.
                        parser.HasFieldsEnclosedInQuotes = true;
                        parser.TrimWhiteSpace = false;

                        // Skip the header line
                        if (!parser.EndOfData)
                            parser.ReadFields();

                        while (!parser.EndOfData)
                        {
                            string[] fields = parser.ReadFields();
                            // Short rows do not throw: a missing column reads as an empty string.
                            // Example: a row with only two fields gives Field(3), Field(4) and
                            // Field(5) as "".
                            string Field(int index) => fields != null && index < fields.Length ? fields[index] : string.Empty;

                            // The email in column 1 is the key. An empty email, or one for which
                            // GetContactExists returns true (called with Guid.Empty as its second
                            // argument), counts as skipped and is not saved.
                            if (string.IsNullOrEmpty(Field(1)) || await contactDetailService.GetContactExists(Field(1), Guid.Empty))
                            {
                                skipped++;
                                continue;
                            }

                            ContactDetail contactDetail = new ContactDetail();
                            contactDetail.ContactName = Field(0);
                            contactDetail.EmailID = Field(1);
                            contactDetail.FullAddress = Field(2);
                            contactDetail.MobileNo = Field(3);
                            contactDetail.PhoneStdCode = Field(4);
                            contactDetail.PhoneNo = Field(5);

                            // A save result whose success is not true also counts as skipped, so
                            // imported plus skipped equals the number of data rows read.
                            if ((await contactDetailService.SaveContactDetail(contactDetail)).success == true)
                                imported++;
                            else
                                skipped++;
                        }
                    }

                    // One reload after the whole file avoids rebinding the grid for every row.
                    await LoadContactDetails();

                    HideProgress();

                    MessageBox.Show(imported + " Contact(s) imported, " + skipped + " skipped.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show("Unable to Import." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Writes the rows the view currently shows, so an active filter limits what is exported.
        /// The header row matches the column order btnImport_Click expects, so an exported file can
        /// be imported again.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "CSV files (*.csv)|*.csv";
                saveFileDialog.FileName = "Contacts.csv";
                if (saveFileDialog.ShowDialog() == true)
                {
                    ShowProgress();

                    // Quote a value holding a comma, a quote or a line break, its quotes doubled
                    string CsvValue(string value)
                    {
                        value = value ?? string.Empty;
                        // A null value becomes an empty field. Example: Main St, 5 is written as
                        // "Main St, 5", and say "hi" becomes "say ""hi""", which TextFieldParser
                        // reads back unchanged.
                        return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
                    }

                    List<ContactDetail> contactDetails = cvContactDetail?.Cast<ContactDetail>().ToList() ?? new List<ContactDetail>();
                    List<string> lines = new List<string> { "Contact Name,Email ID,Full Address,Mobile No,Phone STD Code,Phone No" };
                    foreach (ContactDetail cd in contactDetails)
                    {
                        lines.Add(string.Join(",", new[] { cd.ContactName, cd.EmailID, cd.FullAddress, cd.MobileNo, cd.PhoneStdCode, cd.PhoneNo }.Select(CsvValue)));
                    }
                    // WriteAllLines replaces any existing file at the chosen path.
                    File.WriteAllLines(saveFileDialog.FileName, lines);

                    HideProgress();

                    MessageBox.Show(contactDetails.Count + " Contact(s) exported.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show("Unable to Export." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Sets a predicate on the current view that keeps a ContactDetail only when every
        /// non-empty filter is a case-insensitive substring of the matching field. Serial numbers
        /// are then recomputed for the visible rows.
        /// </summary>
        private void FilterSortDataGrid()
        {
            try
            {
                if (cvContactDetail != null)
                {
                    cvContactDetail.Filter = item =>
                    {
                        var contactDetail = item as ContactDetail;
                        if (contactDetail != null)
                        {
                            // The dictionary is rebuilt for each item on each evaluation, so the
                            // predicate always reads the current text in filterContactDetail.
                            var filters = new Dictionary<string, string>
                            {
                                { nameof(filterContactDetail.ContactName), filterContactDetail.ContactName },
                                { nameof(filterContactDetail.EmailID), filterContactDetail.EmailID },
                                { nameof(filterContactDetail.MobileNo), filterContactDetail.MobileNo }
                            };

                            foreach (var filter in filters)
                            {
                                var value = filter.Key switch
                                {
                                    nameof(filterContactDetail.ContactName) => contactDetail.ContactName,
                                    nameof(filterContactDetail.EmailID) => contactDetail.EmailID,
                                    nameof(filterContactDetail.MobileNo) => contactDetail.MobileNo,
                                    _ => null
                                };

                                // An empty filter is ignored. A set filter rejects a row whose
                                // field is null, because the null comparison is false and its
                                // negation is true. Example: mobile filter "98" keeps "0987" and
                                // drops "1234".
                                if (!string.IsNullOrEmpty(filter.Value) && !(value?.IndexOf(filter.Value, StringComparison.OrdinalIgnoreCase) >= 0))
                                {
                                    return false;
                                }
                            }
                            return true;
                        }
                        // Items that are not ContactDetail are always hidden.
                        return false;
                    };
                    cvContactDetail.Refresh();
                }

                SetSerialNo();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Stores the name text and refilters; the other two filter fields keep their values, so
        /// the conditions stack.
        /// </summary>
        private void txtDGFContactName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var txtDGFContactName = sender as TextBox;

                if (txtDGFContactName != null)
                {
                    filterContactDetail.ContactName = txtDGFContactName.Text;
                    FilterSortDataGrid();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "BrisaRio", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same as the name filter, but for EmailID.
        /// </summary>
        private void txtDGFEmailID_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var txtDGFEmailID = sender as TextBox;

                if (txtDGFEmailID != null)
                {
                    filterContactDetail.EmailID = txtDGFEmailID.Text;
                    FilterSortDataGrid();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "BrisaRio", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same as the name filter, but for MobileNo.
        /// </summary>
        private void txtDGFMobileNo_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var txtDGFMobileNo = sender as TextBox;

                if (txtDGFMobileNo != null)
                {
                    filterContactDetail.MobileNo = txtDGFMobileNo.Text;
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
