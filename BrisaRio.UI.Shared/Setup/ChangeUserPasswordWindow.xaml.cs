/*
 * Lets a user change their own password: on Save, ValidateFields checks that every box is filled,
 * that the old password is accepted by UserHelper.ValidateUser and that the two new entries match.
 * Only then is the new password sent through IUserService and UserHelper.SetUserInfo called for
 * the same ID. The caller must set userID and userName before the window loads, since they are
 * only read in Window_Loaded and btnSave_Click. Any failure shows a message box and leaves the
 * window open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrisaRio.Core.Helper;
using BrisaRio.Core.Models.Users;

namespace BrisaRio.UI.Shared.Setup
{
    /// <summary>
    /// Interaction logic for ChangeUserPasswordWindow.xaml
    /// </summary>
    public partial class ChangeUserPasswordWindow : Window
    {
        /// <summary>
        /// Assigned by the caller; if it is never set it stays Guid.Empty, and that value is what
        /// gets updated and refreshed.
        /// </summary>
        public Guid userID;
        /// <summary>
        /// Copied into txtUserName on load; validation then reads the text box, not this field.
        /// </summary>
        public string userName = string.Empty;
        private readonly IUserService userService = new UserService();

        public ChangeUserPasswordWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs after the caller's assignments, so the name shown is the one passed in.
            txtUserName.Text = userName;
            txtOldPassword.Focus();
        }

        /// <summary>
        /// Each failed check appends a marker to message and paints that control's border red, and
        /// each passed check clears the border back to its style value. The result is true only
        /// when no marker was added. An exception, for example from ValidateUser, is shown and
        /// treated as a failed validation.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> ValidateFields()
        {
            try
            {
                string message = "";

                if (string.IsNullOrEmpty(txtUserName.Text))
                {
                    message += "* Username";
                    txtUserName.BorderBrush = Brushes.Red;
                }
                else
                {
                    message.Replace("* Username", "");
                    txtUserName.ClearValue(Control.BorderBrushProperty);
                }

                if (string.IsNullOrEmpty(txtOldPassword.Password))
                {
                    message += "* Old UserPassword";
                    txtOldPassword.BorderBrush = Brushes.Red;
                }
                else
                {
                    message.Replace("* Old UserPassword", "");
                    txtOldPassword.ClearValue(Control.BorderBrushProperty);
                }

                // The old password is checked against the stored credentials only when something
                // was typed, so an empty box gives just the missing-field marker.
                if (!string.IsNullOrEmpty(txtOldPassword.Password))
                {
                    if (!await UserHelper.ValidateUser(txtUserName.Text, txtOldPassword.Password, false))
                    {
                        message += "* Old password is invalid";
                        txtOldPassword.BorderBrush = Brushes.Red;
                    }
                    else
                    {
                        message.Replace("* Old password is invalid", "");
                        txtOldPassword.ClearValue(Control.BorderBrushProperty);
                    }
                }

                if (string.IsNullOrEmpty(txtNewPassword.Password))
                {
                    message += Environment.NewLine + "* New UserPassword";
                    txtNewPassword.BorderBrush = Brushes.Red;
                }
                else
                {
                    message.Replace("* New UserPassword", "");
                    txtNewPassword.ClearValue(Control.BorderBrushProperty);
                }

                if (string.IsNullOrEmpty(txtConfirmPassword.Password))
                {
                    message += Environment.NewLine + "* Confirm UserPassword";
                    txtConfirmPassword.BorderBrush = Brushes.Red;
                }
                else
                {
                    message.Replace("* Confirm UserPassword", "");
                    txtConfirmPassword.ClearValue(Control.BorderBrushProperty);
                }

                // Ordinal, case-sensitive comparison: "abc" and "Abc" add the mismatch marker,
                // while two empty boxes count as matching and are caught by the empty checks
                // above.
                if (!txtNewPassword.Password.Equals(txtConfirmPassword.Password))
                {
                    message += Environment.NewLine + "* Confirm UserPassword does not match";
                    txtConfirmPassword.BorderBrush = Brushes.Red;
                }
                else
                {
                    message.Replace("* Confirm UserPassword does not match", "");
                    txtConfirmPassword.ClearValue(Control.BorderBrushProperty);
                }

                if (string.IsNullOrEmpty(message))
                    return true;
                else
                {
                    MessageBox.Show("Following Fields are mandatory " + Environment.NewLine + Environment.NewLine + message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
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
        /// Nothing is saved unless validation passes; the User sent carries only the ID and the new
        /// password.
        /// </summary>
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (await ValidateFields())
                {
                    User user = new User();
                    user.UserID = userID;
                    user.UserPassword = txtNewPassword.Password;

                    await userService.UpdateUserPassword(userID, user);
                    MessageBox.Show("User Password Changed Successfully.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Information);

                    // Runs only after the update returns without throwing; an exception here still
                    // leaves the password changed, but the window stays open with an error.
                    await UserHelper.SetUserInfo(userID);
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to Change UserPassword." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
