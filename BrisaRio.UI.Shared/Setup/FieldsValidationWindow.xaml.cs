/*
 * Lists the fields a form refused in a grid. The caller fills dtErrorReport before the window
 * loads, and Window_Loaded binds that table's default view to the grid.
 */
using System.Data;
using System.Windows;

namespace BrisaRio.UI.Shared.Setup
{
    /// <summary>
    /// Shows the fields a form refused (columns ErrorDescription, ErrorType).
    /// </summary>
    public partial class FieldsValidationWindow : Window
    {
        public DataTable dtErrorReport = null;

        public FieldsValidationWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A null table leaves the grid empty instead of throwing.
            dgErrorReport.DataContext = dtErrorReport?.DefaultView;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
