/*
 * A WPF dialog that creates or edits one contact record through the contact detail service. The
 * caller sets contactDetailID and isEdit before showing it, and in edit mode the load handler
 * fetches that record into the text boxes. All three save buttons share one Save routine: it
 * validates the fields, including a duplicate-email query against the service, then inserts or
 * updates, and depending on its flags clears the form or closes with a true dialog result. After a
 * successful insert the window switches to edit mode with the new ID, so the next save updates
 * that record instead of inserting another. A progress overlay disables the body and save buttons
 * while the record loads.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using BrisaRio.Core.Helper;
using BrisaRio.Core.Models.ContactDetails;

namespace BrisaRio.UI.Shared.Utility.ContactDetails
{
    /// <summary>
    /// Interaction logic for AddContactWindow.xaml
    /// </summary>
    public partial class AddContactWindow : Window
    {
        /// <summary>
        /// ID of the record being edited, Guid.Empty for a new one. It is sent to GetContactExists
        /// and UpdateContactDetail, replaced by the ID returned from an insert, and reset to empty
        /// by ResetFields.
        /// </summary>
        public Guid contactDetailID = Guid.Empty;
        /// <summary>
        /// Chooses between loading and updating an existing record or inserting a new one. The
        /// caller sets it before the window loads. Save sets it to true after a successful insert,
        /// and ResetFields sets it back to false.
        /// </summary>
        public bool isEdit = false;

        /// <summary>
        /// Each window creates its own service instance rather than receiving one.
        /// </summary>
        private readonly IContactDetailService contactDetailService = new ContactDetailService();

        public AddContactWindow()
        {
            InitializeComponent();
        }

        #region ## EVENTS ##
        /// <summary>
        /// HideProgress runs on both the success and the error path, so the form is re-enabled even
        /// when loading fails. Errors from LoadContactDetails surface here because that method
        /// rethrows.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowProgress();

                if (isEdit == true)
                {
                    await LoadContactDetails();
                }

                HideProgress();
                txtContactName.Focus();
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
        private async Task LoadContactDetails()
        {
            try
            {
                // When the service returns null, the boxes stay empty and no message is shown.
                ContactDetail contactDetail = await contactDetailService.GetContactDetailByID(contactDetailID);

                if (contactDetail != null)
                {
                    txtContactName.Text = contactDetail.ContactName;
                    txtEmailID.Text = contactDetail.EmailID;
                    txtFullAddress.Text = contactDetail.FullAddress;
                    txtMobileNo.Text = contactDetail.MobileNo;
                    txtPhoneSTDCode.Text = contactDetail.PhoneStdCode;
                    txtPhoneNo.Text = contactDetail.PhoneNo;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Collects one line per failed check into FullMsg and marks each failing box with a red
        /// border. A box that passes has its border reset to the style default. Returns true only
        /// when no line was added. Example: with the name and mobile empty and an email that is
        /// well-formed and not yet used, FullMsg holds "* Contact Name", a newline and "* Mobile
        /// No", so a warning is shown and the method returns false.
        /// </summary>
        private async Task<bool> ValidateFields()
        {
            try
            {
                string FullMsg = "";

                if (string.IsNullOrEmpty(txtContactName.Text))
                {
                    FullMsg = FullMsg + "* Contact Name";
                    txtContactName.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    FullMsg.Replace("* Contact Name", "");
                    txtContactName.ClearValue(System.Windows.Controls.TextBox.BorderBrushProperty);
                }

                if (string.IsNullOrEmpty(txtEmailID.Text))
                {
                    FullMsg = FullMsg + Environment.NewLine + "* Email ID";
                    txtEmailID.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    FullMsg.Replace("* Email ID", "");
                    txtEmailID.ClearValue(System.Windows.Controls.TextBox.BorderBrushProperty);
                }

                // The format check runs only for non-empty input, so an empty email is reported
                // once, as missing.
                if (!string.IsNullOrEmpty(txtEmailID.Text))
                {
                    if (!Common.IsValidEmailID(txtEmailID.Text))
                    {
                        FullMsg = FullMsg + Environment.NewLine + "* Invalid Email ID. Please enter correct email id.";
                        txtEmailID.BorderBrush = System.Windows.Media.Brushes.Red;
                    }
                    else
                    {
                        FullMsg.Replace("* Invalid Email ID. Please enter correct email id.", "");
                        txtEmailID.ClearValue(System.Windows.Controls.TextBox.BorderBrushProperty);
                    }
                }

                if (string.IsNullOrEmpty(txtMobileNo.Text))
                {
                    FullMsg = FullMsg + Environment.NewLine + "* Mobile No";
                    txtMobileNo.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    FullMsg.Replace("* Mobile No", "");
                    txtMobileNo.ClearValue(System.Windows.Controls.TextBox.BorderBrushProperty);
                }

                // This check always queries the service with the current email and ID, so each
                // validation needs a service round trip.
                if (await contactDetailService.GetContactExists(txtEmailID.Text, contactDetailID))
                {
                    FullMsg = FullMsg + Environment.NewLine + "* Email ID already exists.";
                    txtEmailID.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    FullMsg.Replace("* Email ID already exists.", "");
                    txtEmailID.ClearValue(System.Windows.Controls.TextBox.BorderBrushProperty);
                }

                // An empty message means every check above passed.
                if (string.IsNullOrEmpty(FullMsg))
                {
                    return true;
                }

                MessageBox.Show("Following Fields are mandatory " + Environment.NewLine + Environment.NewLine + FullMsg, "TorvaDor GST", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }
            catch (Exception ex)
            {
                // A service exception is caught here, shown, and treated as a failed validation,
                // so Save writes nothing.
                MessageBox.Show("Unable to Validate Login Data. Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// The three flags come from the button handlers. isSaveNew clears the form after success.
        /// isSaveClose sets DialogResult, which closes a window opened with ShowDialog. showMessage
        /// shows the service's result text.
        /// </summary>
        private async Task Save(bool isSaveClose, bool isSaveNew, bool showMessage)
        {
            try
            {
                // When validation fails nothing is saved and the flags have no effect.
                if (await ValidateFields())
                {
                    ContactDetail contactDetail = new ContactDetail();
                    contactDetail.ContactDetailID = contactDetailID;
                    contactDetail.ContactName = txtContactName.Text;
                    contactDetail.EmailID = txtEmailID.Text;
                    contactDetail.FullAddress = txtFullAddress.Text;
                    contactDetail.MobileNo = txtMobileNo.Text;
                    contactDetail.PhoneStdCode = txtPhoneSTDCode.Text;
                    contactDetail.PhoneNo = txtPhoneNo.Text;

                    // This is nullable, and every test compares it with true, so a null result
                    // counts as failure.
                    bool? success = false;
                    string message = string.Empty;

                    if (isEdit == false)
                    {
                        // SaveContactDetail returns a tuple of success flag, message and the new
                        // record's ID.
                        var result = await contactDetailService.SaveContactDetail(contactDetail);
                        success = result.Item1;
                        message = result.Item2;
                        Guid? insertedID = result.Item3;

                        if (success == true)
                        {
                            // Keeping the new ID and switching to edit mode makes a second click
                            // on Save update this record. A null ID becomes Guid.Empty.
                            contactDetailID = insertedID ?? Guid.Empty;
                            isEdit = true;
                        }
                        else
                        {
                            isEdit = false;
                        }
                    }
                    else
                    {
                        var result = await contactDetailService.UpdateContactDetail(contactDetailID, contactDetail);
                        success = result.Item1;
                        message = result.Item2;
                    }

                    if (showMessage == true)
                    {
                        // Re-enables the body and buttons before the modal message box appears.
                        HideProgress();
                        MessageBox.Show(message, "BrisaRio", MessageBoxButton.OK, success == true ? MessageBoxImage.Information : MessageBoxImage.Warning);
                    }

                    // Both follow-up actions need success, so after a failed save the user's input
                    // stays on screen.
                    if (isSaveNew == true && success == true)
                    {
                        ResetFields();
                    }

                    if (isSaveClose == true && success == true)
                    {
                        this.DialogResult = true;
                    }
                }
            }
            catch (Exception)
            {

                // The exception is rethrown so the calling click handler can report it.
                throw;
            }
        }

        /// <summary>
        /// Returns the window to insert mode with an empty ID. Border colours left by validation
        /// are not reset here.
        /// </summary>
        private void ResetFields()
        {
            contactDetailID = Guid.Empty;
            isEdit = false;
            txtContactName.Text = string.Empty;
            txtEmailID.Text = string.Empty;
            txtFullAddress.Text = string.Empty;
            txtMobileNo.Text = string.Empty;
            txtPhoneSTDCode.Text = string.Empty;
            txtPhoneNo.Text = string.Empty;
        }
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saves and keeps the window open. After an insert the window stays in edit mode
                // for the new record.
                await Save(false, false, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to Save Details." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
        private async void btnSaveNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await Save(false, true, true);
                // Puts the cursor back on the name box for the next entry. This runs even when
                // validation failed.
                txtContactName.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to Save Details." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
        private async void btnSaveClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await Save(true, false, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to Save Details." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, so a ShowDialog caller gets false and can tell
            // cancelling apart from Save and Close.
            this.Close();
        }

        #endregion

        #region ## Methods to perform common tasks ##
        /// <summary>
        /// Must be paired with HideProgress, because it disables the whole body and every save
        /// button.
        /// </summary>
        private void ShowProgress()
        {
            gridProgress.Visibility = Visibility.Visible;
            gridBody.IsEnabled = false;
            btnSave.IsEnabled = false;
            btnSaveNew.IsEnabled = false;
            btnSaveClose.IsEnabled = false;
        }

        private void HideProgress()
        {
            gridProgress.Visibility = Visibility.Collapsed;
            gridBody.IsEnabled = true;
            btnSave.IsEnabled = true;
            btnSaveNew.IsEnabled = true;
            btnSaveClose.IsEnabled = true;
        }
        #endregion
    }
}
