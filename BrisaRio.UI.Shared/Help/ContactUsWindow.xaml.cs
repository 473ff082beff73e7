/*
 * Code-behind for a help window that displays its XAML content and closes when its button is
 * pressed.
 */
using System.Windows;

namespace BrisaRio.UI.Shared.Help
{
    public partial class ContactUsWindow : Window
    {
        public ContactUsWindow()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
