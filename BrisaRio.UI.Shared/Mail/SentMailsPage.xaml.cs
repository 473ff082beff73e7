/*
 * Lists sent mails in a grid and lets the user delete or forward one. On load, the header and body
 * are disabled behind a progress overlay while LoadSentMails fetches the collection, binds its
 * default view as the grid's DataContext and numbers the rows. Forwarding loads the full record by
 * ID, pre-fills a new ComposeMailPage and navigates to it in the same navigation service. Deleting
 * confirms, removes the record, then reloads, which renumbers the rows.
 */
using MahApps.Metro.Controls;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BrisaRio.Core.Models.SentMails;

namespace BrisaRio.UI.Shared.Mail
{
    /// <summary>
    /// Interaction logic for SentMailsPage.xaml
    /// </summary>
    public partial class SentMailsPage : Page
    {
        /// <summary>
        /// Public and replaced on each load, so a reference taken earlier keeps the old list.
        /// </summary>
        public ObservableCollection<SentMail> lsSentMails = null;
        /// <summary>
        /// Default view of lsSentMails; SetSerialNo enumerates it, so numbers follow the view's
        /// order.
        /// </summary>
        private ICollectionView cvSentMails = null;
        private readonly ISentMailService sentMailService = new SentMailService();

        public SentMailsPage()
        {
            InitializeComponent();
        }

        # region Events

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ShowProgress();

                // The overlay stays up for the whole fetch and is hidden on both the success and
                // the failure path.
                await LoadSentMails();

                this.HideProgress();
            }
            catch (Exception ex)
            {
                this.HideProgress();
                // Hiding here as well keeps a failed load from leaving the page disabled.
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async Task LoadSentMails()
        {
            try
            {
                lsSentMails = await sentMailService.GetSentMails();
                cvSentMails = CollectionViewSource.GetDefaultView(lsSentMails);
                dgSentMails.DataContext = cvSentMails;
                // Numbering follows binding, so four mails get SrNo 1 to 4 in view order.
                SetSerialNo();
            }
            catch (Exception)
            {
                // A bare throw keeps the stack for Page_Loaded's message.
                throw;
            }
        }

        /// <summary>
        /// Counts from 1 and skips null entries without using up a number, so [A, null, B] gives 1
        /// and 2.
        /// </summary>
        private void SetSerialNo()
        {
            try
            {
                if (cvSentMails != null)
                {
                    int intSrNo = 1;
                    foreach (SentMail sentMail in cvSentMails)
                    {
                        if (sentMail != null)
                        {
                            sentMail.SrNo = intSrNo++;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the previous page in the hosting frame's journal.
            this.NavigationService.GoBack();
        }

        # endregion Events

        #region Methods

        /// <summary>
        /// Turns off input to the header and body and shows the overlay while an await is pending.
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
            // Hidden keeps the overlay's layout space, unlike Collapsed.
            gridProgress.Visibility = Visibility.Hidden;
        }

        private async void btnForward_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checked before the cast, so forwarding goes ahead only with a selected row.
                if (dgSentMails.SelectedItem == null)
                {
                    MessageBox.Show("Please select Mail from the list and try again.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                SentMail? selectedSentMail = (SentMail?)dgSentMails.SelectedItem;
                Guid sendMailID = Guid.Empty;
                sendMailID = selectedSentMail.SentMailID;

                // The fields start empty, so if GetSentMailByID returns null the compose page
                // still opens, with blank fields.
                string toEmailID = string.Empty;
                string subject = string.Empty;
                string header = string.Empty;
                string messageBody = string.Empty;
                string footer = string.Empty;
                string attachments = string.Empty;

                // The fields below come from this fetched record, not from the grid row.
                SentMail? sentMail = await sentMailService.GetSentMailByID(sendMailID);

                if (sentMail != null)
                {
                    toEmailID = sentMail.EmailID;
                    subject = sentMail.MailSubject;
                    header = sentMail.MailHeader;
                    messageBody = sentMail.MailBody;
                    footer = sentMail.MailFooter;
                    attachments = sentMail.MailAttachments;
                }

                ComposeMailPage composeMailPage = new ComposeMailPage();
                composeMailPage.cmbEmailID.Text = toEmailID;
                composeMailPage.txtMailSubject.Text = subject;
                composeMailPage.txtMailHeader.Text = header;
                composeMailPage.txtMailBody.Text = messageBody;

                // The stored attachment value is passed as one string; how it is split is up to
                // AttachFile.
                composeMailPage.AttachFile(attachments);

                // Navigation happens within this page's navigation service, so going back from the
                // compose page returns to this list.
                this.NavigationService.Navigate(composeMailPage);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to forward mail." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // With no selection, the user gets a warning and no confirmation prompt.
            if (dgSentMails.SelectedItem != null)
            {
                if (MessageBox.Show("Are you sure you want to delete.", "TorvaDor GST", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    try
                    {
                        SentMail? selectedSentMail = (SentMail?)dgSentMails.SelectedItem;
                        Guid sentMailID = selectedSentMail.SentMailID;

                        await sentMailService.DeleteSentMail(sentMailID);
                        // Reloading after the delete replaces the grid's items and renumbers the
                        // remaining rows.
                        await LoadSentMails();
                    }
                    catch (Exception ex)
                    {
                        // This catch covers only the delete and the reload; declining the prompt
                        // does nothing.
                        MessageBox.Show("Unable to Delete." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            else
            {
                MessageBox.Show("Please select name from the list and try again.", "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        # endregion Methods
    }
}
