/*
 * Links the current install and user to a Venddor marketplace account and turns Venddor purchase
 * orders into ERP purchase data. GetClientIdAtVenddor reuses the stored partner config or, failing
 * that, registers the company through RegisterNewClient and stores the returned ids both as a
 * person attribute and in the partner config. Incoming orders are saved by SavePurchaseOrder as
 * serialized JSON in partner transactions of type RECEBIDA. The summary methods read them back
 * through BuildPurchaseOrderSummary for preview. ImportPurchaseOrder turns one order into a
 * PurchaseOrder, using HandleItemImport for each product and SearchAddress to pick company
 * addresses.
 */
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Financial;
using RalsaZo.Business.Person;
using RalsaZo.Business.Security;
using RalsaZo.Business.Tax;
using RalsaZo.DataAccess.Person;
using RalsaZo.DataAccess.Tax;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.General;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Venddor;
using RalsaZo.Models.Person;
using RalsaZo.Models.Purchase;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using RalsaZo.DataAccess.Partners;
using System.Runtime.CompilerServices;
using Dapper;
using JWT;

namespace RalsaZo.Business.Partners.Venddor
{
    /// <summary>
    /// Each business helper is built from the same install attributes and logger this class
    /// receives, so all lookups run against the same install.
    /// </summary>
    public class VenddorBusiness
    {

        /// <summary>
        /// Supplies the install's ClientId, which is sent to Venddor and put into the client
        /// identification, and is passed to every business helper this class creates.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// Person attribute id under which GetClientIdAtVenddor stores the Venddor user_id returned
        /// at registration.
        /// </summary>
        private const int VENDDOR_PERSONAL_ATTRIBUTE = 174;

        /// <summary>
        /// Created once in the constructor and used by SavePurchaseOrder to persist received
        /// orders.
        /// </summary>
        private PartnerTransactionBusiness partnerTransactionBusiness;
        public VenddorBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;

            this.partnerTransactionBusiness = new PartnerTransactionBusiness(installAttributes, logger);
        }

        /// <summary>
        /// Wraps GetClientIdAtVenddor and adds the install's ClientId and the local user id. A
        /// failure from that call is passed on unchanged through BuildFail, so no identification is
        /// built without a registered Venddor account.
        /// </summary>
        public ServiceResult<VenddorClientIdentification> BuildClientIdentification(int userId)
        {
            var company = this.GetClientIdAtVenddor(userId);

            if (!company.Success)
                return ServiceResult<VenddorClientIdentification>.BuildFail(company);

            return ServiceResult<VenddorClientIdentification>.BuildSuccess(new VenddorClientIdentification()
            {
                Installid = this.installAttributes.ClientId,
                UserId = userId,
                VenddorUserId = company.Result.UserId,
                VenddorProfile = company.Result.ProfileId
            });
        }

        /// <summary>
        /// Returns the stored Venddor config as soon as it has both a non-empty ProfileId and a
        /// non-zero UserId. Otherwise it validates the user and company, registers them at Venddor,
        /// and saves the new ids. Because the ids are saved, the next call returns early and does
        /// not register again.
        /// </summary>
        public ServiceResult<VenddorCompanyPartnerConfig> GetClientIdAtVenddor(int userId)
        {
            var userBusiness = new UserBusiness(this.installAttributes, this.logger);
            var personBusiness = new PersonBusiness(this.installAttributes, this.logger);
            var partnersBusiness = new PartnersBusiness(this.installAttributes, this.logger);
            var companyBusiness = new CompanyBusiness(this.installAttributes, this.logger);

            var venddorPartnerConfig = partnersBusiness.CompanyPartnerConfigGetEx<VenddorCompanyPartnerConfig>(PartnersEnum.Venddor);

            // Se ja existe uma conf, devolve ela.
            if (venddorPartnerConfig.Config != null
                && !string.IsNullOrEmpty(venddorPartnerConfig.Config.ProfileId)
                && venddorPartnerConfig.Config.UserId != 0)
            {
                return ServiceResult<VenddorCompanyPartnerConfig>.BuildSuccess(venddorPartnerConfig.Config);
            }

            // Valida o usuario
            var user = userBusiness.Get(userId);
            if (user == null)
            {
                return ServiceResult<VenddorCompanyPartnerConfig>.BuildFail("Usuário inválido.");
            }

            // Valida a empresa
            var company = companyBusiness.Get(false);
            if (company == null)
            {
                return ServiceResult<VenddorCompanyPartnerConfig>.BuildFail("Empresa não encontrada.");
            }

            // RegisterNewClient falls back to the first entry of Addresses when there is no
            // billing address, so the address list is loaded here when neither one is present.
            if (company?.BillingAddress == null && company?.Addresses == null)
            {
                company.Addresses = companyBusiness.ListAddress(false);
            }

            // Email de contato da pessoa
            var person = personBusiness.Get(user.PersonID);

            // Faz o request de novo cliente
            var newClientResult = this.RegisterNewClient(user, person?.Email, company, venddorPartnerConfig.Config, company == null ? null : companyBusiness.GetCNAES(Application.OnlyNumbers(company.CNPJ)));
            // A failed registration returns before anything is saved, so the stored config stays
            // as it was and a later call tries to register again.
            if (!newClientResult.Success)
            {
                return ServiceResult<VenddorCompanyPartnerConfig>.BuildFail(newClientResult);
            }

            // Salva
            personBusiness.SavePersonAttribute(0, user.PersonID, VENDDOR_PERSONAL_ATTRIBUTE, newClientResult.Result.user_id.ToString());

            // PartnerID is set before saving so that the config is written under the Venddor
            // partner, which is where the CompanyPartnerConfigGetEx call above reads it.
            venddorPartnerConfig.PartnerID = PartnersEnum.Venddor;
            venddorPartnerConfig.Config.UserId = newClientResult.Result.user_id;
            venddorPartnerConfig.Config.ProfileId = newClientResult.Result.profile_id;
            partnersBusiness.CompanyPartnerConfigSaveEx<VenddorCompanyPartnerConfig>(venddorPartnerConfig);

            return ServiceResult<VenddorCompanyPartnerConfig>.BuildSuccess(venddorPartnerConfig.Config);
        }

        /// <summary>
        /// Stores the raw order as JSON in a new partner transaction keyed by a fresh GUID, with
        /// the Venddor order id as the external reference. The RECEBIDA type is what
        /// GetPurchaseOrdersSummary filters on later.
        /// </summary>
        public void SavePurchaseOrder(VenddorOrder order, string venddorOrderId)
        {
            PartnerTransaction partnerTransaction = new PartnerTransaction();
            partnerTransaction.TransactionID = Guid.NewGuid().ToString();
            partnerTransaction.ExternalReference = venddorOrderId;
            partnerTransaction.PartnerID = PartnersEnum.Venddor;
            partnerTransaction.JsonResponse = JsonHelper.Serialize(order);
            // The TransactionCpfCnpj field holds a readable label with the local receive time, not
            // a document number.
            partnerTransaction.TransactionCpfCnpj = "Ordem de Compra Marketplace recebido " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            partnerTransaction.TransactionType = PartnerTransactionType.RECEBIDA;
            this.partnerTransactionBusiness.Save(partnerTransaction);
        }

        /// <summary>
        /// Builds one summary for each RECEBIDA Venddor transaction, in the order the list returns
        /// them. With tryMap the summaries also try to match suppliers and items, which costs extra
        /// lookups for every order.
        /// </summary>
        public List<ExternalPurchaseOrderSummary> GetPurchaseOrdersSummary(bool tryMap)
        {
            var partnerTransactionBusiness = new PartnerTransactionBusiness(installAttributes, logger);
            List<ExternalPurchaseOrderSummary> purchaseOrderList = new List<ExternalPurchaseOrderSummary>();
            partnerTransactionBusiness.GetListByTransactionType(PartnersEnum.Venddor, PartnerTransactionType.RECEBIDA, false).ForEach(t =>
            {
                // The database PartnerTransactionID is passed along so that the preview can later
                // refer back to the stored JSON.
                purchaseOrderList.Add(this.BuildPurchaseOrderSummary(JsonHelper.Deserialize<VenddorOrder>(t.JsonResponse), t.PartnerTransactionID, tryMap));
            });

            return purchaseOrderList;
        }

        /// <summary>
        /// Loads one stored transaction by id and builds its summary. If the JSON does not
        /// deserialize into an order, an error is logged with the raw JSON and an exception is
        /// thrown instead of returning an empty summary.
        /// </summary>
        public ExternalPurchaseOrderSummary MapInfraCommerceOrder(int partnerTransactionId, bool tryMap)
        {
            var partnerTransactionDataAccess = new PartnerTransactionDataAccess(installAttributes, this.logger);
            var partnerTransaction = partnerTransactionDataAccess.Get(partnerTransactionId);
            var order = JsonHelper.Deserialize<VenddorOrder>(partnerTransaction.JsonResponse);
            if (order == null)
            {
                this.logger.WriteError(null, string.Format("Os dados não representam uma ordem de compra importada {0}", partnerTransactionId), "JSON: " + partnerTransaction.JsonResponse, MethodBase.GetCurrentMethod());
                throw new Exception("Os dados não representam uma ordem de compra importada.");
            }

            return this.BuildPurchaseOrderSummary(order, partnerTransactionId, tryMap);
        }

        /// <summary>
        /// Builds a preview from an order without saving anything. IsMapped only mirrors the tryMap
        /// flag and does not tell whether a supplier or item was actually found.
        /// </summary>
        private ExternalPurchaseOrderSummary BuildPurchaseOrderSummary(VenddorOrder order, int partnerTransactionId, bool tryMap)
        {
            ExternalPurchaseOrderSummary purchaseOrderSummary = new ExternalPurchaseOrderSummary();
            purchaseOrderSummary.PartnerTransactionId = partnerTransactionId;
            purchaseOrderSummary.IsMapped = tryMap;
            // The name of the first product group is used as the seller name. With no groups the
            // placeholder text is used, and with tryMap that placeholder is also what the supplier
            // search looks for.
            purchaseOrderSummary.SellerName = order.product_groups?.Length > 0 ? order.product_groups[0].name : "Não cadastrado.";

            if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
            
            // The preview date is the moment the summary is built, not the order's own timestamp.
            purchaseOrderSummary.PurchaseDate = DateTime.Now;

            // The total is parsed with en-US rules, so "1,234.50" gives 1234.50. Text that cannot
            // be parsed gives 0 instead of throwing.
            if (decimal.TryParse(order.total, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"), out decimal total))
            {
                purchaseOrderSummary.TotalAmount = total;
            }
            else
            {
                purchaseOrderSummary.TotalAmount = 0;
            }

            // Tentar mapear o fornecedor
            if (tryMap)
            {
                var supplierBusiness = new SupplierBusiness(installAttributes, logger);
                // Only the first page of 20 suppliers matching the seller name is searched, and
                // the first result is taken. With no match Supplier stays unset.
                var supplierLst = supplierBusiness.GetPagedList(1, 20, purchaseOrderSummary.SellerName);
                if (supplierLst.Items.Count > 0)
                {
                    purchaseOrderSummary.Supplier = supplierLst.Items.FirstOrDefault();
                }
            }

            // Buscar produtos para mostrar no modal do preview
            var itemBusiness = new ItemBusiness(this.installAttributes, this.logger);
            purchaseOrderSummary.Items = new List<ExternalItem>();
            // Each product entry becomes one preview line. SKU comes from product_id and EAN from
            // item_id, and with tryMap item_id is looked up as a barcode.
            order.products.AsList().ForEach(dict =>
            {
                ExternalItem externalItem = new ExternalItem();
                externalItem.SKU = dict.Value.product_id;
                externalItem.EAN = dict.Value.item_id;
                externalItem.name = dict.Value.extra?.product;
                externalItem.RalsazoItem = tryMap ? itemBusiness.GetByBarcode(dict.Value.item_id) : null; 

                // If amount or price cannot be parsed, Quantity or UnitPrice keeps its default
                // value and the line is still added.
                if (decimal.TryParse(dict.Value.amount, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"), out decimal qtd))
                {
                    externalItem.Quantity = qtd;
                }

                if (decimal.TryParse(dict.Value.price, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"), out decimal unitPrice))
                {
                    externalItem.UnitPrice = unitPrice;
                }

                purchaseOrderSummary.Items.Add(externalItem);
            });

            return purchaseOrderSummary;
        }

        /// <summary>
        /// Importa uma ordem de compra do VENDDOR (JSON dentro da transaction partner) e transforma em componente de compra do ERP.
        /// </summary>
        public PurchaseOrder ImportPurchaseOrder(string stringOrder, int partnerTransactionId)
        {
            PurchaseOrder purchaseOrder = new PurchaseOrder();
            VenddorOrder venddorOrder = JsonHelper.Deserialize<VenddorOrder>(stringOrder);

            if (venddorOrder == null)
            {
                // Unreadable JSON stops the import here, before any nature is created or any
                // supplier link is saved.
                throw new Exception("Ordem de compra inválida (texto salvo não foi possível ser convertido para uma ordem)");
            }

            purchaseOrder.PurchaseOrigin = Models.Purchase.PurchaseOrigin.WITH_FINANCIAL;
            purchaseOrder.PartnerTransactionID = partnerTransactionId;

            var companyConfiguration = new CompanyConfigurationBusiness(this.installAttributes, this.logger).Get(1);

            // Natureza
            #region NATUREZA DE OPERAÇÃO
            var transactionNatureBusiness = new TransactionNatureBusiness(this.installAttributes, this.logger);
            var natureList = transactionNatureBusiness.List();
            var nature = new TransactionNature();

            // Looks for an existing nature with code "IMP". If none is found, an inactive system
            // nature is inserted and its new id is used.
            nature = natureList.FirstOrDefault(x => x.Code == "IMP");

            if (nature == null)
            {

                nature = new TransactionNature() { Code = "IMK", Name = "IMPORTAÇÃO Marketplace", Description = "Importação Marketplace via Webhook Venddor", OperationTypeID = 1, OperationType = "Entrada", IsActive = false, ActiveValue = "Não", IsWithinState = false, IsOwnEmitter = false, IsSystem = true, Origin = 0 };
                nature.TransactionNatureID = new TransactionNatureDataAccess(installAttributes, logger).Insert(nature, null);
            }

            // The nature is read again by id so that both paths end with the same fully loaded
            // record.
            nature = transactionNatureBusiness.Get(nature.TransactionNatureID);
            #endregion

            // The supplier comes from the order object itself. Without one, a placeholder with
            // SupplierID -1 is used, and HandleItemImport then skips every supplier-item lookup
            // and save.
            var supplier = venddorOrder.supplierRalsaZo;
            if (supplier == null)
            {
                supplier = new Supplier();
                supplier.SupplierID = -1;
            }

            purchaseOrder.SupplierID = supplier.SupplierID;
            purchaseOrder.Supplier = supplier;

            // The timestamp is read as milliseconds since the Unix epoch, so "1000" gives
            // 1970-01-01 00:00:01. An empty timestamp leaves the default DateTime.
            purchaseOrder.IssueDate = !string.IsNullOrEmpty(venddorOrder.timestamp) ? new DateTime(1970, 1, 1, 0, 0, 0).AddMilliseconds(Double.Parse(venddorOrder.timestamp)) : default(DateTime);

            // Buscar endereços da mkt
            var companyAddressList = new CompanyBusiness(installAttributes, logger).ListAddress(false);

            // Faturamento
            purchaseOrder.BillingAddress = SearchAddress(companyAddressList, (venddorOrder.b_address + venddorOrder.b_address_2).ToLower(), venddorOrder.b_city.ToLower(), x => x.IsDefaultBillingAddress);
            if (purchaseOrder.BillingAddress != null)
            {
                purchaseOrder.BillingAddressID = purchaseOrder.BillingAddress.CompanyAddressID;
            }

            // Delivery
            purchaseOrder.DeliveryAddress = SearchAddress(companyAddressList, (venddorOrder.b_address + venddorOrder.b_address_2).ToLower(), venddorOrder.b_city.ToLower(), x => x.IsDefaultDeliveryAddress);
            if (purchaseOrder.DeliveryAddress != null)
            {
                purchaseOrder.DeliveryAddressID = purchaseOrder.DeliveryAddress.CompanyAddressID;
            }

            // Total and shipping are parsed with the current culture and throw on invalid text,
            // unlike the en-US TryParse used in the preview.
            purchaseOrder.Total = decimal.Parse(venddorOrder.total);
            purchaseOrder.GeneralDiscount = venddorOrder.discount;
            purchaseOrder.Shipping = decimal.Parse(venddorOrder.shipping_cost);
            purchaseOrder.Subtotal = venddorOrder.subtotal;
            purchaseOrder.Status = Models.Purchase.PurchaseOrderStatusEnum.Finalizado;


            // PAGAMENTO (Criar condição e forma de pagamento)
            purchaseOrder.PaymentTypeID = -1;
            purchaseOrder.PaymentType = new PaymentType() { PaymentTypeID = -1, Name = "IMPORTADO XML" };

            purchaseOrder.PaymentConditionID = -1;
            purchaseOrder.PaymentCondition = new PaymentCondition() { PaymentConditionID = -1, Name = "IMPORTADO XML", PaymentTypeID = -1 };
         
            purchaseOrder.Installments = new List<PurchaseOrderInstallment>();

            var itemBusiness = new ItemBusiness(this.installAttributes, this.logger);
            var supplierItemBusiness = new SupplierItemBusiness(this.installAttributes, this.logger);

            purchaseOrder.Items = new List<PurchaseOrderItem>();
            purchaseOrder.ImportedItems = new List<ImportItem>();
            bool existsStockCompositeItem = false;
            int itemCount = 0;
          
            // itemCount is incremented before each call, so items are numbered from 1 in
            // dictionary order. The composite flag is OR-ed, so a single composite product is
            // enough to set it.
            venddorOrder.products.Keys.ToList().ForEach(productEAN =>
            {
                var product = venddorOrder.products[productEAN];
                HandleItemImport(product, purchaseOrder, out bool existsStockCompositeItemWrapper, supplier, ++itemCount, itemBusiness, supplierItemBusiness
                );
                existsStockCompositeItem = existsStockCompositeItem || existsStockCompositeItemWrapper;
            });

            // Se tiver produtos associados (composto), recalcula os totais.
            if (existsStockCompositeItem)
            {
                decimal subTotal = 0;

                if (purchaseOrder.Items?.Count > 0)
                {
                    for (int i = 0; i < purchaseOrder.Items.Count; i++)
                    {
                        subTotal += purchaseOrder.Items[i].Total;
                    }
                }

                if (purchaseOrder.ImportedItems?.Count > 0)
                {
                    for (int i = 0; i < purchaseOrder.ImportedItems.Count; i++)
                    {
                        subTotal += purchaseOrder.ImportedItems[i].Subtotal;
                    }
                }


                purchaseOrder.Subtotal = subTotal;
                purchaseOrder.Total = purchaseOrder.Subtotal + purchaseOrder.GeneralTaxes - purchaseOrder.GeneralDiscount;
                purchaseOrder.Installments = new List<PurchaseOrderInstallment>();
            }

            return purchaseOrder;
        }

        /// <summary>
        /// OrderByDescending on the bool predicate puts matching defaults first, so the default
        /// address wins a tie. An address matches when its Address, Number and Complement joined
        /// without separators equal the street text, and its city matches too.
        /// </summary>
        private CompanyAddress SearchAddress(List<CompanyAddress> companyAddressList, string street, string city, Func<CompanyAddress, bool> validate)
        {
            return companyAddressList.OrderByDescending(validate).FirstOrDefault(a => ((a.Address.Trim() + a.Number.Trim() + a.Complement.Trim()).ToLower() == street && a.City.Trim().ToLower() == city));
        }

        /// <summary>
        /// Finds the item in this order: the one already set on the product, then the item_id used
        /// as a barcode, then the product_id used as a supplier item code. A link between supplier
        /// and item is created when an item is found without one.
        /// </summary>
        private void HandleItemImport(ProductItem product, PurchaseOrder purchaseOrder, out bool existsStockCompositeItem, Supplier supplier, int itemCount, ItemBusiness itemBusiness, SupplierItemBusiness supplierItemBusiness)
        {
            existsStockCompositeItem = false;
            SupplierItem supplierItem = null;
            Item item = product.ralsaZoItem;
            if (item == null && !string.IsNullOrEmpty(product.item_id))
            {
                item = itemBusiness.GetByBarcode(product.item_id);
            }

            // Supplier items are only looked up for a real supplier, which means an id greater
            // than 0, so the -1 placeholder never matches.
            if (!string.IsNullOrEmpty(product.product_id) && supplier.SupplierID > 0)
            {
                supplierItem = supplierItemBusiness.GetBySupplierItemCode(supplier.SupplierID,product.product_id);
            }

            if((supplierItem != null) && (item == null))
            {
                item = itemBusiness.Get(supplierItem.ItemID);
            }

            if((supplierItem == null) && (item != null))
            {
                supplierItem = new SupplierItem { SupplierID = supplier.SupplierID, SupplierItemCode = product.product_id, ItemCode = item.BarCode };
                supplierItem.ItemID = item.ItemID;
                // With the placeholder supplier the new link stays in memory only and keeps
                // SupplierItemID 0.
                if (supplier.SupplierID > 0)
                {
                    supplierItem = supplierItemBusiness.Save(supplierItem);
                }
            }

            if (item != null)
            {
                product.ralsaZoItem = item;
                
                // Verificando se já tem ficha técnica com o composto ativo e pula o processo da ftc para não duplicar os itens
                if (item != null && item.InMoveStockComposite && item.ItemCompositeList?.Count > 0)
                {
                    for (int i = 0; i < item.ItemCompositeList.Count; i++)
                    {
                        Item compositeItem = null;
                        // Each component is loaded fully to get its stock flag and unit. The cost,
                        // however, comes from the composite list entry's own Item.
                        compositeItem = new ItemBusiness(this.installAttributes, this.logger).Get(item.ItemCompositeList[i].ItemID);

                        var totalQtd = Decimal.Parse(product.amount);
                        purchaseOrder.Items.Add(new PurchaseOrderItem()
                        {
                            Item = compositeItem,
                            Amount = totalQtd * item.ItemCompositeList[i].Quantity,
                            Value = item.ItemCompositeList[i].Item.Cost,
                            Total = (totalQtd * item.ItemCompositeList[i].Quantity * item.ItemCompositeList[i].Item.Cost),
                            Subtotal = (totalQtd * item.ItemCompositeList[i].Quantity * item.ItemCompositeList[i].Item.Cost),
                            ApplyDiscountPercentage = false,
                            InStock = compositeItem.InStock,
                            ItemUnit = compositeItem.ItemUnit,
                            ItemUnitID = compositeItem.ItemUnitID,
                            SupplierItem = supplierItem,
                            SupplierItemID = supplierItem != null ? supplierItem.SupplierItemID : 0

                        });
                    }

                    existsStockCompositeItem = true;
                }
                else
                {
                    // Verificar se usa grade
                    var IsGridProduct = item.InGrid && item.BarCode == product.item_id;

                    product.ralsaZoItem = item;
                    // The 1-based position links this line back to its place in the order.
                    item.nItemImported = itemCount;
                    purchaseOrder.Items.Add(new PurchaseOrderItem()
                    {
                        Item = item,
                        ItemID = item.ItemID,
                        Amount = Decimal.Parse(product.amount),
                        Value = Decimal.Parse(product.price),
                        Discount = product.extra?.discount ?? 0,
                        Total = product.subtotal,
                        Subtotal = product.subtotal,
                        ApplyDiscountPercentage = false,
                        InStock = item.InStock,
                        ItemUnit = IsGridProduct ? new ItemUnitBusiness(installAttributes, logger).Get(item.ItemUnitID) : item.ItemUnit,
                        ItemUnitID = IsGridProduct ? 1 : item.ItemUnitID,
                        SupplierItem = supplierItem,
                        SupplierItemID = supplierItem != null ? supplierItem.SupplierItemID : 0,
                        ItemGridID = IsGridProduct ? default : item.ItemGridID

                    });

                }
            }
            else
            {
                // Products that no item matched become import lines with unit "UN" and unit id 1,
                // and the tax fields are left empty to be filled in later.
                ImportItem importItem = new ImportItem()
                {
                    nItemImported = itemCount,
                    Name = product.extra?.product,
                    BarCode = product.item_id,
                    InternalCode = product.product_id,
                    Quantity = Decimal.Parse(product.amount),
                    Value = Decimal.Parse(product.price),
                    Discount = product.extra?.discount ?? 0,
                    Subtotal = product.subtotal,
                    CstID = 0,
                    NcmID = null,
                    CestID = null,
                    ItemUnit = "UN",
                    ItemUnitID = 1,
                    SupplierID = supplier.SupplierID,
                    InGrid = item?.InGrid ?? false
                };

                purchaseOrder.ImportedItems.Add(importItem);
            }
        }

        /// <summary>  
        /// Registra um Cliente no VENDDOR.
        /// </summary>
        private ServiceResult<NewClientResponse> RegisterNewClient(User user, string personEmail, Company company, VenddorCompanyPartnerConfig venddorPartnerConfig, List<CnpjDataCNAE> cnaes)
        {
            // Endereco é opcional, logo ele pega o de faturamento, se nulo pega o primeiro.
            CompanyAddress address = company.BillingAddress ?? company.Addresses.FirstOrDefault();
            var request = new NewClientRequest
            {
                user_type = "C", // Usuario: C = Empresa. P = Cliente.
                company_id = venddorPartnerConfig?.UserId ?? 0, // Caso nao exista nenhuma empresa no cadastro enviamos company_id = 0 para quando o cliente for registrado, o usuario seja automaticamente o administrador da empresa no venddor.
                fields = company == null ? null : new Fields { CNPJ = Application.OnlyNumbers(company.CNPJ) },
                ec_user_ids = user.UserID.ToString(), // Código do usuario relacioando a ec gold,silver
                ec_install_id = this.installAttributes.ClientId.ToString(),
                email = personEmail ?? user.Email ?? company?.Email, // Email de contato da Empresa.
                name = company.AlternativeName, // Nome fantasia.
                company = company.Name, // Razão Social
                segmento = MapRalsaZoSegmentToVenddorSegment(company.SegmentID), // Segmento
                phone = company.Phone,
                cnae_principal = Application.OnlyNumbers(cnaes.FirstOrDefault(c => c.IsMain)?.Code ?? cnaes.FirstOrDefault()?.Code),
                inscricaoestadual = string.IsNullOrEmpty(company.IE) ? "0" : company.IE,
                contribuinte_icms = string.IsNullOrEmpty(company.IE) ? 2 : 1,
                responsavel = user.Name,
                //Endereço
                s_address = (address?.Address + ", " + address?.Number + " " + address?.Complement),
                s_state = address?.State,
                s_city = address?.City,
                s_district = address?.District,
                s_zipcode = address?.ZipCode,
                s_phone = company.Phone
            };
            
            var api = new VenddorApi(this.installAttributes, this.logger);
            return api.RequestNewClient(request);
        }

        /// <summary>
        /// Maps local segment ids to Venddor segments. A null id, 4, or any id not listed, such as
        /// 7, gives Outros.
        /// </summary>
        private CompanySegment MapRalsaZoSegmentToVenddorSegment(int? segmentID)
        {
            if (!segmentID.HasValue) return CompanySegment.Outros;
         
            switch (segmentID.Value)
            {
                case 1: return CompanySegment.Mercados_Emporios;
                case 2: return CompanySegment.Casa_Construcao;
                case 3: return CompanySegment.Informatica_Games_Eletronicos;
                case 5: return CompanySegment.Roupas_Calcados_Acessorios;
                case 6: return CompanySegment.Farmarcias_Clinicas_Perfumarias;
                case 8: return CompanySegment.Veterinarias_PetShop;
                case 9: return CompanySegment.PrestadoresServico;
                case 11: return CompanySegment.SaloesBeleza_ClinicasEsteticas_Spa;
                case 12: return CompanySegment.Bares_Restaurantes_Lanchonetes_Padarias;
                case 14: return CompanySegment.Bancas_Graficas_Papelaria;
                case 36: return CompanySegment.OficinasMecanicas_Assistencias;
                case 4:
                default: return CompanySegment.Outros;
            }
        }
    }
}
