/*
 * Edits the SAP account numbers of an account through two parallel lists: Account.SAPAccounts,
 * which holds the numbers, and SAPCartValidations, which pairs each account with a cart
 * validation. SAPAccountEdit holds the row being entered. AddSAPAccount puts that same object into
 * both lists and then starts a fresh one, so both lists refer to one instance per row.
 * RemoveSAPAccount relies on this when it filters by the entry. The toggle methods flip the
 * order-entry flag on an existing row or on the pending one.
 */
using TeltaZa.Shared.Enums.Account;
using TeltaZa.Shared.Models.Account;
using Microsoft.AspNetCore.Components;

namespace TeltaZa.Client.Pages.Manage.Accounts.Components
{
    public partial class SAPAccounts
    {
        [Parameter]
        public AccountDetail Account { get; set; }

        [Parameter]
        public bool EditActive { get; set; }

        [Parameter]
        public List<ExtranetSAPAccountNumber> SAPAccountsToAdd { get; set; } = new List<ExtranetSAPAccountNumber>();

        [Parameter]
        public UserType EditingUserType { get; set; } = UserType.Administrator;

        [Parameter]
        public List<AccountWithValidation> SAPCartValidations { get; set; } = new List<AccountWithValidation>();

        private ExtranetSAPAccountNumber SAPAccountEdit = new ExtranetSAPAccountNumber();

        protected override async Task OnInitializedAsync()
        {
            // New rows default to OrderEntry true, and the same default is reapplied after each
            // add.
            this.SAPAccountEdit = new ExtranetSAPAccountNumber() { OrderEntry = true };
        }

        private void RemoveSAPAccount(ExtranetSAPAccountNumber SAPAccount)
        {
            // Filter both lists by the entry itself (unsaved rows all have record ID 0), because the
            // table iterates SAPCartValidations. Dropping a number from only one list would leave
            // its row on screen or keep it saved after it looks removed.
            this.Account.SAPAccounts = this.Account.SAPAccounts.Where(x => x != SAPAccount).ToList();
            this.SAPCartValidations = this.SAPCartValidations.Where(x => x.Account != SAPAccount).ToList();
            this.StateHasChanged();
        }

        private void AddSAPAccount()
        {
            this.Account.SAPAccounts.Add(SAPAccountEdit);
            // A freshly added row has a null CartValidation.
            this.SAPCartValidations.Add(new AccountWithValidation { Account = this.SAPAccountEdit, CartValidation = null });
            // Replaced with a new instance so later edits don't change the row just added to both
            // lists.
            SAPAccountEdit = new ExtranetSAPAccountNumber() { OrderEntry = true };
        }

        private void ToggleExistingSAPAccountOrderEntry(string SAPAccountNumber)
        {
            // First throws if no row has this number; with duplicate numbers only the first match
            // is toggled.
            ExtranetSAPAccountNumber SAPAccount = this.Account.SAPAccounts.First(x => x.SAPAccountNumber == SAPAccountNumber);
            // OrderEntry is nullable, and negating null gives null, so without this branch a null
            // flag could never be switched on.
            if (SAPAccount.OrderEntry == null)
            {
                SAPAccount.OrderEntry = true;
            }
            else
            {
                SAPAccount.OrderEntry = !SAPAccount.OrderEntry;
            }
            this.StateHasChanged();
        }

        private void ToggleNewSAPAccountOrderEntry()
        {
            // No null check is needed in practice, since the pending row starts at true, so this
            // alternates between false and true.
            SAPAccountEdit.OrderEntry = !SAPAccountEdit.OrderEntry;
            this.StateHasChanged();
        }
    }
}
