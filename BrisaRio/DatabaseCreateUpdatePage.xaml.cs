/*
 * Brings the local PostgreSQL database into existence and up to date when this page loads, then
 * sends the user to the login or home page. Page_Loaded runs CreateDatabase first and
 * UpdateDatabase only if it returned true; UpdateDatabase calls IsDatabaseUpdated to decide
 * whether the update procedure is needed. On a client install it also reads the licensed machine
 * id from the database and records this PC once. It then loads the shared master tables, licence,
 * registration and option values that the later navigation depends on. Any exception ends in a
 * logged error, a message box and application shutdown.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using BrisaRio.Core.Helper;
using BrisaRio.Core.Models.ClientPCDetails;
using BrisaRio.Core.Models.Users;
using BrisaRio.UI.Shared.Help;

namespace BrisaRio
{
    public partial class DatabaseCreateUpdatePage : Page
    {
        /// <summary>
        /// Used only when no login page is shown, to look up the user id of "admin" for the
        /// automatic sign-in.
        /// </summary>
        private readonly IUserService userService = new UserService();
        public DatabaseCreateUpdatePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The handler is async void, so every failure must be caught here; the catch block logs
        /// it, shows the message and shuts the application down instead of leaving a half-loaded
        /// page.
        /// </summary>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isContinue = await CreateDatabase();
                if (isContinue == true)
                {
                    // Runs only after creation succeeded, so a client that found no database never
                    // attempts an update.
                    isContinue = await UpdateDatabase();
                }
                if (isContinue == true)
                {
                    // For Client machine set machine id as per licence stored in database
                    if (AppSettings.InstallationType == "Client")
                    {
                        string sqlText = string.Empty;
                        sqlText = @"
                                SELECT 
                                    pgp_sym_decrypt(machine_id::bytea, 'LICENSE_ENCRYPTION_KEY')::text 
                                    AS machine_id
                                FROM licenses
                                WHERE machine_id IS NOT NULL
                                LIMIT 1;";
                        // Decrypts the first stored non-null machine_id with pgcrypto and the key
                        // literal in the query; with no licence row the scalar is null and
                        // Convert.ToString yields an empty string.
                        LicenseDetails.MachineID = Convert.ToString(await PGSQLDataAccess.SQLExecuteScalarAsync("BrisaRio", sqlText));

                        // Record this Client PC once, for Manage Client PCs
                        IClientPCDetailService clientPCDetailService = new ClientPCDetailService();
                        var clientPCDetails = await clientPCDetailService.GetClientPCDetails();
                        // A null list counts as empty, so the PC is saved; a PC whose name is
                        // already present is skipped, which keeps one row per machine name.
                        if (clientPCDetails == null || !clientPCDetails.Any(x => x.ClientPCName == Environment.MachineName))
                        {
                            // Takes the first interface that is up and not loopback, and the first
                            // IPv4 address of the host; when either is missing its field is saved
                            // as an empty string.
                            NetworkInterface networkInterface = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(x => x.OperationalStatus == OperationalStatus.Up && x.NetworkInterfaceType != NetworkInterfaceType.Loopback);
                            IPAddress ipAddress = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(x => x.AddressFamily == AddressFamily.InterNetwork);
                            await clientPCDetailService.SaveClientPCDetail(new ClientPCDetail
                            {
                                ClientPCName = Environment.MachineName,
                                ClientPCMacID = networkInterface != null ? networkInterface.GetPhysicalAddress().ToString() : string.Empty,
                                ClientPCIP = ipAddress != null ? ipAddress.ToString() : string.Empty
                            });
                        }
                    }

                    // These loads must finish before navigating, because the login and home pages
                    // read the values they set.
                    await TorvaDorMasterTables.SetMasterTables();
                    await LicenseDetails.LoadProductsLicense();
                    await RegistrationHelper.SetRegistrationValues();
                    await OptionsHelper.SetOptions();

                    // Always use Login Page for Virtual Server/VPN Connection to Database
                    if (AppSettings.DatabaseConnectionType != null && AppSettings.DatabaseConnectionType.Equals("Virtual Server/VPN"))
                    {
                        OptionsHelper.LoginSystem = true;
                    }

                    if (OptionsHelper.LoginSystem == true)
                    {
                        LoginPage loginPage = new LoginPage();
                        NavigationService.Navigate(loginPage);
                    }
                    else
                    {
                        // Without a login system the session is signed in automatically as the
                        // "admin" user.
                        await UserHelper.SetUserInfo(await userService.GetUserIDByUserName("admin"));
                        // Looks up a named element on the main window; if it is missing or not a
                        // ContentControl, the next lines throw and the outer catch shuts the
                        // application down.
                        ContentControl tbUserName = (ContentControl)System.Windows.Application.Current.MainWindow.FindName("sbiUserName");
                        tbUserName.Content = "User Login: " + UserHelper.UserName;

                        #region Open Server/Client Side Home Form
                        if (AppSettings.InstallationType == "Server")
                        {
                            await RegistrationHelper.SetRegistrationValues();
                            HomePage homePage = new HomePage();
                            NavigationService.Navigate(homePage);
                        }
                        if (AppSettings.InstallationType == "Client")
                        {
                            await RegistrationHelper.SetRegistrationValues();
                            HomePage homePage = new HomePage();
                            NavigationService.Navigate(homePage);
                        }
                        #endregion Open Server/Client Side Home Form
                    }
                }
                else
                {
                    // Reached when CreateDatabase or UpdateDatabase returned false; on a client
                    // this swaps the progress area for the note label.
                    if (AppSettings.InstallationType == "Client")
                    {
                        gridDatabaseCreateUpdateBody.Visibility = Visibility.Hidden;
                        lblNote.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
                SerilogService.Error("An error occurred", ex);
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
                System.Windows.Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Returns true when the database already exists or a server has just created it, and false
        /// when a client finds no database.
        /// </summary>
        private async Task<bool> CreateDatabase()
        {
            bool isContinue = false;
            try
            {
                if (await DatabaseFunctions.IsDatabaseExists("BrisaRio") == false)
                {
                    if (AppSettings.InstallationType == "Server")
                    {                        
                        string sqlCommand = string.Empty;

                        // The tablespace is created first because the CREATE DATABASE below places
                        // the database in it.
                        if (await DatabaseFunctions.IsPGSQLTableSpaceExists("BrisaRioTS") == false)
                        {
                            string tableSpacePath = AppContext.BaseDirectory + "Databases";
                            if (!Directory.Exists(tableSpacePath))
                            {
                                Directory.CreateDirectory(tableSpacePath);
                            }
                            // The path goes into an E'' literal, where backslashes are escapes and
                            // single quotes end the string; for example C:\App\Databases becomes
                            // C:\\App\\Databases.
                            tableSpacePath = tableSpacePath.Replace("\\", "\\\\").Replace("'", "''");
                            sqlCommand = @"
                           CREATE TABLESPACE ""BrisaRioTS""
                            OWNER ""postgres""
                            LOCATION E'" + tableSpacePath + @"';";
                            // Tablespace and database creation run against the "postgres"
                            // maintenance database, since the target database does not exist yet.
                            await PGSQLDataAccess.SQLExecuteNonQueryAsync("postgres", sqlCommand);
                        }

                        lblDatabaseUpdaterStatus.Text = "Creating database BrisaRio";
                        sqlCommand = @"
                                CREATE DATABASE ""BrisaRio""
                                WITH
                                    OWNER = postgres
                                    ENCODING = 'UTF8'
                                    TABLESPACE = ""BrisaRioTS""
                                    LC_COLLATE = 'English_India'
                                    LC_CTYPE = 'English_India'
                                    TEMPLATE = template0;";
                        await PGSQLDataAccess.SQLExecuteNonQueryAsync("postgres", sqlCommand);

                        // The extensions are installed inside the new database before the
                        // table-creation procedure runs in it.
                        sqlCommand = @"CREATE EXTENSION IF NOT EXISTS ""pgcrypto"" WITH SCHEMA public;
                                  CREATE EXTENSION IF NOT EXISTS ""uuid-ossp"" WITH SCHEMA public;";
                        await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", sqlCommand);

                        // Loads the embedded SQL resource from this assembly and runs the named
                        // procedure in the new database.
                        await DatabaseFunctions.ExecuteStoredProcedurePG("BrisaRio.Scripts.SQL.StoredProcedures.sp_CreateBrisaRioTables.sql", Assembly.GetExecutingAssembly(), "sp_create_torvador_pro_tables", "BrisaRio");
                        isContinue = true;
                    }
                    else if (AppSettings.InstallationType == "Client")
                    {
                        // A client cannot create the database; the server install must do it
                        // first.
                        MessageBox.Show("Server PC software not updated. Please first open and update software in Server PC and try again.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
                        System.Windows.Application.Current.Shutdown();
                        isContinue = false;
                    }
                }
                else
                {
                    isContinue = true;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return isContinue;
        }

        /// <summary>
        /// Converts the dotted latest version to an integer by removing the dots and compares it
        /// with the stored version; for example "2.0.5" becomes 205, so a stored 204 returns false.
        /// Any exception, including a version string that does not parse after removing dots, also
        /// returns false, so the update procedure is then run.
        /// </summary>
        private async Task<bool> IsDatabaseUpdated(string databaseName)
        {
            bool result = false;
            try
            {
                if (await BrisaRioFunctions.GetDatabaseVersion(databaseName) < Convert.ToInt32(BrisaRioFunctions.LatestBrisaRioDBVersion.Replace(".", "")))
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Runs the embedded update procedure only when the version check says the schema is
        /// behind; either way it returns true, and failures from the procedure reach Page_Loaded's
        /// catch.
        /// </summary>
        private async Task<bool> UpdateDatabase()
        {
            bool result = false;
            try
            {

                if (await IsDatabaseUpdated("BrisaRio") == false)
                {
                    lblDatabaseUpdaterStatus.Text = "Updating database BrisaRio";
                    await DatabaseFunctions.ExecuteStoredProcedurePG("BrisaRio.Scripts.SQL.StoredProcedures.sp_UpdateBrisaRioTables.sql", Assembly.GetExecutingAssembly(), "sp_update_torvador_pro_tables", "BrisaRio");
                    result = true;
                }
                else
                {
                    result = true;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }

        /// <summary>
        /// Only informs the user; the page is not closed and the running load continues.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("You cannot close application while database update in process." + Environment.NewLine + "Error is: ", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// The dialog is owned by the main window, so it stays on top of it and blocks it until
        /// closed.
        /// </summary>
        private void btnOnlineSupport_Click(object sender, RoutedEventArgs e)
        {
            Window wndOnlineSupport = new OnlineSupportWindow();
            wndOnlineSupport.Owner = System.Windows.Application.Current.MainWindow;
            wndOnlineSupport.ShowDialog();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }
    }
}
