/*
 * Signs a user in: it loads user names from the database into the combo, checks that both fields
 * are filled, then verifies the credentials through UserHelper. A successful check either
 * navigates to the home page or opens the change-password dialog. Every credential-based action
 * calls ValidateLoginFields first and stops when it returns false. The remaining handlers open
 * owned modal dialogs or shut the application down, and a link for changing the server name
 * appears only on a Client installation.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrisaRio.Core.Helper;
using BrisaRio.UI.Shared;
using BrisaRio.UI.Shared.Help;
using BrisaRio.UI.Shared.Setup;

namespace BrisaRio
{
	public partial class LoginPage : Page
	{
		public LoginPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// A null table leaves the combo empty but the page usable; any exception is logged and
		/// shown, and the application is then shut down.
		/// </summary>
		private async void Page_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				DataTable dt = await PGSQLDataAccess.SQLFillDataTableExecuteReaderAsync("BrisaRio", "Select user_name from users", null);
				if (dt != null)
				{
					// DisplayMemberPath names the queried column so that each DataRowView item
					// shows its user_name text instead of the row type name.
					cmbUserName.DisplayMemberPath = "user_name";
					cmbUserName.ItemsSource = dt.DefaultView;
				}
				// The null check guards the Equals call, so a missing installation type simply
				// keeps the link hidden.
				if (AppSettings.InstallationType != null && AppSettings.InstallationType.Equals("Client"))
					txtChangeServerName.Visibility = Visibility.Visible;
			}
			catch (Exception ex)
			{
                SerilogService.Error("An error occurred", ex);
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
				Application.Current.Shutdown();
			}
			// This runs after both the success path and the caught-error path.
			cmbUserName.Focus();
		}

		/// <summary>
		/// Builds a message that lists each empty field and gives that field a red border, while a
		/// filled field has its border cleared so an earlier red mark goes away. It returns true
		/// only when both fields are filled; for example, an empty name with a filled password
		/// gives "* User Name" and returns false. Exceptions are shown and also give false.
		/// </summary>
		private bool ValidateLoginFields()
		{
			try
			{
				string strValidateErrorMessage = "";
				if (String.IsNullOrEmpty(cmbUserName.Text))
				{
					strValidateErrorMessage += "* User Name";
					cmbUserName.BorderBrush = Brushes.Red;
				}
				else
				{
					strValidateErrorMessage.Replace("* User Name", "");
					// ClearValue restores the border from the style instead of setting a fixed
					// brush.
					cmbUserName.ClearValue(ComboBox.BorderBrushProperty);
				}

				if (String.IsNullOrEmpty(txtPassword.Password))
				{
					// The leading newline puts each entry on its own line; when only the password
					// is empty, the list starts with a blank line.
					strValidateErrorMessage += Environment.NewLine + "* UserPassword";
					txtPassword.BorderBrush = Brushes.Red;
				}
				else
				{
					strValidateErrorMessage.Replace("* UserPassword", "");
					txtPassword.ClearValue(PasswordBox.BorderBrushProperty);
				}

				if (String.IsNullOrEmpty(strValidateErrorMessage))
					return true;
				else
					MessageBox.Show("Following Fields are mandatory " + Environment.NewLine + Environment.NewLine + strValidateErrorMessage, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
			}
			catch (Exception ex)
			{
                SerilogService.Error("An error occurred", ex);
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
			}

			return false;
		}

		/// <summary>
		/// On success, the signed-in name is written to the main window's element found by the name
		/// sbiUserName, then a new HomePage is navigated to. If that element is missing, the cast
		/// or assignment throws, and the catch shows the error.
		/// </summary>
		private async void btnLogin_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (ValidateLoginFields())
				{
					if (await UserHelper.ValidateUser(cmbUserName.Text, txtPassword.Password, true))
					{
						((ContentControl)Application.Current.MainWindow.FindName("sbiUserName")).Content = "User Login: " + UserHelper.UserName;
						HomePage objHomePage = new HomePage();
						NavigationService.Navigate(objHomePage);
					}
					else
						MessageBox.Show("Invalid User Name or UserPassword. Please enter correct User Name and UserPassword and try again.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
				}
			}
			catch (Exception ex)
			{
                SerilogService.Error("An error occurred", ex);
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			Application.Current.Shutdown();
		}

		/// <summary>
		/// Requires the same field validation and credential check as login before opening the
		/// dialog, and passes it the ID and name that UserHelper holds after validation.
		/// </summary>
		private async void lnkChangePassword_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (ValidateLoginFields())
				{
					if (await UserHelper.ValidateUser(cmbUserName.Text, txtPassword.Password, true))
					{
						ChangeUserPasswordWindow objChangePassword = new ChangeUserPasswordWindow();
						// Setting Owner keeps the modal dialog above the main window; ShowDialog
						// blocks until it closes.
						objChangePassword.Owner = Application.Current.MainWindow;
						objChangePassword.userID = UserHelper.UserID;
						objChangePassword.userName = UserHelper.UserName;
						objChangePassword.ShowDialog();
					}
					else
						MessageBox.Show("Invalid User Name or UserPassword. Please enter correct User Name and UserPassword and try again.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
				}
			}
			catch (Exception ex)
			{
                SerilogService.Error("An error occurred", ex);
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private void lnkForgotPassword_Click(object sender, RoutedEventArgs e)
		{
			// Password recovery needs no validated fields and opens as an owned modal dialog.
			ForgotUserPasswordWindow objForgotPassword = new ForgotUserPasswordWindow();
			objForgotPassword.Owner = Application.Current.MainWindow;
			objForgotPassword.ShowDialog();
		}

		private void btnOnlineSupport_Click(object sender, RoutedEventArgs e)
		{
			OnlineSupportWindow objOnlineSupport = new OnlineSupportWindow();
			objOnlineSupport.Owner = Application.Current.MainWindow;
			objOnlineSupport.ShowDialog();
		}

		private void btnExit_Click(object sender, RoutedEventArgs e)
		{
			// Exit and Cancel both end the whole application, not just this page.
			Application.Current.Shutdown();
		}

		private void lnkChangeServerName_Click(object sender, RoutedEventArgs e)
		{
			// This link is visible only on a Client installation, as set in Page_Loaded.
			ChangeServerNameWindow objChangeServer = new ChangeServerNameWindow();
			objChangeServer.Owner = Application.Current.MainWindow;
			objChangeServer.ShowDialog();
		}
	}
}
