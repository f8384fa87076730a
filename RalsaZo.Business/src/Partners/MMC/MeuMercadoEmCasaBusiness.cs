/*
 * Connects the company to the Meu Mercado Em Casa partner: it sends a registration lead, stores
 * the company token, mirrors that token into a delivery-app partner account and publishes stock
 * items as partner products. Registration and token are kept in the company config through
 * MeuMercadoEmCasaPartnerHelper, and later calls read them back for the API URL and token.
 * Publishing saves each item locally under a dedicated category, posts the products through
 * MeuMercadoEmCasaAPI, then writes the returned partner ids back onto the local items. Each
 * registration request, token receipt and product post is also recorded as a PartnerTransaction
 * holding JSON and a readable description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.DeliveryApps;
using RalsaZo.Models.Partners.MMC;
using RalsaZo.Utils;
using RalsaZo.DataAccess.General;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Business.Partners.DeliveryApps;

namespace RalsaZo.Business.Partners.MMC
{
    public class MeuMercadoEmCasaBusiness
    {
        /// <summary>
        /// Name of the local category that holds every published item; getDeliveryAppsCategory
        /// looks it up by exact name and creates it when absent.
        /// </summary>
        private const string CATEGORY_NAME = "Meu Mercado Em Casa";

        private readonly ILogger logger;
        private readonly InstallAttributes installAttributes;
        private readonly PartnersBusiness partnersBusiness;
        /// <summary>
        /// Set only by RequestNewCompanyRegistration, each time with the current partner API URL
        /// and token from the config.
        /// </summary>
        private MeuMercadoEmCasaMUPapi meuMercadoEmCasaMUPapi;

        /// <summary>
        /// When no PartnersBusiness is supplied, one is created from the same install attributes
        /// and logger.
        /// </summary>
        public MeuMercadoEmCasaBusiness(InstallAttributes installAttributes, ILogger logger, PartnersBusiness partnersBusiness = null)
        {
            this.partnersBusiness = partnersBusiness ?? new PartnersBusiness(installAttributes, logger);
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public CompanyRegistration GetCompanyRegistration()
        {
            return MeuMercadoEmCasaPartnerHelper.GetAccountFromCompanyConfig(partnersBusiness);
        }

        /// <summary>
        /// Reads the partner config first so the lead can be sent with its API URL and token. The
        /// registration is saved to the company config twice: before the lead is posted, and again
        /// afterwards with the request date and active flag.
        /// </summary>
        public CompanyRegistration RequestNewCompanyRegistration(CompanyRegistration companyRegistration)
        {
            var mmcPartnerConfig = MeuMercadoEmCasaPartnerHelper.GetMMCConfig(partnersBusiness);

            // Saving here stores the entered data before the remote call is made.
            MeuMercadoEmCasaPartnerHelper.SaveAccountToCompanyConfig(partnersBusiness, companyRegistration);
            meuMercadoEmCasaMUPapi = new MeuMercadoEmCasaMUPapi(mmcPartnerConfig.ApiUrl, mmcPartnerConfig.Token, logger);

            // A phone that is not a plain integer, for example one with punctuation or too many
            // digits for a long, is sent as 0.
            if (!long.TryParse(companyRegistration.Phone, out var teleWhats))
                teleWhats = 0;

            var lead = new Lead
            {
                id = installAttributes.ClientId.ToString(),
                razaosocial = companyRegistration.CorporateName,
                contato = companyRegistration.RepresentativeName,
                email = companyRegistration.Email,
                cidade = companyRegistration.City,
                estado = companyRegistration.State,
                fone = teleWhats,
                qtdlojas = companyRegistration.StoreCount
            };

            var jsonResp = meuMercadoEmCasaMUPapi.PostLead(lead);

            #region Add partner transaction

            companyRegistration.RequestedDate = DateTime.Now;
            // The registration counts as active only when it already has a token; a new request
            // without one is saved inactive until a token arrives through SaveCompanyTokens or
            // SaveCompanyToken.
            companyRegistration.IsActive = !String.IsNullOrEmpty(companyRegistration.Token);
            MeuMercadoEmCasaPartnerHelper.SaveAccountToCompanyConfig(partnersBusiness, companyRegistration);

            var trans = new PartnerTransaction();
            trans.TransactionID = Guid.NewGuid().ToString();
            trans.ExternalReference = trans.TransactionID;
            trans.PartnerID = PartnersEnum.MeuMercadoEmCasa;
            // The raw reply from PostLead is kept as the transaction's JSON, and the transaction
            // id doubles as its external reference.
            trans.JsonResponse = jsonResp;
            trans.TransactionCpfCnpj = "Requisição registro Empresa - Data: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm ") + " Empresa: " + companyRegistration.CorporateName + " " + companyRegistration.RepresentativeName;
            new PartnerTransactionDataAccess(installAttributes, logger).Save(trans);

            #endregion

            return companyRegistration;
        }

        /// <summary>
        /// Only the first store in the list is checked and used, and an empty list throws
        /// ArgumentOutOfRangeException on storeList[0]. Its cnpj and cep must match the saved
        /// registration's CNPJ and ZipCode after both sides pass through Application.OnlyNumbers.
        /// Either mismatch throws before anything is saved.
        /// </summary>
        public void SaveCompanyTokens(List<StoreToken> storeList)
        {
            var newCompanyRegistration = MeuMercadoEmCasaPartnerHelper.GetAccountFromCompanyConfig(partnersBusiness);
            var storeToken = storeList[0];
            if (Application.OnlyNumbers(storeToken.cnpj) != Application.OnlyNumbers(newCompanyRegistration.CNPJ))
                throw new Exception("Invalid Company data: CNPJ: " + newCompanyRegistration.CNPJ + " Cnpj Provided: " + storeToken.cnpj + " ");
            if (Application.OnlyNumbers(storeToken.cep) != Application.OnlyNumbers(newCompanyRegistration.ZipCode))
                throw new Exception("Invalid Company data: ZIP: " + newCompanyRegistration.ZipCode + " Cep Provided: " + storeToken.cep + " ");
            // SaveToken must run first, because CreateDeliveryAppsPartnerAccount reads the token
            // and active flag from the registration rather than from its token argument.
            SaveToken(newCompanyRegistration, storeToken.token);
            CreateDeliveryAppsPartnerAccount(newCompanyRegistration, storeToken.token);


            #region Add partner transaction
            var trans = new PartnerTransaction();
            trans.TransactionID = Guid.NewGuid().ToString();
            trans.ExternalReference = trans.TransactionID;
            trans.PartnerID = PartnersEnum.MeuMercadoEmCasa;
            // The whole received list, not just the first store, is serialized into the
            // transaction.
            trans.JsonResponse = JsonHelper.Serialize(storeList, false, false, false);
            trans.TransactionCpfCnpj = "Token da Empresa recebido via WebHook - Data: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm ") + " Empresa: " + newCompanyRegistration.CorporateName + " " + newCompanyRegistration.Token;
            new PartnerTransactionDataAccess(installAttributes, logger).Save(trans);
            #endregion
        }

        /// <summary>
        /// Stores a token provided by the ERP without the CNPJ and ZIP checks done on the webhook
        /// path, then builds the same partner account and transaction.
        /// </summary>
        public void SaveCompanyToken(string token)
        {
            var newCompanyRegistration = MeuMercadoEmCasaPartnerHelper.GetAccountFromCompanyConfig(partnersBusiness);
            SaveToken(newCompanyRegistration, token);
            CreateDeliveryAppsPartnerAccount(newCompanyRegistration, token);

            #region Add partner transaction
            var trans = new PartnerTransaction();
            trans.TransactionID = Guid.NewGuid().ToString();
            trans.ExternalReference = trans.TransactionID;
            trans.PartnerID = PartnersEnum.MeuMercadoEmCasa;
            // The JSON is built by concatenation, so the token is inserted as-is between the
            // quotes.
            trans.JsonResponse = "{\"token\": \"" + token + "\"}";
            trans.TransactionCpfCnpj = "Token da Empresa recebido via ERP - Data: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm ") + " Empresa: " + newCompanyRegistration.CorporateName + " " + newCompanyRegistration.Token;
            new PartnerTransactionDataAccess(installAttributes, logger).Save(trans);
            #endregion
        }

        /// <summary>
        /// A null or empty token marks the registration inactive; the updated registration is
        /// written to the company config.
        /// </summary>
        private void SaveToken(CompanyRegistration companyRegistration, string token)
        {
            companyRegistration.Token = token;
            companyRegistration.IsActive = !String.IsNullOrEmpty(token);
            MeuMercadoEmCasaPartnerHelper.SaveAccountToCompanyConfig(partnersBusiness, companyRegistration);
        }

        /// <summary>
        /// Builds the delivery-app account with MerchantId and Token both taken from the
        /// registration's token and empty credential fields. It also sets a preparation time of 60
        /// and one default period from 06:00 to 22:00 with an empty DayOfWeek, then saves the
        /// account through MeuMercadoEmCasaDeliveryBusiness.
        /// </summary>
        private void CreateDeliveryAppsPartnerAccount(CompanyRegistration companyRegistration, string token)
        {
            var partnerAccount = new DeliveryAppsPartnerAccount();
            partnerAccount.Partner = PartnersEnum.MeuMercadoEmCasa;
            partnerAccount.MerchantId = companyRegistration.Token;
            partnerAccount.Username = "";
            partnerAccount.Password = "";
            partnerAccount.IsActive = companyRegistration.IsActive;
            partnerAccount.Token = companyRegistration.Token;
            partnerAccount.AuthorizationCode = "";
            partnerAccount.AuthorizationCodeReturn = "";
            partnerAccount.AuthorizationUrl = "";
            partnerAccount.RefreshToken = "";
            partnerAccount.MerchantCategories = new List<DeliveryAppsMerchantCategory>();
            partnerAccount.AveragePreparationTime = 60;
            partnerAccount.MerchantDescription = companyRegistration.CorporateName;

            partnerAccount.TimePeriods = new List<TimePeriods>();
            var defaultStoreTime = new TimePeriods();
            defaultStoreTime.DayOfWeek = "";
            defaultStoreTime.StartTime = "06:00";
            defaultStoreTime.EndTime = "22:00";
            defaultStoreTime.Active = true;
            partnerAccount.TimePeriods.Add(defaultStoreTime);

            var deliveryPartnerBusiness = new MeuMercadoEmCasaDeliveryBusiness(installAttributes, logger, PartnersEnum.MeuMercadoEmCasa);
            deliveryPartnerBusiness.ConfigSave(partnerAccount);
        }

        public List<DeliveryAppsStockedItemsByPartner> LinkedStockItemsByPartner(int partnerId, LinkedStockItemsType filterType, int page, int pageSize, string searchTerm)
        {
            // The filter enum is passed to the data layer as its integer value, along with the
            // paging and search arguments.
            return new DeliveryAppsDataAccess(installAttributes, logger).StockItemListPerPartner(partnerId, (int)filterType, page, pageSize, searchTerm);
        }

        /// <summary>
        /// Runs in three steps whose order matters. Local items are saved first so each has a
        /// DeliveryAppsItemID, then the products are posted to the partner, and only afterwards are
        /// the partner ids from the reply stored on the local items. If the post throws, the local
        /// items stay saved without partner ids.
        /// </summary>
        public void PublishItemList(List<DeliveryAppsStockedItemsByPartner> itemList)
        {
            var deliveryBusiness = new DeliveryAppsBusiness(installAttributes, logger);
            var category = getDeliveryAppsCategory(deliveryBusiness);

            // Salva (cria ou atualiza) os itens no nosso banco de dados
            var deliveryItems = new Dictionary<int, DeliveryAppsItem>();
            // Dictionary.Add throws ArgumentException when two entries share an ItemID, and by
            // then the earlier entries have already been saved.
            itemList.ForEach(i => deliveryItems.Add(i.ItemID, SaveItem(i, category, deliveryBusiness)));

            // Comunica com o MMC para criar (ou atualizar) os produtos no MMC
            var respList = PostProductItemsToMMC(itemList);

            // Atualiza os itens em nosso banco de dados baseado nas respostas do MMC para os itens gravados
            foreach (var respMMC in respList)
            {
                // Blank ids are turned into null, so an empty or whitespace id in the reply is
                // stored and compared as no partner id.
                respMMC.id = string.IsNullOrWhiteSpace(respMMC.id) ? null : respMMC.id;
                // Replies are matched to the sent items by plu, which the request builder filled
                // with ItemID; a reply with an unknown plu is logged and skipped.
                var partnerItem = itemList.Find(i => i.ItemID == respMMC.plu);
                if (partnerItem == null)
                {
                    logger.WriteError(null, "PublishItemList - Item not found after response", $"MMC StockedItem not found itemId: {respMMC.plu} MMCid: {respMMC.id} ", MethodBase.GetCurrentMethod(), new long?());
                    continue;
                }
                var deliveryAppsItem = deliveryItems[partnerItem.ItemID];
                if (deliveryAppsItem == null)
                {
                    logger.WriteError(null, "PublishItemList - Item not found after response", $"MMC DeliveryAppsItem not found itemId: {respMMC.plu} MMCid: {respMMC.id} ", MethodBase.GetCurrentMethod(), new long?());
                    continue;
                }
                UpdateItem(partnerItem, deliveryAppsItem, respMMC, deliveryBusiness);
            }
        }

        private IEnumerable<UpdateProductResponse> PostProductItemsToMMC(List<DeliveryAppsStockedItemsByPartner> itemList)
        {
            var jsonRequestList = BuildRequestItemsToMMC(itemList);
            return PostProductItemsToMMC(jsonRequestList);
        }

        /// <summary>
        /// Public entry for stock balance updates; it uses the builder that also sends the stored
        /// partner id, then the shared send below.
        /// </summary>
        public IEnumerable<UpdateProductResponse> PostProductItemsToMMC(List<DeliveryAppsStockBalanceUpdateByMovementId> itemList)
        {
            var jsonRequestList = BuildRequestItemsToMMC(itemList);
            return PostProductItemsToMMC(jsonRequestList);
        }

        /// <summary>
        /// Reads the API URL from the partner config and the token from the saved registration on
        /// every call. The API throws on an unsuccessful reply, so a transaction is saved only
        /// after a successful post.
        /// </summary>
        private IEnumerable<UpdateProductResponse> PostProductItemsToMMC(List<UpdateProductRequest> requestList)
        {
            // Carrega as configurações
            MeuMercadoEmCasaPartnerHelper.GetAccountFromCompanyConfig(partnersBusiness, out var newCompanyRegistration, out var mmcPartnerConfig);

            // Faz a requisição
            var restAPI = new MeuMercadoEmCasaAPI(mmcPartnerConfig.ApiUrl, newCompanyRegistration.Token, logger);
            IEnumerable<UpdateProductResponse> respList = restAPI.UpdateProducts(requestList);

            // Registra a transação
            var trans = new PartnerTransaction();
            trans.TransactionID = Guid.NewGuid().ToString();
            trans.ExternalReference = trans.TransactionID;
            trans.PartnerID = PartnersEnum.MeuMercadoEmCasa;

            var jsonRequest = JsonHelper.Serialize(requestList, false, false, false);
            var jsonResponse = JsonHelper.Serialize(respList, false, false, false);

            // The request and response arrays are embedded in one JSON object by concatenation,
            // giving {"jsonRequest":[...], "jsonResponse":[...]}.
            trans.JsonResponse = "{\"jsonRequest\":" + jsonRequest + ", \"jsonResponse\":" + jsonResponse + "}";
            trans.TransactionCpfCnpj = "Requisição registro produtos - Data: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm ");
            new PartnerTransactionDataAccess(installAttributes, logger).Save(trans);

            return respList;
        }

        /// <summary>
        /// Maps stock items to product requests for the initial publish, with no partner id set.
        /// </summary>
        private List<UpdateProductRequest> BuildRequestItemsToMMC(List<DeliveryAppsStockedItemsByPartner> itemList)
        {
            var jsonRequestList = new List<UpdateProductRequest>();
            foreach (var partnerItem in itemList)
            {
                // A barcode that does not parse as a long, such as one containing letters or an
                // empty value, is sent as ean 0.
                if (!long.TryParse(partnerItem.CodeBar, out var eanCode))
                    eanCode = 0;
                var jsonRequest = new UpdateProductRequest();
                jsonRequest.plu = partnerItem.ItemID;
                jsonRequest.unidade = "??";
                jsonRequest.ean = eanCode;
                jsonRequest.nome = partnerItem.Name;
                jsonRequest.valor = partnerItem.ItemValue;
                jsonRequest.valorPromocao = partnerItem.PromotionValue;
                jsonRequest.valorAtacado = partnerItem.WholesaleValue;
                jsonRequest.quantidadeAtacado = partnerItem.WholesaleAmount;
                jsonRequest.quantidadeEstoqueAtual = partnerItem.AmountAvailable;
                jsonRequest.quantidadeEstoqueMinimo = partnerItem.MinimumStock;
                // Only the unit code exactly "KG" is sold by weight; every other code, including
                // "kg", is sent as UNIDADE.
                jsonRequest.tipoDeVenda = partnerItem.UnitCode == "KG" ? "KILO" : "UNIDADE";
                jsonRequest.unidadeEmGramas = 1;
                // Unlinked items are sent as EXCLUIDO whatever their stock. Linked items are
                // INDISPONIVEL at zero or negative stock and DISPONIVEL otherwise, so a linked
                // item with AmountAvailable 0 becomes INDISPONIVEL.
                jsonRequest.situacao = !partnerItem.IsLinked ? "EXCLUIDO" : partnerItem.AmountAvailable <= 0 ? "INDISPONIVEL" : "DISPONIVEL";
                jsonRequestList.Add(jsonRequest);
            }

            return jsonRequestList;
        }

        /// <summary>
        /// Same mapping for stock movements, except that situacao depends only on AmountAvailable,
        /// with no EXCLUIDO case, and the stored ExternalCode is sent as id.
        /// </summary>
        private List<UpdateProductRequest> BuildRequestItemsToMMC(List<DeliveryAppsStockBalanceUpdateByMovementId> itemList)
        {
            var jsonRequestList = new List<UpdateProductRequest>();
            foreach (var partnerItem in itemList)
            {
                if (!long.TryParse(partnerItem.CodeBar, out var eanCode))
                    eanCode = 0;
                var jsonRequest = new UpdateProductRequest();
                jsonRequest.plu = partnerItem.ItemID;
                jsonRequest.unidade = "??";
                jsonRequest.ean = eanCode;
                jsonRequest.nome = partnerItem.Name;
                jsonRequest.valor = partnerItem.ItemValue;
                jsonRequest.valorPromocao = partnerItem.PromotionValue;
                jsonRequest.valorAtacado = partnerItem.WholesaleValue;
                jsonRequest.quantidadeAtacado = partnerItem.WholesaleAmount;
                jsonRequest.quantidadeEstoqueAtual = partnerItem.AmountAvailable;
                jsonRequest.quantidadeEstoqueMinimo = partnerItem.MinimumStock;
                jsonRequest.tipoDeVenda = partnerItem.UnitCode == "KG" ? "KILO" : "UNIDADE";
                jsonRequest.unidadeEmGramas = 1;
                jsonRequest.situacao = partnerItem.AmountAvailable <= 0 ? "INDISPONIVEL" : "DISPONIVEL";
                jsonRequest.id = partnerItem.ExternalCode;
                jsonRequestList.Add(jsonRequest);
            }

            return jsonRequestList;
        }

        /// <summary>
        /// Finds the local item by DeliveryAppsItemID when it is positive, otherwise by the
        /// category id and ItemID alternative key, and creates a new one when neither lookup finds
        /// it. Name, values and category are then overwritten from the stock item, and the item is
        /// always marked active before saving.
        /// </summary>
        private DeliveryAppsItem SaveItem(DeliveryAppsStockedItemsByPartner partnerItem, DeliveryAppsCategory category, DeliveryAppsBusiness deliveryBusiness)
        {
            DeliveryAppsItem deliveryAppsItem = null;

            if (partnerItem.DeliveryAppsItemID > 0)
                deliveryAppsItem = deliveryBusiness.ItemGet(partnerItem.DeliveryAppsItemID);
            else
            {
                var deliveryAppsItemID = deliveryBusiness.GetDeliveryAppsItemIDByAlternativeKey(category.DeliveryAppsCategoryID, partnerItem.ItemID);
                if (deliveryAppsItemID != null)
                    deliveryAppsItem = deliveryBusiness.ItemGet((int)deliveryAppsItemID);
            }
            if (deliveryAppsItem == null)
                deliveryAppsItem = new DeliveryAppsItem();

            // SaleValue takes the promotion value and OriginalValue the regular value; the same
            // pair is copied into the partner data.
            deliveryAppsItem.SaleValue = partnerItem.PromotionValue;
            deliveryAppsItem.OriginalValue = partnerItem.ItemValue;
            deliveryAppsItem.DeliveryAppsCategoryID = category.DeliveryAppsCategoryID;
            deliveryAppsItem.Name = partnerItem.Name;
            deliveryAppsItem.Description = partnerItem.Name;
            deliveryAppsItem.ItemID = partnerItem.ItemID;
            deliveryAppsItem.IsActive = true;
            if (deliveryAppsItem.PartnersData == null)
                deliveryAppsItem.PartnersData = new List<DeliveryAppsItemPartnerData>();

            var partnerData = deliveryAppsItem.PartnersData.Find(p => p.Partner == PartnersEnum.MeuMercadoEmCasa);

            if (partnerData == null)
                deliveryAppsItem.PartnersData.Add(buildPartnerData(partnerItem, deliveryAppsItem.DeliveryAppsItemID, partnerItem.IsLinked, partnerItem.ExternalCode));
            else
            {
                // Existing partner data is refreshed only for a new item or a linked one. An
                // unlinked stored item therefore keeps its previous partner data and external code
                // here, until UpdateItem compares them with the partner reply.
                if (deliveryAppsItem.DeliveryAppsItemID == 0 || partnerItem.IsLinked)
                    UpdatePartnerData(partnerItem, partnerData, deliveryAppsItem.DeliveryAppsItemID, partnerItem.IsLinked, partnerItem.ExternalCode);
            }
            deliveryBusiness.ItemSave(deliveryAppsItem);

            // The id is copied back onto partnerItem, so the caller's list reflects the local item
            // that was saved.
            partnerItem.DeliveryAppsItemID = deliveryAppsItem.DeliveryAppsItemID;
            return deliveryAppsItem;
        }

        /// <summary>
        /// Stores the partner id from the reply on both the stock item and the MMC partner data.
        /// Missing partner data is added and the item is always saved. Existing partner data causes
        /// a save only when its active flag or external code differs. For example, stored code
        /// "abc", reply id "abc" and an unchanged link state skip the save.
        /// </summary>
        private void UpdateItem(DeliveryAppsStockedItemsByPartner partnerItem, DeliveryAppsItem deliveryAppsItem, UpdateProductResponse respMMC, DeliveryAppsBusiness deliveryBusiness)
        {
            bool changed = true;
            partnerItem.ExternalCode = respMMC.id;

            var partnerData = deliveryAppsItem.PartnersData.Find(p => p.Partner == PartnersEnum.MeuMercadoEmCasa);

            if (partnerData == null)
                deliveryAppsItem.PartnersData.Add(buildPartnerData(partnerItem, deliveryAppsItem.DeliveryAppsItemID, partnerItem.IsLinked, respMMC.id));
            else
            {
                changed = partnerData.IsActive != partnerItem.IsLinked || partnerData.ExternalCode != respMMC.id;
                if (changed)
                    UpdatePartnerData(partnerItem, partnerData, deliveryAppsItem.DeliveryAppsItemID, partnerItem.IsLinked, respMMC.id);
            }
            if (changed)
                deliveryBusiness.ItemSave(deliveryAppsItem);
        }

        private DeliveryAppsItemPartnerData buildPartnerData(DeliveryAppsStockedItemsByPartner partnerItem, int deliveryAppsItemID, bool isLinked, string externalCode)
        {
            var partnerData = new DeliveryAppsItemPartnerData();
            return UpdatePartnerData(partnerItem, partnerData, deliveryAppsItemID, isLinked, externalCode);
        }

        /// <summary>
        /// ExternalCode and PartnerItemID both receive the same external code, and the entry's
        /// active flag follows the link state passed in.
        /// </summary>
        private DeliveryAppsItemPartnerData UpdatePartnerData(DeliveryAppsStockedItemsByPartner partnerItem, DeliveryAppsItemPartnerData partnerData, int deliveryAppsItemID, bool isLinked, string externalCode)
        {
            partnerData.Partner = PartnersEnum.MeuMercadoEmCasa;
            partnerData.ExternalCode = externalCode;
            partnerData.PartnerItemID = externalCode;
            partnerData.DeliveryAppsItemID = deliveryAppsItemID;
            partnerData.IsActive = isLinked;
            partnerData.OriginalValue = partnerItem.ItemValue;
            partnerData.SaleValue = partnerItem.PromotionValue;
            return partnerData;
        }

        /// <summary>
        /// Returns the category named CATEGORY_NAME, creating it when missing and reading the list
        /// again to obtain its id; if it still cannot be found, an Exception is thrown.
        /// </summary>
        private DeliveryAppsCategory getDeliveryAppsCategory(DeliveryAppsBusiness deliveryBusiness)
        {
            var categoryList = deliveryBusiness.CategoryList();
            var category = categoryList.Find(c => c.Name == CATEGORY_NAME);
            if (category == null)
            {
                int categorySequence = 0;
                // The new category takes the highest existing Sequence, or 0 when there are no
                // categories; for example, sequences 1, 4 and 2 give 4.
                if (categoryList.Count > 0)
                    categorySequence = categoryList.Max(c => c.Sequence);

                deliveryBusiness.CategorySave(new DeliveryAppsCategory { DeliveryAppsCategoryID = 0, Name = CATEGORY_NAME, Status = null, Description = "", IsActive = true, Sequence = categorySequence }, 8);
                categoryList = deliveryBusiness.CategoryList();
                category = categoryList.Find(c => c.Name == CATEGORY_NAME);
                if (category == null)
                    throw new Exception("MMC - Erro cadastrando categoria");
            }
            return category;
        }
    }
}
