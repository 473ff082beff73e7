/*
 * Code-behind for a help window that only shows its XAML content and closes from its button.
 */
using System.Windows;

namespace BrisaRio.UI.Shared.Help
{
    public partial class BankDetailsWindow : Window
    {
        public BankDetailsWindow()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
