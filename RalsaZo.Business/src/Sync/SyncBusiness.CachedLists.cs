/*
 * Loads the sync reference lists (items, delivery-app items, payment types and conditions, tax
 * NCM, CEST and IBPT codes, item units, users, sellers, management accounts) through data-access
 * classes and keeps each in a field shared across the partial class, so repeated calls during a
 * sync reuse one load. Each loader returns its cached list unless forceReload is true or the cache
 * is null or empty; otherwise it queries again and replaces the field. Coupon checks and
 * payment-condition filtering read through these loaders. SaveSyncClient resolves an incoming PDV
 * client to an ERP client and saves it only when fields differ. It then saves the client's
 * non-placeholder addresses and writes the resulting IDs back into the sync objects.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq.Expressions;
using RalsaZo.Library;
using RalsaZo.Models.Sync;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using RalsaZo.Common;
using RalsaZo.Models.Financial;
using RalsaZo.DataAccess.Person;
using RalsaZo.Business.Person;
using PaymentType = RalsaZo.Models.Sync.PaymentType;
using PaymentCondition = RalsaZo.Models.Sync.PaymentCondition;
using RalsaZo.InvoiceIssuer.Utility.Tools;

namespace RalsaZo.Business.Sync
{
    public partial class SyncBusiness
    {

        /// <summary>
        /// Because the cache test uses Any(), an empty result is never treated as cached and is
        /// queried again on the next call. When a non-empty list is cached and forceReload is
        /// false, that list is returned whatever useFiscalDocument, StockLocationID or
        /// EnableStockPdv are passed; those arguments only shape a fresh load.
        /// </summary>
        private List<Item> ListItemsWithCache(bool forceReload = false, bool useFiscalDocument = false, int? StockLocationID = null, bool? EnableStockPdv = null)
        {
            if (cachedItemList?.Any() == true && forceReload == false) return cachedItemList;
            List<Item> itemSync = new List<Item>();

            // The stock-aware query runs only when EnableStockPdv is true; null or false uses the
            // plain item list, which does not receive StockLocationID.
            if (EnableStockPdv.HasValue && EnableStockPdv.Value)
                itemSync = new RalsaZo.DataAccess.SyncDataAccess(this.installAttributes, this.logger).ItemSyncWithStockList(useFiscalDocument: useFiscalDocument, StockLocationID: StockLocationID, EnableStockPdv: EnableStockPdv);
            else
                itemSync = new RalsaZo.DataAccess.SyncDataAccess(this.installAttributes, this.logger).ItemSyncList(useFiscalDocument: useFiscalDocument);




            cachedItemList = itemSync;
            return cachedItemList;
        }

        /// <summary>
        /// Builds one combined list from the company partner configs, but only partners of type
        /// IFoodApp contribute items; other partners add nothing. An empty combined result is not
        /// kept as a cache hit, so the partner list is read again on the next call.
        /// </summary>
        private List<DeliveryAppsMinimalItem> ListDeliveryAppsItemsWithCache(bool forceReload = false)
        {
            if (cachedDeliveryAppsItemList?.Any() == true && forceReload == false) return cachedDeliveryAppsItemList;

            var listCompanyPartner = new RalsaZo.Business.Partners.PartnersBusiness(this.installAttributes, this.logger).CompanyPartnerConfigList();
            List<DeliveryAppsMinimalItem> itemSync = new List<DeliveryAppsMinimalItem>();

            listCompanyPartner.ForEach(partner =>
            {

                // A new data-access instance is created per partner, and each IFoodApp partner's
                // items are appended, so several such partners end up in one list.
                var syncDataAccess = new RalsaZo.DataAccess.SyncDataAccess(this.installAttributes, this.logger);

                if (partner.PartnerTypeID == RalsaZo.Models.Partners.PartnersTypeEnum.IFoodApp)
                {

                    itemSync.AddRange(
                        syncDataAccess.DeliveryAppItemSyncList(
                                                                partnerId: partner.PartnerID
                                                                )
                                    );

                }

            });



            cachedDeliveryAppsItemList = itemSync;
            return cachedDeliveryAppsItemList;
        }

        /// <summary>
        /// Searches the cached item list, loading it with default arguments if nothing is cached
        /// yet; a cache filled earlier with stock or fiscal options is the one checked.
        /// </summary>
        private bool CheckItemIdCouponIsValid(int itemID)
        => ListItemsWithCache().FirstOrDefault(a => a.ItemID == itemID) != null;


        private List<PaymentType> ListPaymentTypesWithCache(bool forceReload = false)
        {
            if (cachedPaymentTypeList?.Any() == true && forceReload == false) return cachedPaymentTypeList;
            List<PaymentType> paymentTypeSync = new RalsaZo.DataAccess.SyncDataAccess(this.installAttributes, this.logger).PaymentTypeSyncList();

            // Payment types with IDs 1 and 2 are required; if either is missing the list is not
            // cached and the call throws. Because of int.Parse, a non-numeric ID here raises a
            // FormatException instead.
            if (!paymentTypeSync.Exists(a => int.Parse(a.ID) == 1))
                throw new InvalidOperationException("Forma de pagamento Dinheiro não cadastrada. Essa forma de pagamento é de sistema e não deveria ter sido excluída, ou inativada");

            if (!paymentTypeSync.Exists(a => int.Parse(a.ID) == 2))
                throw new InvalidOperationException("Forma de pagamento Vale não cadastrada. Essa forma de pagamento é de sistema e não deveria ter sido excluída, ou inativada");

            cachedPaymentTypeList = paymentTypeSync;
            return cachedPaymentTypeList;
        }


        /// <summary>
        /// Calls ListPaymentTypesWithCache first, so it can throw the same missing-type errors and
        /// may load payment types as a side effect.
        /// </summary>
        private List<PaymentCondition> ListPaymentConditionsWithCache(bool forceReload = false)
        {
            if (cachedPaymentConditionList?.Any() == true && forceReload == false) return cachedPaymentConditionList;
            List<string> listPaymentTypeIDs = ListPaymentTypesWithCache()
                                              .Select(a => a.ID)
                                              .ToList();
            List<PaymentCondition> paymentConditionSync = new RalsaZo.DataAccess.SyncDataAccess(this.installAttributes, this.logger).PaymentConditionSyncList();

            // Keeps only conditions whose payment type is in the payment type list, comparing as
            // strings: PaymentTypeID 2 is kept when a type has ID "2".
            paymentConditionSync = paymentConditionSync.Where(a => listPaymentTypeIDs.Contains(a.PaymentTypeID.ToString()))
                                                       .ToList();

            // Sorted by payment type and then by condition ID, e.g. pairs (2,5),(1,3),(2,1) become
            // (1,3),(2,1),(2,5).
            paymentConditionSync = paymentConditionSync.OrderBy(a => a.PaymentTypeID)
                                                       .ThenBy(a => a.ID)
                                                       .ToList();


            cachedPaymentConditionList = paymentConditionSync;
            return cachedPaymentConditionList;
        }

        private List<TaxNCM> ListTaxNCMCodesWithCacheFilterByItems(bool forceReload = false)
        {
            if (cachedTaxNcmCodeList?.Any() == true && forceReload == false) return cachedTaxNcmCodeList;


            List<TaxNCM> sync = new RalsaZo.DataAccess.SyncDataAccess(this.installAttributes, this.logger).TaxNCMSyncList();



            cachedTaxNcmCodeList = sync;
            return cachedTaxNcmCodeList;
        }

        private List<RalsaZo.Models.Sync.CEST> ListCESTCodesWithCacheFilterByItems(bool forceReload = false)
        {
            if (cachedCESTCodeList?.Any() == true && forceReload == false) return cachedCESTCodeList;


            List<RalsaZo.Models.Sync.CEST> sync = new RalsaZo.DataAccess.SyncDataAccess(this.installAttributes, this.logger).CESTSyncList();



            cachedCESTCodeList = sync;
            return cachedCESTCodeList;
        }

        /// <summary>
        /// The state argument only reaches the query on a fresh load; a non-empty cached list is
        /// returned for any state unless forceReload is true.
        /// </summary>
        private List<TaxIBPT> ListTaxIBPTWithCacheFilterByItems(string state, bool forceReload = false)
        {
            if (cachedTaxIBPTList?.Any() == true && forceReload == false) return cachedTaxIBPTList;


            List<TaxIBPT> sync = new RalsaZo.DataAccess.SyncDataAccess(this.installAttributes, this.logger).TaxIBPTSyncList(state);


            cachedTaxIBPTList = sync;
            return cachedTaxIBPTList;
        }


        private List<RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit> ListItemUnitsWithCache(bool forceReload = false)
        {
            if (cachedItemUnitList?.Any() == true && forceReload == false) return cachedItemUnitList;
            List<RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit> sync = new RalsaZo.DataAccess.SyncDataAccess(this.installAttributes, this.logger).ItemUnitSyncList();


            cachedItemUnitList = sync;
            return cachedItemUnitList;
        }

        private List<User> ListUsersWithCache(bool forceReload = false)
        {
            if (cachedUserList?.Any() == true && forceReload == false) return cachedUserList;

            List<User> sync = new RalsaZo.DataAccess.SyncDataAccess(this.installAttributes, this.logger).UserSyncList();



            cachedUserList = sync;
            return cachedUserList;
        }

        private List<Seller> ListSellersWithCache(bool forceReload = false)
        {
            if (cachedSellerList?.Any() == true && forceReload == false) return cachedSellerList;

            List<Seller> sync = new RalsaZo.DataAccess.SyncDataAccess(this.installAttributes, this.logger).SellerSyncList();


            cachedSellerList = sync;
            return cachedSellerList;
        }

        /// <summary>
        /// Seller IDs are strings, so the int is converted before comparing: 7 matches "7" but not
        /// "07".
        /// </summary>
        private bool CheckSellerIdCouponIsValid(int sellerID)
        => ListSellersWithCache().FirstOrDefault(a => a.ID == sellerID.ToString()) != null;

        private List<FinancialManagementAccount> ListManagementAccountWithCache(bool forceReload = false)
        {
            if (cachedFinancialManagementAccountList?.Any() == true && forceReload == false) return cachedFinancialManagementAccountList;

            List<FinancialManagementAccount> sync = new RalsaZo.DataAccess.Financial.FinancialManagementAccountDataAccess(this.installAttributes, this.logger).List(isCredit: null);


            cachedFinancialManagementAccountList = sync;
            return cachedFinancialManagementAccountList;
        }

        /// <summary>
        /// Fills in the server seller ID only for operations still at SellerID 0, using the seller
        /// whose OfflineID equals the operation's SellerOfflineID; if none matches, the operation
        /// is left unchanged. A nonzero SellerID is not overwritten.
        /// </summary>
        private static void UpdateNewSellerIDInOperation(IList<Seller> syncSellers, Operation operation)
        {
            if (operation.SellerID == 0)
            {
                var newSeller = syncSellers.Where(s => s.OfflineID == operation.SellerOfflineID).FirstOrDefault();
                if (newSeller != null)
                    operation.SellerID = int.Parse(newSeller.ID);
            }
        }


        /// <summary>
        /// Returns null without saving when the name is blank, equals DEFAULT_NAME after
        /// lowercasing and trimming, or when a given ClientID cannot be used; otherwise returns the
        /// ERP client, possibly newly inserted or updated. It also changes its inputs:
        /// syncClient.ClientID gets the resolved ID, and listAddresses loses placeholder entries
        /// and gets ClientID and ClientAddressID filled in.
        /// </summary>
        private RalsaZo.Models.Person.Client SaveSyncClient(RalsaZo.Models.Sync.Client syncClient, List<RalsaZo.Models.Sync.ClientAddress> listAddresses)
        {
            Stopwatch stopwatch;

            var syncDataAccess = new RalsaZo.DataAccess.SyncDataAccess(this.installAttributes, this.logger);
            var clientBusiness = new RalsaZo.Business.Person.ClientBusiness(this.installAttributes, this.logger);


            if (string.IsNullOrWhiteSpace(syncClient.Name))
                return null;

            if (DEFAULT_NAME == syncClient.Name?.ToLower().Trim())
                return null;


            int getClientIdByCpfOrCnpj = 0;
            RalsaZo.Models.Person.Client newClient = null;

            // CPF takes precedence: CNPJ is looked up only when CPF is blank. A result of 0 means
            // no match.
            if (!string.IsNullOrWhiteSpace(syncClient.CPF) || !string.IsNullOrWhiteSpace(syncClient.CNPJ))
            {

                if (!string.IsNullOrWhiteSpace(syncClient.CPF))
                    getClientIdByCpfOrCnpj = syncDataAccess.GetClientIDByCPF(syncClient.CPF);
                else if (!string.IsNullOrWhiteSpace(syncClient.CNPJ))
                    getClientIdByCpfOrCnpj = syncDataAccess.GetClientIDByCNPJ(syncClient.CNPJ);


            }

            // Resolution order: an explicit ClientID from the PDV, then a CPF/CNPJ match, then an
            // offline-ID match, and finally a new client with ClientID 0 that SaveForSale will
            // insert.
            if (syncClient.ClientID.GetValueOrDefault(0) > 0)
            {
                newClient = clientBusiness.GetForSale(syncClient.ClientID.Value);

                if (newClient == null)
                {
                    this.logger.WriteError(null, $"Atualização de cliente alterado no PDV ignorado, cliente não encontrado -- {syncClient} -- {newClient}", JsonHelper.Serialize(syncClient), MethodBase.GetCurrentMethod());
                    return null;
                }
                // Rejects the update when the document number belongs to a different client, e.g.
                // ClientID 10 sent with a CPF already stored on client 25.
                if (getClientIdByCpfOrCnpj > 0 && getClientIdByCpfOrCnpj != syncClient.ClientID)
                {
                    this.logger.WriteError(null, $"Atualização de cliente alterado no PDV ignorado pois cliente tem mesmo CPF ou CNPJ, mas clientIDs diferentes. -- {syncClient} -- {newClient}", JsonHelper.Serialize(syncClient), MethodBase.GetCurrentMethod());
                    return null;
                }
            }
            else
            if (getClientIdByCpfOrCnpj > 0)
            {
                // The matched ID is written back into syncClient so the later save and the caller
                // see the ERP ID.
                syncClient.ClientID = getClientIdByCpfOrCnpj;
                newClient = clientBusiness.GetForSale(syncClient.ClientID.Value);
            }
            else
            {

                var clientIdByOfflineID = syncDataAccess.GetClientIDByOfflineID(syncClient.ID);  //MAPEIA MESMO CLIENTE A PARTIR DO OFFLINE ID CASO SEJÁ DE PDV'S DIFERENTES MAS COM MESMO OFFLINE ID PARA PERMITIR EDIÇÃO
                if (clientIdByOfflineID > 0)
                {
                    syncClient.ClientID = clientIdByOfflineID;
                    newClient = clientBusiness.GetForSale(syncClient.ClientID.Value);
                }
                else
                {
                    newClient = new RalsaZo.Models.Person.Client();
                    newClient.ClientID = 0;
                }
            }

            // Skips saving when every compared field already matches. The PDV Email is compared
            // against both Email and FiscalRecipientEmail, so a difference in either triggers a
            // save; a new client with ClientID 0 always goes to the save branch.
            if (newClient.ClientID != 0 && (int)newClient.PersonEntityType == (int)syncClient.PersonType && (newClient.Cpf == syncClient.CPF) && (newClient.Cnpj == syncClient.CNPJ)
                && newClient.OfficialName == syncClient.Name && newClient.Phone == syncClient.Phone && newClient.Mobile == syncClient.Mobile && newClient.Email == syncClient.Email
                && newClient.FiscalRecipientEmail == syncClient.Email && newClient.IcmsContributorTypeID == syncClient.IcmsContributorTypeID && newClient.Birthday == syncClient.Birthday
                && newClient.OfflineID == syncClient.ID)
            {
                //CLIENTE JÁ ESTA ATUALIZADO COM AS INFORMAÇÕES DO PDV
            }
            else
            {

                try
                {
                    stopwatch = Stopwatch.StartNew();

                    //ATUALIZA O CLIENTE COM AS INFORMAÇÕES DO PDV
                    newClient.PersonEntityType = (RalsaZo.Models.Person.PersonEntityTypesEnum)syncClient.PersonType;
                    // Only non-blank PDV values overwrite ERP values, so a blank field on the PDV
                    // does not clear data already stored; PersonEntityType is copied
                    // unconditionally.
                    if (!string.IsNullOrWhiteSpace(syncClient.CPF))
                        newClient.Cpf = syncClient.CPF;
                    if (!string.IsNullOrWhiteSpace(syncClient.CNPJ))
                        newClient.Cnpj = syncClient.CNPJ;
                    if (!string.IsNullOrWhiteSpace(syncClient.Name))
                        newClient.OfficialName = syncClient.Name;
                    if (!string.IsNullOrWhiteSpace(syncClient.Phone))
                        newClient.Phone = syncClient.Phone;
                    if (!string.IsNullOrWhiteSpace(syncClient.Mobile))
                        newClient.Mobile = syncClient.Mobile;
                    if (!string.IsNullOrWhiteSpace(syncClient.Email))
                        newClient.Email = syncClient.Email;
                    if (!string.IsNullOrWhiteSpace(syncClient.Email))
                        newClient.FiscalRecipientEmail = syncClient.Email;
                    if (syncClient.IcmsContributorTypeID != null)
                    {
                        newClient.IcmsContributorTypeID = syncClient.IcmsContributorTypeID;
                    }

                    // Runs after the PDV value is applied, so any client with a CPF ends up with
                    // IcmsContributorTypeID 3 regardless of what the PDV sent.
                    if (!string.IsNullOrEmpty(newClient.Cpf))
                    {
                        newClient.IcmsContributorTypeID = 3;
                    }

                    // DateTime.MinValue is treated as no birthday and leaves the stored value
                    // untouched.
                    if (syncClient.Birthday != null && syncClient.Birthday != DateTime.MinValue)
                    {
                        if (syncClient.Birthday != DateTime.MinValue)
                        {
                            newClient.Birthday = syncClient.Birthday.Value;
                        }
                    }


                    if(!string.IsNullOrEmpty(syncClient.ID))
                        newClient.OfflineID = syncClient.ID;

                    // The client returned by SaveForSale replaces the local one, so a newly
                    // inserted client carries its new ClientID into the address loop below.
                    newClient = clientBusiness.SaveForSale(newClient);
                    syncClient.ClientID = newClient.ClientID;


                    stopwatch.Stop();
                    this.logger.WriteMessage(
                        message: "PdvBusiness.SaveClientPDV -- Atualiza cliente",
                        details: $"client: {JsonHelper.Serialize(newClient)} -- pdvClient: {JsonHelper.Serialize(syncClient)}",
                        MethodBase.GetCurrentMethod(),
                        stopwatch.ElapsedMilliseconds);
                }
                catch (Exception ex)
                {
                    // Failures are logged with the client being saved and rethrown wrapped, so no
                    // addresses are processed when the client save fails.
                    this.logger.WriteError(ex, $"Erro ao atualizar cliente do ERP com informações alteradas no PDV -- {ex.Message}", JsonHelper.Serialize(newClient));
                    throw new InvalidOperationException($"Erro ao atualizar cliente do ERP com informações alteradas no PDV -- {ex.Message}", ex);
                }


            }

            //ATUALIZA OS ENDEREÇOS COM INFORMAÇÕES DO PDV

            //NÃO SALVA ENDEREÇO PLACEHOLDER -  SINC ADRESS COM VALORES "ND"
            newClient.ClientAddressList = new List<RalsaZo.Models.Person.ClientAddress>();
            // Placeholders are removed from listAddresses while iterating a copy, because removing
            // from a List inside its own foreach would throw.
            var listAddressesOriginal = new List<RalsaZo.Models.Sync.ClientAddress>();
            listAddresses.ForEach(x =>
            {
                listAddressesOriginal.Add(x);
            });

            foreach (var item in listAddressesOriginal)
            {
                try
                {
                    // An entry is a placeholder only when all six fields are exactly "ND"; one
                    // real value keeps it.
                    if (item.Address != null && item.Address == "ND" &&
                    item.Number != null && item.Number == "ND" &&
                    item.Quarter != null && item.Quarter == "ND" &&
                    item.ZipCode != null && item.ZipCode == "ND" &&
                    item.CityName != null && item.CityName == "ND" &&
                    item.StateName != null && item.StateName == "ND")
                    {
                        listAddresses.Remove(item);
                        continue;
                    }
                }catch(Exception ex)
                {
                    // Logged, then rethrown unchanged.
                    this.logger.WriteError(ex, "Erro ao remover endereços com ND", JsonHelper.Serialize(item));
                    throw;
                }
            }

            if (listAddresses.Count > 0)
            {
                foreach (var item in listAddresses)
                {
                    // Written back as a string so the caller's sync address carries the ERP client
                    // ID; it is parsed again when filling the ERP address.
                    item.ClientID = newClient.ClientID.ToString();

                    RalsaZo.Models.Person.ClientAddress newClientAddress = null;
                    // With a positive ClientAddressID the address is skipped when the lookup for
                    // this client finds nothing, or when address, number, complement, city, state
                    // and the digits of the zip code all match; zips "12345-678" and "12345678"
                    // count as equal.
                    if (item.ClientAddressID > 0)
                    {
                        newClientAddress = clientBusiness.GetAddress(item.ClientAddressID, newClient.ClientID);
                        if (newClientAddress == null || ((newClientAddress.Address == item.Address) && (newClientAddress.Number == item.Number) && (newClientAddress.Complement == item.Complement) && (newClientAddress.City == item.CityName) && (newClientAddress.State == item.StateName) && (Text.GetNumericCharacters(newClientAddress.Zipcode) == Text.GetNumericCharacters(item.ZipCode))))
                        {
                            //ENDEREÇO JÁ ESTA ATUALIZADO COM AS INFORMAÇÕES DO PDV
                            continue;
                        }
                    }
                    // Otherwise it falls back to an address with the same offline ID, and then to
                    // a new address.
                    if (newClientAddress == null && !string.IsNullOrEmpty(item.ID))
                    {
                        newClientAddress = clientBusiness.GetAddressByOfflineID(item.ID);
                    }
                    if (newClientAddress == null)
                    {
                        newClientAddress = new RalsaZo.Models.Person.ClientAddress();
                    }
                    // Keeps the stored ID when an existing address was found; otherwise takes the
                    // PDV's value.
                    newClientAddress.ClientAddressID = newClientAddress.ClientAddressID > 0 ? newClientAddress.ClientAddressID : item.ClientAddressID;  //para checar se mesmo endereco foi alterado no pdv

                    // Empty fields are filled with "ND"; Complement is copied as-is with no
                    // default.
                    newClientAddress.Address = item.Address;
                    if (string.IsNullOrEmpty(newClientAddress.Address)) newClientAddress.Address = "ND";

                    newClientAddress.Number = item.Number;
                    if (string.IsNullOrEmpty(newClientAddress.Number)) newClientAddress.Number = "ND";

                    newClientAddress.Complement = item.Complement;

                    newClientAddress.District = item.Quarter;
                    if (string.IsNullOrEmpty(newClientAddress.District)) newClientAddress.District = "ND";

                    newClientAddress.Zipcode = item.ZipCode;
                    if (string.IsNullOrEmpty(newClientAddress.Zipcode)) newClientAddress.Zipcode = "ND";

                    newClientAddress.City = item.CityName;
                    if (string.IsNullOrEmpty(newClientAddress.City)) newClientAddress.City = "ND";

                    newClientAddress.State = item.StateName;
                    if (string.IsNullOrEmpty(newClientAddress.State)) newClientAddress.State = "ND";

                    newClientAddress.CityIbgeCode = Parser.ToInt32(item.CityIbgeCode);

                    newClientAddress.ClientID = int.Parse(item.ClientID);
                    newClientAddress.Country = "Brasil";

                    newClientAddress.OfflineID = item.ID;

                    // An address whose six fields are all "ND" after defaulting is neither saved
                    // nor added to ClientAddressList, so the returned list holds only addresses
                    // saved in this call.
                    if (!(newClientAddress.Address == "ND" && newClientAddress.Number == "ND" && newClientAddress.District == "ND" && newClientAddress.Zipcode == "ND" && newClientAddress.City == "ND" && newClientAddress.State == "ND"))
                    {
                        //ATUALIZA O ENDEREÇO COM AS INFORMAÇÕES DO PDV
                        newClientAddress = clientBusiness.SaveAddressFromSync(newClientAddress);
                        newClient.ClientAddressList.Add(newClientAddress);

                        // The saved ID is nullable; 0 is written back when it has none.
                        item.ClientAddressID = newClientAddress.ClientAddressID ?? 0;
                    }



                }
            }


            return newClient;

        }

    }
}
