/*
 * Checks three record services against the shared database: contacts, client PC entries and
 * registration details. The contact and client PC tests create rows, check lookups, duplicate
 * detection and updates, then delete what they made. The registration test clears its table, saves
 * one row and reads it back through a static helper that copies the stored values into static
 * properties.
 */
using BrisaRio.Core.Helper;
using BrisaRio.Core.Models.ClientPCDetails;
using BrisaRio.Core.Models.ContactDetails;
using BrisaRio.Core.Models.RegistrationDetails;
using Xunit;

namespace BrisaRio.Tests
{
    [Collection("Database")]
    public class RecordTests
    {
        [Fact]
        public async Task AddsEditsAndDeletesContacts()
        {
            IContactDetailService contactDetailService = new ContactDetailService();
            ContactDetail contact = new ContactDetail { ContactName = "Ravi Kumar", EmailID = "ravi@example.com", MobileNo = "9876543210" };
            var (success, _, insertedID) = await contactDetailService.SaveContactDetail(contact);
            Assert.True(success);
            Guid contactID = insertedID.Value;
            // A second contact is created so the batch delete below is shown to remove more than
            // one row.
            Guid otherID = (await contactDetailService.SaveContactDetail(new ContactDetail { ContactName = "Meena", EmailID = "meena@example.com" })).insertedID.Value;

            // The second argument names an ID to leave out of the check. With Guid.Empty nothing
            // is left out, so the email is found. With the contact's own ID that row is skipped,
            // so an edit can keep its own address.
            Assert.True(await contactDetailService.GetContactExists("ravi@example.com", Guid.Empty));
            Assert.False(await contactDetailService.GetContactExists("ravi@example.com", contactID));

            contact.PhoneNo = "22334455";
            Assert.True((await contactDetailService.UpdateContactDetail(contactID, contact)).success);
            Assert.Equal("22334455", (await contactDetailService.GetContactDetailByID(contactID)).PhoneNo);

            // Both IDs go in one call. The null lookup of the second row and the failed email
            // check on the first show that each listed row is gone.
            Assert.True((await contactDetailService.DeleteContactDetailByIDS(new List<Guid> { contactID, otherID })).success);
            Assert.Null(await contactDetailService.GetContactDetailByID(otherID));
            Assert.False(await contactDetailService.GetContactExists("ravi@example.com", Guid.Empty));
        }

        [Fact]
        public async Task AddsListsAndDeletesClientPCs()
        {
            IClientPCDetailService clientPCDetailService = new ClientPCDetailService();
            var (success, _, insertedID) = await clientPCDetailService.SaveClientPCDetail(
                new ClientPCDetail { ClientPCName = "FRONT-DESK", ClientPCMacID = "00-1A-2B-3C-4D-5E", ClientPCIP = "127.0.0.2" });
            Assert.True(success);

            // Assert.Single finds the saved row by comparing it with the nullable ID from the
            // save, and requires exactly one match.
            ClientPCDetail saved = Assert.Single(await clientPCDetailService.GetClientPCDetails(), c => c.ClientPCDetailID == insertedID);
            Assert.Equal("FRONT-DESK", saved.ClientPCName);
            // The saved object never set an entry date, so a non-null value here is filled in
            // along the save path.
            Assert.NotNull(saved.EntryDate);

            Assert.True((await clientPCDetailService.DeleteClientPCDetail(insertedID.Value)).success);
            // A repeated delete of the same ID must report failure.
            Assert.False((await clientPCDetailService.DeleteClientPCDetail(insertedID.Value)).success);
        }

        [Fact]
        public async Task SavesRegistrationDetailsAndReadsThemBack()
        {
            IRegistrationDetailService registrationDetailService = new RegistrationDetailService();
            // Every registration row is removed first, so the helper can only read back the row
            // saved below.
            await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", "Delete from registration_details");
            var (success, _, _) = await registrationDetailService.SaveRegistrationDetails(new RegistrationDetail
            {
                RegistrationType = "Demo", UserName = "CUST-001", Password = "crm-secret", FirstName = "Asha", CompanyName = "Rao and Co",
                StateID = 19, City = "Pune", MobileNo = "9876543210", EmailID = "asha@example.com", RegistrationDate = new DateTime(2026, 12, 1), ClientStatus = "Active"
            });
            Assert.True(success);

            // This must run after the save, because it loads the static properties that the
            // following asserts read.
            await RegistrationHelper.SetRegistrationValues();
            Assert.Equal("Demo", RegistrationHelper.RegistrationType);
            Assert.Equal("CUST-001", RegistrationHelper.UserName);
            Assert.Equal("crm-secret", RegistrationHelper.Password);
            Assert.Equal("Pune", RegistrationHelper.City);
            Assert.Equal(new DateTime(2026, 12, 1), RegistrationHelper.RegistrationDate);
        }
    }
}
