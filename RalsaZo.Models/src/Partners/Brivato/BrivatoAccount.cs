/*
 * Tracks one partner bank-account record through its status. A new instance starts as NewAccount.
 * PartnerToBrivatoAccount copies a linked partner's identity fields and marks it LinkedPartner.
 * SetChangedAccount applies a validation result to this record and to its nested BankAccount, so
 * it needs BankAccount already set, while SetFileID creates BankAccount when it is missing.
 */
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Brivato.Response;
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.Brivato
{
    [IgnoreAngularGenerator]
    public class BrivatoAccount : BaseEntityWebhook
    {
        public BrivatoAccount()
        {
            this.Status = BankAccountStatus.NewAccount;
        }
        public BankAccountStatus Status { get; set; }
        public InsertCompany Company { get; set; }
        public BankAccount BankAccount { get; set; }
        public ReturnCompany ReturnCompany { get; set; }
        public CreateBankAccountResponse CreateBankAccountResponse { get; set; }
        public string s3UrlFile { get; set; }
        public int UserID { get; set; }

        public void PartnerToBrivatoAccount(BaseEntityWebhook linkedPartner)
        {
            // Only these four inherited fields and Status change; company, account and response
            // data keep their values.
            this.CompanyID = linkedPartner.CompanyID;
            this.InstallID = linkedPartner.InstallID;
            this.CompanyCNPJ = linkedPartner.CompanyCNPJ;
            this.AccessKey = linkedPartner.AccessKey;
            this.Status = BankAccountStatus.LinkedPartner;
        }

        public void SetChangedAccount(ValidatedAccount validatedAccount)
        {
            this.BankAccountID = validatedAccount.BankAccountID;
            // A null validation status falls back to the number 8 cast to BankAccountStatus, and
            // the next line gives the nested account the same value.
            this.Status = (BankAccountStatus)(validatedAccount.Status != null ? (int)validatedAccount.Status : 8);
            this.BankAccount.Status = (BankAccountStatus)(validatedAccount.Status != null ? (int)validatedAccount.Status : 8);
        }

        public void SetFileID(string fileID)
        {
            // This lets a file ID be stored before any BankAccount has been assigned.
            if (this.BankAccount == null)
            {
                this.BankAccount = new BankAccount();
            }
            this.BankAccount.FileID = fileID;
        }
    }
}
