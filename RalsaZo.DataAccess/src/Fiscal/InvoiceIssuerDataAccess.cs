/*
 * Reads and updates the data used to issue fiscal invoices, going through named stored procedures.
 * Most public methods put the installation's ClientId and their arguments into Dapper
 * DynamicParameters, run one procedure through the Database helpers, and return mapped rows, a
 * scalar or nothing. The three client-info updates share one shape: fixed fields, tax documents
 * picked by person type, then a billing block and a delivery block. Item fiscal data and
 * installment dates go as table-valued parameters built from DataTables. GetInvoiceOrder picks a
 * loader by origin, and each loader checks the ID, calls another data access class and throws when
 * nothing comes back.
 */
#region

using Dapper;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.ZenvoVo;
using RalsaZo.Models.Person;
using RalsaZo.Models.Pos;
using RalsaZo.Models.Sale;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using Coupon = RalsaZo.Models.Pos.Coupon;

#endregion

namespace RalsaZo.DataAccess.Fiscal
{
    public class InvoiceIssuerDataAccess
    {
        /// <summary>
        /// Its ClientId is sent with every stored procedure call in this class, and the object
        /// itself is passed on to the data access classes created in the order loaders.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Passed to every Database call and to the nested data access objects, so their logging
        /// goes to the same sink.
        /// </summary>
        private readonly ILogger logger;

        public InvoiceIssuerDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// The enum is cast to int so the procedure receives its numeric value; the source type and
        /// source ID together select which document's items are returned.
        /// </summary>
        public List<Item> GetItems(InvoiceSourceEnum invoiceSource, int sourceID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("InvoiceSource", (int)invoiceSource);
            parameters.Add("SourceID", sourceID);
            //
            return Database.Query<Item>("InvoiceIssuerGetItems", parameters, logger);
        }

        /// <summary>
        /// Here the enum value goes under the name SourceID and the source ID under OrderID, unlike
        /// GetItems. Renaming either one changes which procedure parameter receives the value.
        /// </summary>
        public List<InvoiceIssueSummary> GetInvoiceIssueSummaryList(InvoiceSourceEnum invoiceSource, int sourceID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("SourceID", (int)invoiceSource);
            parameters.Add("OrderID", sourceID);
            //
            return Database.Query<InvoiceIssueSummary>("InvoiceIssuerGetInvoiceIssueSummaryList", parameters, logger);
        }

        /// <summary>
        /// Looks up a single XML summary by invoice ID for this installation, through the
        /// single-or-default query helper.
        /// </summary>
        public InvoiceXmlSummary GetInvoiceXmlSummary(int invoiceID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("InvoiceID", invoiceID);
            //
            return Database.QuerySingleOrDefault<InvoiceXmlSummary>("InvoiceIssuerGetInvoiceXmlSummary", parameters, logger);
        }

        /// <summary>
        /// Writes client data onto a sale order. Person type 1 sends CPF and DocumentNumber, and
        /// any other value sends CNPJ and IE. Null or empty document strings are left out rather
        /// than sent as null, so the procedure sees its own default for them. Only this variant
        /// sends IcmsContributorTypeID.
        /// </summary>
        public void UpdateSaleOrderClientInfo(int clientID, string officialName, int personEntityType, string cpf, string documentNumber, string cnpj,
                                             string ie, string suframa, int saleOrderID, ClientAddress billingAddress, ClientAddress deliveryAddress, 
                                             int IcmsContributorTypeID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("SaleOrderID", saleOrderID);
            parameters.Add("ClientID", clientID);
            parameters.Add("OfficialName", officialName);
            parameters.Add("PersonEntityType", personEntityType);
            parameters.Add("IcmsContributorTypeID", IcmsContributorTypeID);
            //
            if (personEntityType == 1)
            {
                // Each document is checked on its own. With personEntityType 1, a CPF of "" and a
                // DocumentNumber of "123" send only DocumentNumber.
                if (!string.IsNullOrEmpty(cpf))
                {
                    parameters.Add("Cpf", cpf);
                }
                //
                if (!string.IsNullOrEmpty(documentNumber))
                {
                    parameters.Add("DocumentNumber", documentNumber);
                }
            }
            else
            {
                // Any person type other than 1, including 0 or a value out of range, takes this
                // branch, and any CPF or DocumentNumber passed in is ignored.
                if (!string.IsNullOrEmpty(cnpj))
                {
                    parameters.Add("Cnpj", cnpj);
                }
                //
                if (!string.IsNullOrEmpty(ie))
                {
                    parameters.Add("Ie", ie);
                }
            }
            //
            if (!string.IsNullOrEmpty(suframa))
            {
                // Suframa is checked outside the person-type branch, so either kind of client can
                // send it.
                parameters.Add("Suframa", suframa);
            }

            //Billing Address
            parameters.Add("BillingAddressID", billingAddress.ClientAddressID);
            // The address fields are added even when null, unlike the documents above. A null
            // billingAddress or deliveryAddress throws here, before the database is called.
            parameters.Add("BillingAddress", billingAddress.Address);
            parameters.Add("BillingNumber", billingAddress.Number);
            parameters.Add("BillingComplement", billingAddress.Complement);
            parameters.Add("BillingDistrict", billingAddress.District);
            parameters.Add("BillingCity", billingAddress.City);
            parameters.Add("BillingState", billingAddress.State);
            parameters.Add("BillingCountry", billingAddress.Country);
            parameters.Add("BillingZipcode", billingAddress.Zipcode);
            parameters.Add("BillingCityIbgeCode", billingAddress.CityIbgeCode);
            parameters.Add("BillingStateIbgeCode", billingAddress.StateIbgeCode);

            //Dlivery Address
            parameters.Add("DeliveryAddressID", deliveryAddress.ClientAddressID);
            // Same eleven fields as the billing block, under the Delivery prefix. The caller may
            // pass the same object for both addresses.
            parameters.Add("DeliveryAddress", deliveryAddress.Address);
            parameters.Add("DeliveryNumber", deliveryAddress.Number);
            parameters.Add("DeliveryComplement", deliveryAddress.Complement);
            parameters.Add("DeliveryDistrict", deliveryAddress.District);
            parameters.Add("DeliveryCity", deliveryAddress.City);
            parameters.Add("DeliveryState", deliveryAddress.State);
            parameters.Add("DeliveryCountry", deliveryAddress.Country);
            parameters.Add("DeliveryZipcode", deliveryAddress.Zipcode);
            parameters.Add("DeliveryCityIbgeCode", deliveryAddress.CityIbgeCode);
            parameters.Add("DeliveryStateIbgeCode", deliveryAddress.StateIbgeCode);
            //
            Database.Execute("InvoiceIssuerUpdateSaleOrderClientInfo", parameters, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Same layout as the sale order update, but sourceID is sent as CouponID and no ICMS
        /// contributor type is sent.
        /// </summary>
        public void UpdateCouponClientInfo(int clientID, string officialName, int personEntityType, string cpf, string documentNumber, string cnpj,
                                            string ie, string suframa, int sourceID, ClientAddress billingAddress, ClientAddress deliveryAddress)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("CouponID", sourceID);
            parameters.Add("ClientID", clientID);
            parameters.Add("OfficialName", officialName);
            parameters.Add("PersonEntityType", personEntityType);
            //
            if (personEntityType == 1)
            {
                if (!string.IsNullOrEmpty(cpf))
                {
                    parameters.Add("Cpf", cpf);
                }
                //
                if (!string.IsNullOrEmpty(documentNumber))
                {
                    parameters.Add("DocumentNumber", documentNumber);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(cnpj))
                {
                    parameters.Add("Cnpj", cnpj);
                }
                //
                if (!string.IsNullOrEmpty(ie))
                {
                    parameters.Add("Ie", ie);
                }
            }
            //
            if (!string.IsNullOrEmpty(suframa))
            {
                parameters.Add("Suframa", suframa);
            }

            //Billing Address
            parameters.Add("BillingAddressID", billingAddress.ClientAddressID);
            parameters.Add("BillingAddress", billingAddress.Address);
            parameters.Add("BillingNumber", billingAddress.Number);
            parameters.Add("BillingComplement", billingAddress.Complement);
            parameters.Add("BillingDistrict", billingAddress.District);
            parameters.Add("BillingCity", billingAddress.City);
            parameters.Add("BillingState", billingAddress.State);
            parameters.Add("BillingCountry", billingAddress.Country);
            parameters.Add("BillingZipcode", billingAddress.Zipcode);
            parameters.Add("BillingCityIbgeCode", billingAddress.CityIbgeCode);
            parameters.Add("BillingStateIbgeCode", billingAddress.StateIbgeCode);

            //Dlivery Address
            parameters.Add("DeliveryAddressID", deliveryAddress.ClientAddressID);
            parameters.Add("DeliveryAddress", deliveryAddress.Address);
            parameters.Add("DeliveryNumber", deliveryAddress.Number);
            parameters.Add("DeliveryComplement", deliveryAddress.Complement);
            parameters.Add("DeliveryDistrict", deliveryAddress.District);
            parameters.Add("DeliveryCity", deliveryAddress.City);
            parameters.Add("DeliveryState", deliveryAddress.State);
            parameters.Add("DeliveryCountry", deliveryAddress.Country);
            parameters.Add("DeliveryZipcode", deliveryAddress.Zipcode);
            parameters.Add("DeliveryCityIbgeCode", deliveryAddress.CityIbgeCode);
            parameters.Add("DeliveryStateIbgeCode", deliveryAddress.StateIbgeCode);
            //
            Database.Execute("InvoiceIssuerUpdateCouponClientInfo", parameters, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Sends every item's fiscal fields to the database in one procedure call. A null or empty
        /// list still runs the procedure, with an empty table.
        /// </summary>
        public void UpdateItemsFiscalInfo(List<Item> itemList)
        {
            var itemsFiscalInfoListParameter = CreateItemsFiscalInfoListParameter(itemList);
            //
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            // The type name must match a user-defined table type in the database, and its columns
            // must match the DataTable built below.
            parameters.Add("ItemsFiscalInfoList", Database.GetTableValueParameter(itemsFiscalInfoListParameter, "dbo.InvoiceIssuerItemsFiscalInfoTableType"));
            //
            Database.Execute("InvoiceIssuerUpdateItemsFiscalInfo", parameters, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Rows are added by position, so the column order and types here must follow the table
        /// type. A null or empty list yields a table with columns and no rows.
        /// </summary>
        private DataTable CreateItemsFiscalInfoListParameter(List<Item> Items)
        {
            var itemsDataTable = new DataTable();
            itemsDataTable.Columns.Add("ItemID", typeof(int));
            itemsDataTable.Columns.Add("InNf", typeof(bool));
            itemsDataTable.Columns.Add("NcmID", typeof(int));
            itemsDataTable.Columns.Add("CstID", typeof(int));
            itemsDataTable.Columns.Add("TaxItemTypeID", typeof(int));
            if (Items != null && Items.Count > 0)
            {
                foreach (var item in Items)
                {
                    // The values follow the column order above. TaxItemType is dereferenced, so an
                    // item with a null TaxItemType throws and no rows reach the database.
                    itemsDataTable.Rows.Add(new object[] {
                    item.ItemID,
                    item.InNf,
                    item.NcmID,
                    item.CstID,
                    item.TaxItemType.TaxItemTypeID
                });
                }
            }
            return itemsDataTable;
        }

        /// <summary>
        /// Invoice variant of the client-info update: the argument named saleOrderID is sent as
        /// InvoiceID, so callers pass an invoice ID. No ICMS contributor type is sent.
        /// </summary>
        public void UpdateInvoiceClientInfo(int clientID, string officialName, int personEntityType, string cpf, string documentNumber, string cnpj,
                                             string ie, string suframa, int saleOrderID, ClientAddress billingAddress, ClientAddress deliveryAddress)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("InvoiceID", saleOrderID);
            parameters.Add("ClientID", clientID);
            parameters.Add("OfficialName", officialName);
            parameters.Add("PersonEntityType", personEntityType);
            //
            if (personEntityType == 1)
            {
                if (!string.IsNullOrEmpty(cpf))
                {
                    parameters.Add("Cpf", cpf);
                }
                //
                if (!string.IsNullOrEmpty(documentNumber))
                {
                    parameters.Add("DocumentNumber", documentNumber);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(cnpj))
                {
                    parameters.Add("Cnpj", cnpj);
                }
                //
                if (!string.IsNullOrEmpty(ie))
                {
                    parameters.Add("Ie", ie);
                }
            }
            //
            if (!string.IsNullOrEmpty(suframa))
            {
                parameters.Add("Suframa", suframa);
            }

            //Billing Address
            parameters.Add("BillingAddressID", billingAddress.ClientAddressID);
            parameters.Add("BillingAddress", billingAddress.Address);
            parameters.Add("BillingNumber", billingAddress.Number);
            parameters.Add("BillingComplement", billingAddress.Complement);
            parameters.Add("BillingDistrict", billingAddress.District);
            parameters.Add("BillingCity", billingAddress.City);
            parameters.Add("BillingState", billingAddress.State);
            parameters.Add("BillingCountry", billingAddress.Country);
            parameters.Add("BillingZipcode", billingAddress.Zipcode);
            parameters.Add("BillingCityIbgeCode", billingAddress.CityIbgeCode);
            parameters.Add("BillingStateIbgeCode", billingAddress.StateIbgeCode);

            //Dlivery Address
            parameters.Add("DeliveryAddressID", deliveryAddress.ClientAddressID);
            parameters.Add("DeliveryAddress", deliveryAddress.Address);
            parameters.Add("DeliveryNumber", deliveryAddress.Number);
            parameters.Add("DeliveryComplement", deliveryAddress.Complement);
            parameters.Add("DeliveryDistrict", deliveryAddress.District);
            parameters.Add("DeliveryCity", deliveryAddress.City);
            parameters.Add("DeliveryState", deliveryAddress.State);
            parameters.Add("DeliveryCountry", deliveryAddress.Country);
            parameters.Add("DeliveryZipcode", deliveryAddress.Zipcode);
            parameters.Add("DeliveryCityIbgeCode", deliveryAddress.CityIbgeCode);
            parameters.Add("DeliveryStateIbgeCode", deliveryAddress.StateIbgeCode);
            //
            Database.Execute("InvoiceIssuerUpdateInvoiceClientInfo", parameters, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Picks a loader by origin, and each loader returns its record as an Order. An origin
        /// outside the four handled values throws InvalidOperationException before any query runs.
        /// </summary>
        public Order GetInvoiceOrder(InvoiceOriginEnum origin, int orderID)
        {
            switch (origin)
            {
                case InvoiceOriginEnum.SaleOrder:
                    return GetFromSaleOrder(orderID);
                case InvoiceOriginEnum.Coupon:
                    return GetFromCoupon(orderID);
                case InvoiceOriginEnum.Invoice:
                    return GetFromInvoice(orderID);
                case InvoiceOriginEnum.WorkOrder:
                    return GetFromWorkOrder(orderID);
                default:
                    throw new InvalidOperationException("OriginID inválido");
            }
        }

        /// <summary>
        /// IDs below 1, such as 0 from an unset int, are rejected before any query. Casting a null
        /// result gives null, so a missing work order still reaches the not-found check, and this
        /// method never returns null.
        /// </summary>
        private Order GetFromWorkOrder(int orderID)
        {
            if (orderID < 1)
            {
                throw new InvalidOperationException("Parâmetro 'WorkOrderID' não informado.");
            }
            //
            var WorkOrder = (Order)new DataAccess.WorkOrder.WorkOrderDataAccess(installAttributes, logger)
                                                           .Get(orderID);
            //
            if (WorkOrder == null)
            {
                throw new InvalidOperationException($"Ordem de Serviço não encontrada (WorkOrder.WorkOrderID={orderID})");
            }
            //
            return WorkOrder;
        }

        /// <summary>
        /// Same checks as the work order loader. The error messages name the sale order table and
        /// column for the ID.
        /// </summary>
        private Order GetFromSaleOrder(int orderID)
        {
            if (orderID < 1)
            {
                throw new InvalidOperationException("Parâmetro 'id_pedido' não informado.");
            }
            //
            var saleOrder = (Order)new DataAccess.Sale.SaleOrderDataAccess(installAttributes, logger)
                                                      .Get(orderID);
            //
            if (saleOrder == null)
            {
                throw new InvalidOperationException($"Pedido não encontrado (mm_sal_Sale_Order.id_sale_order={orderID})");
            }
            //
            return saleOrder;
        }

        /// <summary>
        /// Same checks, using PosCouponDataAccess. An ID of 0 throws the 'id_coupon' message, and
        /// an unknown ID throws the not-found message carrying that ID.
        /// </summary>
        private Order GetFromCoupon(int orderID)
        {
            if (orderID < 1)
            {
                throw new InvalidOperationException("Parâmetro 'id_coupon' não informado.");
            }
            //
            var coupon = (Order)new DataAccess.Pos.PosCouponDataAccess(installAttributes, logger)
                                                .Get(orderID);
            //
            if (coupon == null)
            {
                throw new InvalidOperationException($"Cupom não encontrado id_coupon={orderID}");
            }
            //
            return coupon;
        }

        /// <summary>
        /// The delivery date is added only when it has a value. With null the parameter is left out
        /// and the procedure uses its own default, whereas UpdateSaleOrderInfo sends null
        /// explicitly.
        /// </summary>
        public void UpdateInvoiceInfo(InvoiceSourceEnum invoiceSource, int sourceID, DateTime? deliveryDate)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("InvoiceSource", (int)invoiceSource);
            parameters.Add("SourceID", sourceID);
            if (deliveryDate != null)
            {
                parameters.Add("DeliveryDate", ((DateTime)deliveryDate));
            }
            //
            Database.Execute("InvoiceIssuerUpdateInvoiceInfo", parameters, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Sends all installment dates in one procedure call through a table-valued parameter. A
        /// null or empty list sends an empty table.
        /// </summary>
        public void UpdateInvoicePaymentInfo(List<SaleOrderInstallment> saleOrderInstallments)
        {
            var saleOrderInstallmentsList = CreateInstallmentsFiscalInfoListParameter(saleOrderInstallments);
            //
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("InstallmentsInfoList", Database.GetTableValueParameter(saleOrderInstallmentsList, "dbo.InstallmentsInvoiceInfoTableType"));
            //
            Database.Execute("InstallmentsInvoiceInfoUpdate", parameters, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Three columns filled by position; item.Date goes into the InstallmentDate column. The
        /// order must match dbo.InstallmentsInvoiceInfoTableType.
        /// </summary>
        private DataTable CreateInstallmentsFiscalInfoListParameter(List<SaleOrderInstallment> saleOrderInstallments)
        {
            var itemsDataTable = new DataTable();
            itemsDataTable.Columns.Add("SaleOrderInstallmentID", typeof(int));
            itemsDataTable.Columns.Add("SaleOrderID", typeof(int));
            itemsDataTable.Columns.Add("InstallmentDate", typeof(DateTime));
            if (saleOrderInstallments != null && saleOrderInstallments.Count > 0)
            {
                foreach (var item in saleOrderInstallments)
                {
                    itemsDataTable.Rows.Add(new object[] {
                        item.SaleOrderInstallmentID,
                        item.SaleOrderID,
                        item.Date
                    });
                }
            }
            return itemsDataTable;
        }
        /// <summary>
        /// Both dates are always added. A null deliveryDate is sent as a database null, which can
        /// overwrite a stored value, unlike UpdateInvoiceInfo, which leaves the parameter out.
        /// </summary>
        public void UpdateSaleOrderInfo(int saleOrderID, DateTime issueDate, DateTime? deliveryDate)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("SaleOrderID", saleOrderID);
            parameters.Add("IssueDate", issueDate);
            parameters.Add("DeliveryDate", deliveryDate);
            //
            Database.Execute("InvoiceIssuerUpdateSaleOrderInfo", parameters, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Same checks as the other loaders, using InvoiceDataAccess. Any ID of at least 1 with no
        /// matching invoice throws, with the ID in the message.
        /// </summary>
        private Order GetFromInvoice(int orderID)
        {
            if (orderID < 1)
            {
                throw new InvalidOperationException("Parâmetro 'InvoiceID' não informado.");
            }
            //
            var invoice = (Order)new InvoiceDataAccess(installAttributes, logger)
                                                .Get(orderID);
            //
            if (invoice == null)
            {
                throw new InvalidOperationException($"Invoice não encontrada InvoiceID={orderID}");
            }
            //
            return invoice;
        }
        /// <summary>
        /// Takes no input besides the installation ID. Which rows change and how is decided
        /// entirely by the InvoiceDateFix procedure.
        /// </summary>
        public void InvoiceDateFix()
        {
            var parameters = new DynamicParameters();

            parameters.Add("InstallID", installAttributes.ClientId);

            Database.Execute("InvoiceDateFix", parameters, logger, commandTimeout: 180);
        }
        /// <summary>
        /// The procedure returns only integer IDs. Each ID becomes a new Coupon with just CouponID
        /// set, keeping the query's order, and callers that need the other fields must load them.
        /// No rows gives an empty list.
        /// </summary>
        public  List<Coupon> InvoiceReissueCouponList()
        {
            var parameters = new DynamicParameters();

            parameters.Add("InstallID", installAttributes.ClientId);
            
            var couponIDList = Database.Query<int>("InvoiceReissueCouponList", parameters, logger);
            var coupons = new List<Coupon>();

            
            foreach (var id in couponIDList)
            {
                var coupon = new Coupon();
                coupon.CouponID = id;
                coupons.Add(coupon);
            }
            return coupons;
        }

        /// <summary>
        /// Returns the procedure's scalar as an int; what each value means is defined by
        /// AllowInvoiceIssuing in the database.
        /// </summary>
        public int AllowInvoiceIssuing()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            //
            return Database.ExecuteScalar("AllowInvoiceIssuing", parameters, logger);
        }

        /// <summary>
        /// Looks up an invoice ID by its danfe string within this installation. The string is
        /// passed as given, including null or empty.
        /// </summary>
        public int InvoiceIdGetByDanfe(string danfe)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("danfe", danfe);
            //
            return Database.ExecuteScalar("InvoiceIdGetByDanfe", parameters, logger);
        }

    }
}
