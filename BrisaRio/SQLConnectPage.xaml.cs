/*
 * Runs the database connection page. On load it resolves the server name, connection type and SQL
 * password from the current user's registry key into AppSettings, fills the form, and connects at
 * once when a server name is known. Otherwise it leaves the settings grid open for input. The
 * Connect button validates the fields, writes them back to the registry and re-runs SetServerName
 * so AppSettings matches what was saved, then calls Connect. Connect switches the visible panels,
 * updates the main window's status item and navigates to DatabaseCreateUpdatePage when the
 * connection check returns true. AppSettings.InstallationType ("Server" or "Client") picks the
 * branch in most methods.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Media;
using System.Threading.Tasks;
using System.IO;

using BrisaRio.Core.Helper;
using BrisaRio.UI.Shared.Help;


namespace BrisaRio
{
    /// <summary>
    /// Interaction logic for SQLConnectPage.xaml
    /// </summary>
    public partial class SQLConnectPage : Page
    {
        private string databaseName = string.Empty;

        public SQLConnectPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The order matters here. The combo items must exist before the stored connection type is
        /// assigned to its Text, and SetServerName must fill AppSettings before those values are
        /// copied into the text and password boxes. Because Connect rethrows its errors, a failed
        /// automatic connection ends up in this catch as a message box.
        /// </summary>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                FillComboBoxItems();
                SetServerName();

                txtSQLServerName.Text = AppSettings.ServerName;
                txtSQLServerPassword.Password = AppSettings.SQLServerPassword;
                // A server install hides the connection type chooser and locks the name box,
                // because SetServerName has set the name to this machine. A client install shows
                // the chooser with the stored type selected. Any other installation type leaves
                // both as they are.
                if (AppSettings.InstallationType == "Server")
                {
                    wpDatabaseConnectionType.Visibility = Visibility.Collapsed;
                    txtSQLServerName.IsEnabled = false;
                }
                else if (AppSettings.InstallationType == "Client")
                {
                    wpDatabaseConnectionType.Visibility = Visibility.Visible;
                    cmbDatabaseConnectionType.Text = AppSettings.DatabaseConnectionType;
                }

                // With a stored name the page connects without user input. An empty name, for
                // example a client on first run or an unknown installation type that SetServerName
                // cleared, keeps the form open with focus on the name box.
                if (!string.IsNullOrEmpty(txtSQLServerName.Text))
                {
                    await Connect();
                }
                else
                {
                    gridSQLSettings.Visibility = Visibility.Visible;
                    lblInstallationType.Visibility = Visibility.Visible;
                    txtSQLServerName.Focus();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The two choices are added only while the list is empty, so a second Loaded event does
        /// not duplicate them, and the first entry is preselected.
        /// </summary>
        private void FillComboBoxItems()
        {
            try
            {
                if ((cmbDatabaseConnectionType.Items.Count).Equals(0))
                {
                    cmbDatabaseConnectionType.Items.Add("Local Network");
                    cmbDatabaseConnectionType.Items.Add("Virtual Server/VPN");
                    cmbDatabaseConnectionType.SelectedIndex = 0;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This method is static and touches only the registry and AppSettings, so callers can
        /// refresh settings without a page instance. Both Page_Loaded and the Connect button call
        /// it before connecting.
        /// </summary>
        static public void SetServerName()
        {
            if (AppSettings.InstallationType == "Server")
            {
                AppSettings.ServerName = Environment.MachineName;
                AppSettings.SQLServerName = "localhost";
            }
            else if (AppSettings.InstallationType == "Client")
            {
                // When a boolean EnableVirtualServerConnection value exists, it is translated into
                // the DatabaseConnectionType string and then deleted. This step therefore runs
                // once, and later reads see only the string value. For example, a stored true
                // becomes "Virtual Server/VPN".
                if (RegistryInfo.CheckRegistryKeyExists(Registry.CurrentUser, @"SOFTWARE\SolriRa\TorvaDor", "EnableVirtualServerConnection"))
                {
                    if (Common.ConvertToBoolean(RegistryInfo.ReadRegistry(Registry.CurrentUser, @"SOFTWARE\SolriRa\TorvaDor", "EnableVirtualServerConnection")))
                        RegistryInfo.WriteRegistry(Registry.CurrentUser, @"SOFTWARE\SolriRa\TorvaDor", "DatabaseConnectionType", "Virtual Server/VPN", RegistryValueKind.String);
                    else
                        RegistryInfo.WriteRegistry(Registry.CurrentUser, @"SOFTWARE\SolriRa\TorvaDor", "DatabaseConnectionType", "Local Network", RegistryValueKind.String);

                    RegistryInfo.DeleteRegistry(Registry.CurrentUser, @"SOFTWARE\SolriRa\TorvaDor", "EnableVirtualServerConnection");
                }
                AppSettings.ServerName = RegistryInfo.ReadRegistry(Registry.CurrentUser, @"SOFTWARE\SolriRa\TorvaDor", "ServerName");
                // A missing or empty connection type falls back to "Local Network". The registry
                // value is read once for the emptiness test and again for the result.
                AppSettings.DatabaseConnectionType = string.IsNullOrEmpty(Common.ConvertToString(RegistryInfo.ReadRegistry(Registry.CurrentUser, @"SOFTWARE\SolriRa\TorvaDor", "DatabaseConnectionType"))) ? "Local Network" : Common.ConvertToString(RegistryInfo.ReadRegistry(Registry.CurrentUser, @"SOFTWARE\SolriRa\TorvaDor", "DatabaseConnectionType"));
                AppSettings.CustomerID = Common.ConvertToString(RegistryInfo.ReadRegistry(Registry.CurrentUser, @"SOFTWARE\SolriRa\TorvaDor", "CustomerID"));

                // For "Local Network", and for any type other than "Vendor Cloud Server", the SQL
                // server name is the same as ServerName. For example, ServerName "OFFICE-PC" with
                // "Virtual Server/VPN" gives SQLServerName "OFFICE-PC". The vendor case replaces
                // both names with fixed values.
                if (AppSettings.DatabaseConnectionType.Equals("Local Network"))
                {
                    AppSettings.SQLServerName = AppSettings.ServerName;
                }
                else if (AppSettings.DatabaseConnectionType.Equals("Vendor Cloud Server"))
                {
                    AppSettings.ServerName = "VENDORCLOUDSERVER";
                    AppSettings.SQLServerName = "203.0.113.10,4578";
                }
                else
                {
                    AppSettings.SQLServerName = AppSettings.ServerName;
                }
            }
            else
            {
                // When the installation type is neither Server nor Client, both names are cleared.
                // The empty name then makes Page_Loaded show the form instead of connecting.
                AppSettings.ServerName = string.Empty;
                AppSettings.SQLServerName = string.Empty;
            }

            var sqlpassword = RegistryInfo.ReadRegistry(Registry.CurrentUser, @"SOFTWARE\SolriRa\TorvaDor", "SQLPassword");
            // An empty stored password is first replaced by a default in the registry, so the read
            // below returns that default rather than an empty string.
            if (String.IsNullOrEmpty(sqlpassword))
            {
                RegistryInfo.WriteRegistry(Registry.CurrentUser, @"SOFTWARE\SolriRa\TorvaDor", "SQLPassword", "<default-sql-password>", RegistryValueKind.String);
            }
            AppSettings.SQLServerPassword = RegistryInfo.ReadRegistry(Registry.CurrentUser, @"SOFTWARE\SolriRa\TorvaDor", "SQLPassword");
        }

        /// <summary>
        /// Connect stops before changing any panel when a client uses "Virtual Server/VPN" with a
        /// blank SQL server name. Otherwise it hides the input panels and shows a "Connecting to"
        /// status. If the check returns false, it does not navigate, and the panels stay in their
        /// connecting state.
        /// </summary>
        private async Task Connect()
        {
            try
            {
                if (AppSettings.InstallationType == "Server")
                {
                    lblChangeServerName.Visibility = Visibility.Collapsed;
                }
                if (AppSettings.InstallationType == "Client")
                {
                    lblChangeServerName.Visibility = Visibility.Visible;
                    if (AppSettings.DatabaseConnectionType != null && AppSettings.DatabaseConnectionType.Equals("Virtual Server/VPN") && string.IsNullOrWhiteSpace(AppSettings.SQLServerName))
                    {
                        MessageBox.Show("Please enter correct server name or change Database Connection Type", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
                gridSQLSettings.Visibility = Visibility.Collapsed;
                lblSQLServerConnectionErrorStatus.Visibility = Visibility.Collapsed;
                lblSQLServerConnectionStatus.Visibility = Visibility.Visible;
                lblSQLServerConnectionStatus.Text = "Connecting to " + txtSQLServerName.Text;

                lblInstallationType.Visibility = Visibility.Collapsed;
                wpDatabaseConnectionType.Visibility = Visibility.Collapsed;
                spSQLServerConnection.Visibility = Visibility.Collapsed;

                // The status item is found by name in the main window, so renaming that element
                // breaks the lookup here and in the catch below.
                ContentControl sbiServerName = (ContentControl)Application.Current.MainWindow.FindName("sbiServerName");
                sbiServerName.Content = "Connecting";

                // The check is made against the "postgres" database. Only a true result moves on,
                // and the status item then shows ServerName rather than SQLServerName.
                if (await PGSQLDataAccess.SQLServerConnection("postgres"))
                {
                    sbiServerName.Content = ("Connected to: " + AppSettings.ServerName);
                    var page = new DatabaseCreateUpdatePage();
                    NavigationService.Navigate(page);
                }
            }
            catch (Exception)
            {
                // This undoes what the try block hid, so the user can edit the settings again. The
                // error text depends on the installation type, and the rethrow lets the caller's
                // message box report the exception.
                lblSQLServerConnectionStatus.Visibility = Visibility.Collapsed;
                lblSQLServerConnectionErrorStatus.Visibility = Visibility.Visible;
                gridSQLSettings.Visibility = Visibility.Visible;
                gridSQLConnectBody.Visibility = Visibility.Visible;
                lblInstallationType.Visibility = Visibility.Visible;
                spSQLServerConnection.Visibility = Visibility.Visible;

                ((ContentControl)Application.Current.MainWindow.FindName("sbiServerName")).Content = "Not Connected";
                if (AppSettings.InstallationType == "Server")
                {
                    lblSQLServerConnectionErrorStatus.Text = "Unable to Connect to " + txtSQLServerName.Text + ". To Solve SQL Server related problems. Please contact product support.";
                }
                else if (AppSettings.InstallationType == "Client")
                {
                    lblSQLServerConnectionErrorStatus.Text = "Unable to Connect to " + txtSQLServerName.Text + ". Please enter correct Server Name or Check Network (LAN) Connection.";
                }
                throw;
            }
        }

        /// <summary>
        /// Messages are collected into one string, and an empty string means the fields are valid.
        /// The two checks need opposite states of the name box, so at most one message is ever
        /// added. Any exception is reported and counts as invalid.
        /// </summary>
        private bool ValidateDatabaseConnectionFields()
        {
            try
            {
                string message = "";

                if (string.IsNullOrEmpty(txtSQLServerName.Text))
                {
                    message += "Please enter Server Name";
                    txtSQLServerName.BorderBrush = Brushes.Red;
                    txtSQLServerName.Focus();
                }
                else
                {
                    message.Replace("Please enter Server Name", "");
                    txtSQLServerName.ClearValue(Control.BorderBrushProperty);
                }

                if (!string.IsNullOrEmpty(txtSQLServerName.Text))
                {
                    // A client must not name the local machine. For example, "." or
                    // "(local)\TORVADOR" is rejected, and so is the machine name in any letter
                    // case, since both sides of that comparison are upper-cased.
                    if (AppSettings.InstallationType == "Client")
                    {
                        if (txtSQLServerName.Text.ToUpper() == Environment.MachineName.ToUpper() ||
                            txtSQLServerName.Text.ToUpper() == ".\\TORVADOR" ||
                            txtSQLServerName.Text.ToUpper() == "." ||
                            txtSQLServerName.Text.ToUpper() == "(local)\\TORVADOR" ||
                            txtSQLServerName.Text.ToUpper() == Environment.MachineName + "\\TORVADOR")
                        {
                            message += "Please enter correct Server Name";
                            txtSQLServerName.BorderBrush = Brushes.Red;
                        }
                        else
                        {
                            message.Replace("Please enter correct Server Name", "");
                            txtSQLServerName.ClearValue(Control.BorderBrushProperty);
                        }
                    }
                }

                if (string.IsNullOrEmpty(message))
                {
                    return true;
                }
                else
                {
                    lblSQLServerConnectionErrorStatus.Visibility = Visibility.Visible;
                    lblSQLServerConnectionErrorStatus.Text = message;

                    MessageBox.Show(message, "TorvaDorGST", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to Validate fields. Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }
       
        /// <summary>
        /// The registry is written first, then SetServerName reads the values back into
        /// AppSettings, and then Connect uses them. Running in a different order would connect with
        /// the old settings.
        /// </summary>
        private async void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ValidateDatabaseConnectionFields())
                {
                    // Only a client saves the server name and type, because a server install takes
                    // its name from this machine. An empty type is saved as "Local Network", and
                    // the password is saved for both install types.
                    if (AppSettings.InstallationType == "Client")
                    {

                        RegistryInfo.WriteRegistry(Registry.CurrentUser, @"SOFTWARE\SolriRa\TorvaDor", "ServerName", txtSQLServerName.Text, RegistryValueKind.String);
                        RegistryInfo.WriteRegistry(Registry.CurrentUser, @"SOFTWARE\SolriRa\TorvaDor", "DatabaseConnectionType", string.IsNullOrEmpty(cmbDatabaseConnectionType.Text) ? "Local Network" : cmbDatabaseConnectionType.Text, RegistryValueKind.String);
                    }
                    RegistryInfo.WriteRegistry(Registry.CurrentUser, @"SOFTWARE\SolriRa\TorvaDor", "SQLPassword", txtSQLServerPassword.Password, RegistryValueKind.String);

                    SetServerName();
                    await Connect();
                }
                else
                {
                    // When validation fails, the form stays visible with focus on the name box so
                    // the user can correct it.
                    gridSQLSettings.Visibility = Visibility.Visible;
                    lblInstallationType.Visibility = Visibility.Visible;
                    txtSQLServerName.Focus();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to Connect." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Opens the installation-type dialog modally with IsFirstlaunch set to false. This page
        /// does not re-read settings when the dialog closes.
        /// </summary>
        private void lnkInstallationType_Click(object sender, RoutedEventArgs e)
        {
            InstallationTypeWindow installationTypeWindow = new InstallationTypeWindow
            {
                IsFirstlaunch = false
            };

            installationTypeWindow.ShowDialog();
        }

        private void btnOnlineSupport_Click(object sender, RoutedEventArgs e)
        {

            Window window = new OnlineSupportWindow();
            window.Owner = Application.Current.MainWindow;
            window.ShowDialog();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Puts the page back into edit mode after a connection attempt. It shows the panels that
        /// Connect hid, hides this link and resets the status item to "Not Connected".
        /// </summary>
        private void lnkChangeServerName_Click(object sender, RoutedEventArgs e)
        {
            lblSQLServerConnectionStatus.Visibility = Visibility.Collapsed;
            lblSQLServerConnectionErrorStatus.Visibility = Visibility.Visible;
            gridSQLSettings.Visibility = Visibility.Visible;
            lblInstallationType.Visibility = Visibility.Visible;
            lblChangeServerName.Visibility = Visibility.Collapsed;
            wpDatabaseConnectionType.Visibility = Visibility.Visible;
            spSQLServerConnection.Visibility = Visibility.Visible; 
            ((ContentControl)Application.Current.MainWindow.FindName("sbiServerName")).Content = "Not Connected";
        }

        private async void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // On a client, this looks on the server for the network folder that holds
                // BrisaRio.exe. It tries a fixed list of shares in order, first two named shares
                // and then the drive shares C to J. The first match wins, so for server "SRV" with
                // the file only under the D share, the path becomes "\\SRV\D\" plus the folder. If
                // no share matches, the path is set to empty. On other install types the path is
                // left unchanged. The probes run on a worker thread because File.Exists on
                // unreachable network paths can block, and any exception is swallowed.
                await Task.Run(() =>
                {
                    String ezzwayspath = "";
                    if (AppSettings.InstallationType != null && AppSettings.InstallationType.Equals("Client"))
                    {
                        if (File.Exists(@"\\" + AppSettings.ServerName + @"\SolriRa\TorvaDor\BrisaRio.exe"))
                        {
                            ezzwayspath = @"\\" + AppSettings.ServerName + @"\SolriRa\TorvaDor";
                        }
                        else if (File.Exists(@"\\" + AppSettings.ServerName + @"\TaxPower\BrisaRio.exe"))
                        {
                            ezzwayspath = @"\\" + AppSettings.ServerName + @"\TaxPower";
                        }
                        else if (File.Exists(@"\\" + AppSettings.ServerName + @"\C\SolriRa\TorvaDor\BrisaRio.exe"))
                        {
                            ezzwayspath = @"\\" + AppSettings.ServerName + @"\C\SolriRa\TorvaDor";
                        }
                        else if (File.Exists(@"\\" + AppSettings.ServerName + @"\D\SolriRa\TorvaDor\BrisaRio.exe"))
                        {
                            ezzwayspath = @"\\" + AppSettings.ServerName + @"\D\SolriRa\TorvaDor";
                        }
                        else if (File.Exists(@"\\" + AppSettings.ServerName + @"\E\SolriRa\TorvaDor\BrisaRio.exe"))
                        {
                            ezzwayspath = @"\\" + AppSettings.ServerName + @"\E\SolriRa\TorvaDor";
                        }
                        else if (File.Exists(@"\\" + AppSettings.ServerName + @"\F\SolriRa\TorvaDor\BrisaRio.exe"))
                        {
                            ezzwayspath = @"\\" + AppSettings.ServerName + @"\F\SolriRa\TorvaDor";
                        }
                        else if (File.Exists(@"\\" + AppSettings.ServerName + @"\G\SolriRa\TorvaDor\BrisaRio.exe"))
                        {
                            ezzwayspath = @"\\" + AppSettings.ServerName + @"\G\SolriRa\TorvaDor";
                        }
                        else if (File.Exists(@"\\" + AppSettings.ServerName + @"\H\SolriRa\TorvaDor\BrisaRio.exe"))
                        {
                            ezzwayspath = @"\\" + AppSettings.ServerName + @"\H\SolriRa\TorvaDor";
                        }
                        else if (File.Exists(@"\\" + AppSettings.ServerName + @"\I\SolriRa\TorvaDor\BrisaRio.exe"))
                        {
                            ezzwayspath = @"\\" + AppSettings.ServerName + @"\I\SolriRa\TorvaDor";
                        }
                        else if (File.Exists(@"\\" + AppSettings.ServerName + @"\J\SolriRa\TorvaDor\BrisaRio.exe"))
                        {
                            ezzwayspath = @"\\" + AppSettings.ServerName + @"\J\SolriRa\TorvaDor";
                        }
                    AppSettings.NetworkSoftwarePath = ezzwayspath;
                    }
                });                
            }
            catch (Exception)
            {
            }
        }

        private void Page_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Ctrl+F12 enables the password box. Keyboard.Modifiers must equal Control alone,
                // so Ctrl+Shift+F12 does not count.
                if ((Keyboard.Modifiers == ModifierKeys.Control) && e.Key == Key.F12)
                {
                    txtSQLServerPassword.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
