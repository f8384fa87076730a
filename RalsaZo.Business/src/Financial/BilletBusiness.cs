/*
 * Issues, looks up, stores and bundles bank payment slips (billets) across several partner
 * services. The issue methods pick a path: installs with SourceId 57 hand each installment and its
 * matching slip to Galrator. Other installs register only the slips whose PartnerID matches the
 * one partner each method supports, and only if the install has that partner enabled. Issued slips
 * are the same Billet objects that came in; their partner fields are filled from each response,
 * persisted through UpdateIssueInfo and given a readable Message. The class also finds or creates
 * the per-partner payment type used for slips, keyed by an uppercase alias.
 */
using RalsaZo.Erp.Interfaces.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaZo.Models.Person;
using RalsaZo.Models.Sale;
using RalsaZo.Models.WorkOrder;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Bs2;
using RalsaZo.Business.Partners;

namespace RalsaZo.Business.Financial
{
    public class BilletBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public BilletBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<Billet> BilletList(int saleOrderID)
        {
            return new DataAccess.Financial.BilletDataAccess(installAttributes, logger).BilletList(saleOrderID);
        }

        /// <summary>
        /// Returns the caller's own list, not the issued subset. IssueFitBankBilletList adds the
        /// very same Billet objects, so the Messages set below appear on those entries, while slips
        /// for any other PartnerID come back untouched.
        /// </summary>
        public List<Billet> IssueBilletList(List<Billet> billets, List<SaleOrderInstallment> installments = null)
        {
            // Installs with SourceId 57 send every slip through Galrator, regardless of
            // PartnerID, and skip the per-item Message handling below.
            if (installAttributes.SourceId == 57)
            {
                return this.IssueGalratorBilletList(billets, installments);
            }

            List<Billet> rb = new List<Billet>();

            // Two conditions: the batch holds at least one FitBank slip, and the install has
            // FitBank slip issuing enabled; otherwise rb stays empty and nothing is registered.
            if (billets.Any(x => x.PartnerID == (int)PartnersEnum.FitBank) && this.HasFitBank())
            {
                rb = this.IssueFitBankBilletList(billets.Where(x => x.PartnerID == (int)PartnersEnum.FitBank).ToList());
            }

            if (rb != null)
            {
                foreach (var rbItem in rb)
                {
                    rbItem.Message = this.HandleError(rbItem);
                }
            }
            return billets;
        }

        public List<Billet> IssueWorkOrderBilletList(List<Billet> billets, List<WorkOrderInstallment> installments = null)
        {
            if (installAttributes.SourceId == 57)
            {
                return this.IssueGalratorBilletList(billets, installments);
            }

            List<Billet> rb = new List<Billet>();

            // Work-order slips go through LetsBank, and only those with PartnerID Bradesco are
            // selected; a batch without them, or an install where LetsBank reports no bank slip,
            // registers nothing.
            if (billets.Any(x => x.PartnerID == (int)PartnersEnum.Bradesco) && this.HasLetsBank())
            {
                rb = this.IssueLetsBankBilletList(billets.Where(x => x.PartnerID == (int)PartnersEnum.Bradesco).ToList());
            }

            if (rb != null)
            {
                foreach (var rbItem in rb)
                {
                    rbItem.Message = this.HandleError(rbItem);
                }
            }
            return billets;
        }

        public Billet Get(int billetID)
        {
            return new DataAccess.Financial.BilletDataAccess(installAttributes, logger).Get(billetID);
        }

        /// <summary>
        /// The enum is passed to the data layer as its int value, matching how PartnerID is held on
        /// Billet.
        /// </summary>
        public Billet GetByPartnerId(string partnerBilletId, PartnersEnum partnerId)
        {
            return new DataAccess.Financial.BilletDataAccess(installAttributes, logger).GetByPartnerId(partnerBilletId, (int)partnerId);
        }

        public void Save(Billet billet)
        {
            new DataAccess.Financial.BilletDataAccess(installAttributes, logger).Save(billet);
        }

        /// <summary>
        /// Merges the PDFs of all slips that have a Url into one file and returns the uploaded
        /// file's path.
        /// </summary>
        public string CreateBilletPdfGroup(List<Billet> billetList)
        {
            List<string> pdfList = new List<string>();

            // The whole download, merge and upload runs under one catch that swallows every
            // exception, so callers must treat a null return as failure; nothing is logged here.
            try
            {
                billetList.Where(x => !string.IsNullOrEmpty(x.Url)).ToList().ForEach(billet =>
                {
                    pdfList.Add(Convert.ToBase64String(Utils.AmazonHelper.DownloadByteArrayUsingS3ItemFullUrl(Utils.AmazonHelper.S3Places.CardSlips, installAttributes.ClientId, billet.Url)));
                });

                var mergedPdf = Utils.PDF.MergePdf(pdfList);

                // Client ID plus the current tick count makes names differ between calls at
                // different ticks, e.g. client 12 gives "12_<ticks>_billet_group.pdf" in the
                // TempNew area.
                string fileName = $"{installAttributes.ClientId.ToString()}_{DateTime.Now.Ticks.ToString()}_billet_group.pdf";

                var fullPath = Utils.AmazonHelper.UploadByteArray(Utils.AmazonHelper.S3Places.TempNew, installAttributes.ClientId, fileName, mergedPdf);

                return fullPath;
            }
            catch
            {
                return null;
            }
        }

        public void ConfirmBilletPayment(string partnerBilletId, PartnersEnum partner, BilletStatusEnum status, DateTime? paymentDate, decimal amount, decimal discount, decimal interest, decimal totalAmount, string ofxCode, out int billetId)
        {
            new DataAccess.Financial.BilletDataAccess(installAttributes, logger).ConfirmBilletPayment(partnerBilletId, partner, status, paymentDate, amount, discount, interest, totalAmount, ofxCode, out billetId);
        }

        public Billet CreateBilletIndependent(DateTime dueDate, decimal value, Client client, ClientAddress clientAddress)
        {
            return new Business.Partners.FitBank.FitBankBusiness(this.installAttributes, logger).BilletCreateSingle(dueDate, value, client, clientAddress);
        }

        #region Partner Payment Type

        /// <summary>
        /// Reuses the payment type found by alias or builds a new one, then forces it active and
        /// saves it. Repeated calls therefore add no further type while the alias lookup finds the
        /// saved one.
        /// </summary>
        public void CreatePartnerPaymentType(PartnersEnum partnerID)
        {
            var paymentType = GetPaymentTypeByEcfAlias(partnerID);

            if (paymentType == null)
            {
                paymentType = this.CreatePaymentType(partnerID);
            }

            paymentType.Active = true;

            new PaymentTypeBusiness(this.installAttributes, logger).Save(paymentType);
        }

        private PaymentType CreatePaymentType(PartnersEnum partner)
        {
            // WireCard gets the fixed spelling "Wirecard" here and in both lookups. The alias must
            // match exactly or lookups miss it, e.g. "FENNOVIO-WIRECARD".
            var partnerName = partner == PartnersEnum.Moip ? "Wirecard" : partner.ToString();

            // For FitBank this gives Name "BOLETO FITBANK" and EcfAlias "FENNOVIO-FITBANK"; Order
            // 999 and Code "99" are the same for every partner.
            var paymentType = new PaymentType()
            {
                IsPdv = false,
                Name = $"Boleto {partnerName}".ToUpper(),
                Order = 999,
                IsPreDefined = true,
                EcfAlias = $"Fennovio-{partnerName}".ToUpper(),
                Code = "99",
                IsOnline = false,
                PartnerID = partner,
                PaymentConditions = new List<PaymentCondition>(),
            };

            // Each new type gets one single-installment sale condition with no fines and no day
            // offsets; it is not enabled for purchases.
            var paymentCondition = new PaymentCondition()
            {
                Name = "À VISTA",
                IsActiveSale = true,
                IsCashCondition = false,
                IsPreDefined = true,
                IsActivePurchase = false,
                InstallmentsQuantity = 1,
                PercentFines = 0.0d,
                DaysToFines = 0,
                IntervalFirstDay = 0,
                ReceiveDays = 0,
            };

            paymentType.PaymentConditions.Add(paymentCondition);

            return paymentType;
        }

        /// <summary>
        /// Loads every payment type and matches in memory with an exact, case-sensitive Equals
        /// against the uppercased alias. A stored alias that differs only in case or spacing is
        /// therefore not found, and the first match wins.
        /// </summary>
        public PaymentType GetPaymentType(PartnersEnum partner)
        {
            var paymentTypes = new Business.Financial.PaymentTypeBusiness(this.installAttributes, logger).ListAll();

            return paymentTypes.
                    Where(currentPaymentType => $"Fennovio-{(partner == PartnersEnum.Moip ? "Wirecard" : partner.ToString())}".ToUpper().Equals(currentPaymentType.EcfAlias)).
                    FirstOrDefault();
        }

        /// <summary>
        /// Builds the same uppercased alias, trimmed, and leaves the matching to
        /// PaymentTypeDataAccess.GetByEcfAlias; CreatePartnerPaymentType relies on this lookup to
        /// avoid creating a second type.
        /// </summary>
        public PaymentType GetPaymentTypeByEcfAlias(PartnersEnum partner)
        {
            var partnerName = partner == PartnersEnum.Moip ? "Wirecard" : partner.ToString();
            var searcparam = $"Fennovio-{partnerName}".ToUpper().Trim();

            return new DataAccess.Financial.PaymentTypeDataAccess(installAttributes, logger).GetByEcfAlias(searcparam);
        }

        #endregion

        #region Fit Bank

        /// <summary>
        /// Picks the slip's display message in priority order. An existing Message is kept as is,
        /// then success gives the fixed success text, and otherwise HandleBase turns Code into
        /// text; a null slip yields null.
        /// </summary>
        private string HandleError(Billet billet)
        {
            if (billet == null)
                return null;

            if (!string.IsNullOrEmpty(billet.Message))
            {
                return billet.Message;
            }
            else if (billet.IsSuccess)
            {
                return "Boleto gerado com sucesso!";
            }
            else
            {
                return this.HandleBase(billet);
            }
        }

        private string HandleBase(Billet billet)
        {
            // 401 and 403 get credential messages; any other code, e.g. 500, gives "Status Code:
            // 500 - Ocorreu um ou mais Erros."
            switch (billet.Code)
            {
                case 401:
                    return "Erro na autenticação, verifique o login e senha.";
                case 403:
                    return "Acesso negado, verifique o login e senha.";
                default:
                    return $"Status Code: {billet.Code} - Ocorreu um ou mais Erros.";
            }
        }

        private bool HasFitBank()
        {
            var fitbank = new Business.Partners.FitBank.FitBankBusiness(this.installAttributes, logger);
            return fitbank.HasBankSlip();
        }

        private List<Billet> IssueFitBankBilletList(List<Billet> billets)
        {
            var bankSlips = new List<Billet>();

            var fitBank = new Business.Partners.FitBank.FitBankBusiness(installAttributes, logger);

            foreach (var billetItem in billets)
            {
                // FillBillet receives the same object that sits in the caller's list, so whatever
                // it sets there is visible to the caller.
                var response = fitBank.BilletRegisterRequest(billetItem);
                fitBank.FillBillet(billetItem, response);

                bankSlips.Add(billetItem);

                // Runs inside the loop, so after each registration the whole accumulated list is
                // written again; a batch of three slips makes three calls with one, two and three
                // items.
                if (bankSlips.Count > 0)
                {
                    new DataAccess.Financial.BilletDataAccess(installAttributes, logger).UpdateIssueInfo(bankSlips);
                }
            }

            return bankSlips;
        }

        #endregion

        #region Lets Bank       

        private bool HasLetsBank()
        {
            var letsBank = new Business.Partners.LetsBankBusiness(this.installAttributes, logger);
            return letsBank.HasBankSlip();
        }

        private List<Billet> IssueLetsBankBilletList(List<Billet> billets)
        {
            var bankSlips = new List<Billet>();

            var letsBank = new Business.Partners.LetsBankBusiness(this.installAttributes, logger);

            foreach (var billetItem in billets)
            {
                var response = letsBank.BankSlipRegisterRequest(billetItem);

                // PartnerID is set to Bradesco for the LetsBank slip, and the response's hash
                // becomes PartnerBilletID, the value GetByPartnerId takes as partnerBilletId; Json
                // keeps the whole serialized response.
                billetItem.PartnerID = (int)PartnersEnum.Bradesco;
                billetItem.PartnerBilletID = response.hash;
                billetItem.Status = response.status;
                billetItem.Linecode = response.digitalLine;
                billetItem.Url = response.url;
                billetItem.Json = RalsaZo.Utils.JsonHelper.Serialize(response);
                bankSlips.Add(billetItem);

                if (bankSlips.Count > 0)
                {
                    new DataAccess.Financial.BilletDataAccess(installAttributes, logger).UpdateIssueInfo(bankSlips);
                }
            }

            return bankSlips;
        }

        #endregion             

        #region Moip

        private bool HasMoip()
        {
            var moipBusiness = new Business.Partners.MoipBusiness(this.installAttributes, logger);
            var account = moipBusiness.GetMoipAccount();
            return (account != null);
        }

        private List<Billet> IssueMoipBilletList(List<Billet> billets)
        {
            var billetList = new List<Billet>();

            var moipBusiness = new Business.Partners.MoipBusiness(this.installAttributes, logger);

            foreach (var billet in billets)
            {
                var moipResponse = moipBusiness.CreateBillet(billet);
                billet.PartnerID = (int)PartnersEnum.Moip;
                billet.PartnerBilletID = moipResponse.Id;
                billet.Url = moipResponse.Url;
                billet.Status = moipResponse.Status;
                billet.Linecode = moipResponse.Linecode;
                billet.Json = moipResponse.Json;
                billetList.Add(billet);
            }

            // Unlike the FitBank and LetsBank loops, the Moip slips are persisted once, after all
            // are created, and only if there is at least one.
            if (billetList.Count > 0)
            {
                new DataAccess.Financial.BilletDataAccess(installAttributes, logger).UpdateIssueInfo(billetList);
            }

            return billetList;
        }

        #endregion

        #region Galrator

        private List<Billet> IssueGalratorBilletList(List<Billet> billets, List<SaleOrderInstallment> installments = null)
        {
            var galratorBusiness = new GalratorBusiness(this.installAttributes, logger);

            // A null installment list skips partner creation, but the slips are still saved below.
            // Before CreateBillet runs, each installment gets the slip with the same
            // SaleOrderInstallmentID, or null if none matches.
            foreach (var installment in installments ?? new List<SaleOrderInstallment>())
            {
                installment.Billet = billets.FirstOrDefault(x => x.SaleOrderInstallmentID == installment.SaleOrderInstallmentID);

                galratorBusiness.CreateBillet(installment.Billet, installment);
            }

            // Saves the full incoming list, including slips that matched no installment.
            new DataAccess.Financial.BilletDataAccess(installAttributes, logger).UpdateIssueInfo(billets);
            return billets;
        }

        private List<Billet> IssueGalratorBilletList(List<Billet> billets, List<WorkOrderInstallment> installments = null)
        {
            var galratorBusiness = new GalratorBusiness(this.installAttributes, logger);

            foreach (var installment in installments ?? new List<WorkOrderInstallment>())
            {
                installment.Billet = billets.FirstOrDefault(x => x.WorkOrderInstallmentID == installment.WorkOrderInstallmentID);

                galratorBusiness.CreateBillet(installment.Billet, installment);
            }

            new DataAccess.Financial.BilletDataAccess(installAttributes, logger).UpdateIssueInfo(billets);
            return billets;
        }

        #endregion
    }
}
