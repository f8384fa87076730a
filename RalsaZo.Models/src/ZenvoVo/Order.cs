/*
 * Flattens four kinds of source record (sale orders, point-of-sale coupons, fiscal invoices and
 * work orders) into one Order shape through explicit casting operators. Each operator builds a new
 * Order and copies the source key, dates and totals. It copies person and address details only
 * when the related object is present. It then rebuilds the payment and item lists by casting each
 * source element to OrderPayment or OrderItem. Only the invoice cast fills the carrier, transport,
 * reference and document-type fields, so orders cast from the other three sources leave those
 * fields null.
 */
using RalsaZo.Models.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.Models.ZenvoVo
{
    /// <summary>
    /// Flat record that is filled only through the casting operators below; it keeps no link back
    /// to its source, and none of its fields records which kind of source it was cast from.
    /// </summary>
    public class Order
    {
        #region Access
        
        /// <summary>
        /// Holds the source's own key unchanged (SaleOrderID, CouponID, InvoiceID or WorkOrderID),
        /// so the same number can come from two different source kinds.
        /// </summary>
        public long OrderID { get; set; }

        #endregion

        #region General

        /// <summary>
        /// Not nullable, unlike most fields; the invoice cast reads IssueDate.Value, so an invoice
        /// without an issue date throws InvalidOperationException instead of yielding an Order.
        /// </summary>
        public DateTime IssueDate { get; set; }
        /// <summary>
        /// Sale orders supply their delivery date here, invoices their own input/output date, and
        /// coupons and work orders simply repeat IssueDate.
        /// </summary>
        public DateTime? InputOutputDate { get; set; }
        public bool? InHomologation { get; set; }
        public bool? IsGlobalizedCTe { get; set; }
        public bool? IsMultipleRecipients { get; set; }
        public bool? IsMultipleSenders { get; set; }
        public bool? IsSubstitutionCTe { get; set; }
        /// <summary>
        /// Copied from the invoice only, together with the other substitution and complementary
        /// flags and keys in this region; the other casts leave these fields null.
        /// </summary>
        public string SubstitutionAccessKey { get; set; }
        public bool? IsComplementaryCTe { get; set; }
        public string ComplementaryCTeAccessKey { get; set; }

        #endregion

        #region Toals

        /// <summary>
        /// Coupons and work orders put the same value in Total and ItemsTotal, because those
        /// sources expose no separate subtotal.
        /// </summary>
        public double? Total { get; set; }
        public double? ItemsTotal { get; set; }
        public double? Shipping { get; set; }
        /// <summary>
        /// Always set by every cast, while Shipping, GeneralTaxes and TotalTip stay null for some
        /// sources (for example, coupons never set GeneralTaxes and only coupons set TotalTip).
        /// </summary>
        public double? TotalDiscount { get; set; }
        public double? GeneralTaxes { get; set; }
        public double? TotalTip { get; set; }

        #endregion

        #region Return

        /// <summary>
        /// Set only by the invoice cast.
        /// </summary>
        public string ReturnAccessKey { get; set; }

        #endregion

        #region Person
        
        public int? PersonID { get; set; }
        public string PersonOfficialName { get; set; }
        /// <summary>
        /// An int rather than int?, so when the source has no client object it stays 0 instead of
        /// null, even though PersonID may still carry an ID.
        /// </summary>
        public int PersonEntityType { get; set; }
        public string PersonCnpj { get; set; }
        public string PersonIe { get; set; }
        public string PersonCpf { get; set; }
        public string PersonDocumentNumber { get; set; }
        /// <summary>
        /// The person fields are copied as a group only when the client object is loaded; otherwise
        /// only PersonID is filled.
        /// </summary>
        public string PersonEmail { get; set; }

        #endregion

        #region Billing address

        /// <summary>
        /// The ID is copied even when the address object is null, so a consumer can see an ID with
        /// empty address text.
        /// </summary>
        public int? BillingAddressID { get; set; }
        public string BillingAddressAddress { get; set; }
        public string BillingAddressComplement { get; set; }
        public string BillingAddressNumber { get; set; }
        public string BillingAddressDistrict { get; set; }
        public string BillingAddressZipcode { get; set; }
        public string BillingAddressCity { get; set; }
        public string BillingAddressState { get; set; }
        public string BillingAddressCountry { get; set; }
        /// <summary>
        /// Only the invoice cast sets this and DeliveryIsProvisionStart, taken from the invoice's
        /// billing and delivery addresses.
        /// </summary>
        public bool? BillingIsProvisionStart { get; set; }

        #endregion

        #region Delivery address

        public int? DeliveryAddressID { get; set; }
        public string DeliveryAddressAddress { get; set; }
        public string DeliveryAddressComplement { get; set; }
        public string DeliveryAddressNumber { get; set; }
        public string DeliveryAddressDistrict { get; set; }
        public string DeliveryAddressZipcode { get; set; }
        public string DeliveryAddressCity { get; set; }
        public string DeliveryAddressState { get; set; }
        public string DeliveryAddressCountry { get; set; }
        public bool? DeliveryIsProvisionStart { get; set; }

        #endregion

        #region Invoice carrier

        public int? ShippingTypeID { get; set; }
        public string InvoiceCarrierName { get; set; }
        /// <summary>
        /// Stored as a number built from the carrier's formatted document string, so leading zeros
        /// in that string are not kept.
        /// </summary>
        public long? InvoiceCarrierCnpjCpf { get; set; }
        public string InvoiceCarrierIe { get; set; }
        public string InvoiceCarrierAddress { get; set; }
        public string InvoiceCarrierCity { get; set; }
        public string InvoiceCarrierState { get; set; }
        public double? VolumeAmount { get; set; }
        public string VolumeType { get; set; }
        public string VolumeMark { get; set; }
        public string VolumeNumber { get; set; }
        public double? GrossWeight { get; set; }
        public double? NetWeight { get; set; }
        public string VehiclePlate { get; set; }
        public string VehicleState { get; set; }
        public string AnttCode { get; set; }
        /// <summary>
        /// This list and the other carrier lists are assigned by reference from the invoice carrier
        /// rather than copied, so changes through either object are seen by both.
        /// </summary>
        public List<Fiscal.CollectionOrder> CollectionOrderList { get; set; }
        public DateTime? ExpectedDeliveryDate { get; set; }
        public int? FareClassID { get; set; }
        public double? FareValue { get; set; }
        public string DraftNumber { get; set; }
        public string OperationNumber { get; set; }
        public List<Fiscal.InvoiceHandlingInformation> HandlingInformation { get; set; }
        public string FareCode { get; set; }
        public List<Fiscal.InvoiceDangerousItem> InvoiceDangerousItem { get; set; }
        public int? TrafficTypeID { get; set; }
        public int? BillingResponsibleID { get; set; }
        public int? IssuerRailway { get; set; }
        public double? MutualTrafficFreightValue { get; set; }
        public string DanfeCTeOrigin { get; set; }
        /// <summary>
        /// None of the casting operators here fills the RailwayInvolved street, number, complement,
        /// quarter, city, IBGE code, zipcode or UF fields; they stay null after any cast.
        /// </summary>
        public string RailwayInvolvedStreet { get; set; }
        public string RailwayInvolvedNumber { get; set; }
        public string RailwayInvolvedComplement { get; set; }
        public string RailwayInvolvedQuarter { get; set; }
        public string RailwayInvolvedCity { get; set; }
        public int? RailwayInvolvedCityIbgeCode { get; set; }
        public string RailwayInvolvedZipcode { get; set; }
        public string RailwayInvolvedUF { get; set; }
        public string RailwayFlow { get; set; }
        public List<Fiscal.RailwayInvolved> RailwayInvolvedList { get; set; }
        public double? InstallmentAFRMM { get; set; }
        public double? AdditionalShipping { get; set; }
        public string ShipIdentification { get; set; }
        public List<Fiscal.InvoiceFerry> FerryList { get; set; }
        public int? TripNumber { get; set; }
        public int? TripDirectionID { get; set; }
        public string ShipIrin { get; set; }
        public List<Fiscal.InvoiceContainerDetail> ContainerDetails { get; set; }

        #endregion

        #region Reference

        public int? RefInvoiceTypeID { get; set; }
        /// <summary>
        /// Assigned by reference from the invoice; null after casts from the other three sources.
        /// </summary>
        public List<Fiscal.RefInvoiceInformation> RefInvoiceInformationList { get; set; }

        #endregion

        #region Items

        /// <summary>
        /// Set from sale orders and invoices; stays false for coupons and work orders.
        /// </summary>
        public bool UseInputOutputHour { get; set; }
        /// <summary>
        /// Filled only by the work order cast, from the work order's Observation.
        /// </summary>
        public string ServiceDescription { get; set; }
        /// <summary>
        /// After any cast this list and Payments are non-null, possibly empty, because every
        /// operator creates both lists before copying elements.
        /// </summary>
        public List<OrderItem> Items { get; set; }

        #endregion

        #region Payments

        public List<OrderPayment> Payments { get; set; }

        #endregion

        #region Casting operators
        
        /// <summary>
        /// Converts a sale order. Installments become payments and items are added in ascending
        /// Order value, so item position follows the sale order's own sequence field rather than
        /// load order.
        /// </summary>
        public static explicit operator Order(Sale.SaleOrder order)
        {
            Order ret = new Order();
            ret.OrderID = order.SaleOrderID;
            ret.IssueDate = order.IssueDate;
            ret.InputOutputDate = order.DeliveryDate;
            ret.UseInputOutputHour = order.UseDeliveryHour;
            // The explicit (double) casts on the totals mean these source values are not already
            // double? values the way the invoice's Total is.
            ret.Total = (double)order.Total;
            ret.ItemsTotal = (double)order.Subtotal;
            ret.Shipping = (double)order.Shipping;
            ret.TotalDiscount = (double)order.Discount;
            ret.GeneralTaxes = (double)order.GeneralTaxes;
            ret.PersonID = order.ClientID;
            // Guards only the copy of person details; ClientID was copied above regardless.
            if (order.Client != null)
            {
                ret.PersonOfficialName = order.Client.OfficialName;
                ret.PersonEntityType = (int)order.Client.PersonEntityType;
                ret.PersonCnpj = order.Client.Cnpj;
                ret.PersonIe = order.Client.Ie;
                ret.PersonCpf = order.Client.Cpf;
                ret.PersonDocumentNumber = order.Client.DocumentNumber;
                ret.PersonEmail = order.Client.Email;
            }
            ret.BillingAddressID = order.BillingAddressID;
            if (order.BillingAddress != null)
            {
                ret.BillingAddressAddress = order.BillingAddress.Address;
                ret.BillingAddressComplement = order.BillingAddress.Complement;
                ret.BillingAddressNumber = order.BillingAddress.Number;
                ret.BillingAddressDistrict = order.BillingAddress.District;
                ret.BillingAddressZipcode = order.BillingAddress.Zipcode;
                ret.BillingAddressCity = order.BillingAddress.City;
                ret.BillingAddressState = order.BillingAddress.State;
                ret.BillingAddressCountry = order.BillingAddress.Country;
            }
            ret.DeliveryAddressID = order.DeliveryAddressID;
            if (order.DeliveryAddress != null)
            {
                ret.DeliveryAddressAddress = order.DeliveryAddress.Address;
                ret.DeliveryAddressComplement = order.DeliveryAddress.Complement;
                ret.DeliveryAddressNumber = order.DeliveryAddress.Number;
                ret.DeliveryAddressDistrict = order.DeliveryAddress.District;
                ret.DeliveryAddressZipcode = order.DeliveryAddress.Zipcode;
                ret.DeliveryAddressCity = order.DeliveryAddress.City;
                ret.DeliveryAddressState = order.DeliveryAddress.State;
                ret.DeliveryAddressCountry = order.DeliveryAddress.Country;
            }
            // Both lists are created before the optional copies, so a sale order with null
            // Installments or Items still yields empty lists, not null.
            ret.Payments = new List<OrderPayment>();
            ret.Items = new List<OrderItem>();
            if (order.Installments != null)
            {
                foreach (var instalment in order.Installments)
                {
                    // The element cast builds the payment, then PaymentTypeID is set again here
                    // and PaymentTypeName is added only when the payment type object is loaded;
                    // without it the name keeps whatever the cast produced.
                    var payment = (OrderPayment)instalment;
                    payment.PaymentTypeID = instalment.PaymentTypeID;
                    if (instalment.PaymentType != null)
                    {
                        payment.PaymentTypeName = instalment.PaymentType.Name;
                    }
                    ret.Payments.Add(payment);
                }
            }
            if (order.Items != null)
            {
                // Enumerable.OrderBy is a stable sort, so items sharing the same Order value keep
                // their original relative position.
                order.Items.OrderBy(x => x.Order).ToList().ForEach(x =>
                {
                    ret.Items.Add((OrderItem)x);
                });
            }

            return ret;
        }

        /// <summary>
        /// Converts a point-of-sale coupon. It has no separate subtotal or delivery date, so both
        /// fall back to Total and IssueDate, and it is the only cast that fills TotalTip.
        /// </summary>
        public static explicit operator Order(Pos.Coupon order)
        {
            Order ret = new Order();
            ret.OrderID = order.CouponID;
            ret.IssueDate = order.IssueDate;
            ret.InputOutputDate = order.IssueDate;
            ret.Total = (double)order.Total;
            ret.ItemsTotal = (double)order.Total;
            ret.TotalDiscount = (double)order.Discount;
            ret.TotalTip = (double)order.TotalTip;
            // Shipping is set only for a positive delivery fee: a fee of 5.50 gives Shipping 5.50,
            // while a fee of 0 leaves Shipping null rather than 0.
            if(order.TotalDeliveryFee > 0)
            {
                ret.Shipping = (double)order.TotalDeliveryFee;
            }
            ret.PersonID = order.ClientID;
            if (order.Client != null)
            {
                ret.PersonOfficialName = order.Client.OfficialName;
                ret.PersonEntityType = (int)order.Client.PersonEntityType;
                ret.PersonCnpj = order.Client.Cnpj;
                ret.PersonIe = order.Client.Ie;
                ret.PersonCpf = order.Client.Cpf;
                ret.PersonDocumentNumber = order.Client.DocumentNumber;
                ret.PersonEmail = order.Client.Email;
            }
            ret.BillingAddressID = order.BillingAddressID;
            if (order.BillingAddress != null)
            {
                ret.BillingAddressAddress = order.BillingAddress.Address;
                ret.BillingAddressComplement = order.BillingAddress.Complement;
                ret.BillingAddressNumber = order.BillingAddress.Number;
                ret.BillingAddressDistrict = order.BillingAddress.District;
                ret.BillingAddressZipcode = order.BillingAddress.Zipcode;
                ret.BillingAddressCity = order.BillingAddress.City;
                ret.BillingAddressState = order.BillingAddress.State;
                ret.BillingAddressCountry = order.BillingAddress.Country;
            }
            ret.DeliveryAddressID = order.DeliveryAddressID;
            if (order.DeliveryAddress != null)
            {
                ret.DeliveryAddressAddress = order.DeliveryAddress.Address;
                ret.DeliveryAddressComplement = order.DeliveryAddress.Complement;
                ret.DeliveryAddressNumber = order.DeliveryAddress.Number;
                ret.DeliveryAddressDistrict = order.DeliveryAddress.District;
                ret.DeliveryAddressZipcode = order.DeliveryAddress.Zipcode;
                ret.DeliveryAddressCity = order.DeliveryAddress.City;
                ret.DeliveryAddressState = order.DeliveryAddress.State;
                ret.DeliveryAddressCountry = order.DeliveryAddress.Country;
            }
            ret.Payments = new List<OrderPayment>();
            ret.Items = new List<OrderItem>();
            if (order.Payments != null)
            {
                // Payments are cast element by element with no extra type lookup, unlike the sale
                // and work order installments.
                order.Payments.ToList().ForEach(x =>
                {
                    ret.Payments.Add((OrderPayment)x);
                });
            }
            if (order.Items != null)
            {
                // Items keep the coupon's enumeration order; no sort is applied here, unlike the
                // sale and work order casts.
                order.Items.ToList().ForEach(x =>
                {
                    ret.Items.Add((OrderItem)x);
                });
            }

            return ret;
        }

        /// <summary>
        /// Converts a fiscal invoice and is the only operator that fills carrier, transport,
        /// reference and document-type fields, plus ReturnAccessKey and the provision-start flags.
        /// </summary>
        public static explicit operator Order(Fiscal.Invoice order)
        {
            Order ret = new Order();
            ret.OrderID = order.InvoiceID;
            ret.IssueDate = order.IssueDate.Value;
            ret.InputOutputDate = order.InputOutputDate;
            ret.UseInputOutputHour = order.UseInputOutputHour;
            ret.Total = order.Total;
            ret.TotalDiscount = (double)order.Discount;
            // Picks the service total when it is positive, otherwise the product total: with
            // ServiceTotal 0 and ProductTotal 120 the result is 120, and with ServiceTotal 80 it
            // is 80 whatever the product total is.
            ret.ItemsTotal = (double)((order.ServiceTotal > 0) ? order.ServiceTotal : order.ProductTotal);
            ret.Shipping = order.Shipping;
            ret.GeneralTaxes = order.GeneralTaxes;
            ret.ReturnAccessKey = order.ReturnAccessKey;
            // The invoice names its person PersonInvoice, but it fills the same Person fields as
            // the other casts.
            ret.PersonID = order.PersonInvoiceID;
            if (order.PersonInvoice != null)
            {
                ret.PersonOfficialName = order.PersonInvoice.OfficialName;
                ret.PersonEntityType = (int)order.PersonInvoice.PersonEntityType;
                ret.PersonCnpj = order.PersonInvoice.Cnpj;
                ret.PersonIe = order.PersonInvoice.Ie;
                ret.PersonCpf = order.PersonInvoice.Cpf;
                ret.PersonDocumentNumber = order.PersonInvoice.DocumentNumber;
                ret.PersonEmail = order.PersonInvoice.Email;
            }
            ret.BillingAddressID = order.BillingAddressID;
            if (order.BillingAddress != null)
            {
                ret.BillingAddressAddress = order.BillingAddress.Address;
                ret.BillingAddressComplement = order.BillingAddress.Complement;
                ret.BillingAddressNumber = order.BillingAddress.Number;
                ret.BillingAddressDistrict = order.BillingAddress.District;
                ret.BillingAddressZipcode = order.BillingAddress.Zipcode;
                ret.BillingAddressCity = order.BillingAddress.City;
                ret.BillingAddressState = order.BillingAddress.State;
                ret.BillingAddressCountry = order.BillingAddress.Country;
                ret.BillingIsProvisionStart = order.BillingAddress.IsProvisionStart;
            }
            ret.DeliveryAddressID = order.DeliveryAddressID;
            if (order.DeliveryAddress != null)
            {
                ret.DeliveryAddressAddress = order.DeliveryAddress.Address;
                ret.DeliveryAddressComplement = order.DeliveryAddress.Complement;
                ret.DeliveryAddressNumber = order.DeliveryAddress.Number;
                ret.DeliveryAddressDistrict = order.DeliveryAddress.District;
                ret.DeliveryAddressZipcode = order.DeliveryAddress.Zipcode;
                ret.DeliveryAddressCity = order.DeliveryAddress.City;
                ret.DeliveryAddressState = order.DeliveryAddress.State;
                ret.DeliveryAddressCountry = order.DeliveryAddress.Country;
                ret.DeliveryIsProvisionStart = order.DeliveryAddress.IsProvisionStart;
            }
            // Without a carrier object every carrier and transport field stays null, including
            // ShippingTypeID.
            if (order.InvoiceCarrier != null)
            {
                ret.ShippingTypeID = order.InvoiceCarrier.ShippingTypeID;
                ret.InvoiceCarrierName = order.InvoiceCarrier.Name;
                // Strips dots, hyphens and slashes and trims the ends before parsing:
                // "00.123.456/0001-00" becomes "00123456000100" and then 123456000100; an empty or
                // null string gives null, and any other leftover character makes Int64.Parse throw
                // FormatException.
                ret.InvoiceCarrierCnpjCpf = (!string.IsNullOrEmpty(order.InvoiceCarrier.CnpjCpf)) ? Int64.Parse(order.InvoiceCarrier.CnpjCpf.Replace(".", "")
                .Replace("-", "")
                .Replace("/", "")
                .Trim()) : null;
                ret.InvoiceCarrierIe = order.InvoiceCarrier.Ie;
                ret.InvoiceCarrierAddress = order.InvoiceCarrier.Address;
                ret.InvoiceCarrierCity = order.InvoiceCarrier.City;
                ret.InvoiceCarrierState = order.InvoiceCarrier.State;
                // Both sides are double?, so a null source stays null.
                ret.VolumeAmount = order.InvoiceCarrier.VolumeAmount;
                ret.VolumeType = order.InvoiceCarrier.VolumeType;
                ret.VolumeMark = order.InvoiceCarrier.VolumeMark;
                ret.VolumeNumber = order.InvoiceCarrier.VolumeNumber;
                ret.GrossWeight = order.InvoiceCarrier.GrossWeight;
                ret.NetWeight = order.InvoiceCarrier.NetWeight;
                ret.VehiclePlate = order.InvoiceCarrier.VehiclePlate;
                ret.VehicleState = order.InvoiceCarrier.VehicleState;
                ret.AnttCode = order.InvoiceCarrier.AnttCode;
                ret.ExpectedDeliveryDate = order.InvoiceCarrier.ExpectedDeliveryDate;
                ret.FareClassID = order.InvoiceCarrier.FareClassID;
                ret.FareValue = order.InvoiceCarrier.FareValue;
                ret.DraftNumber = order.InvoiceCarrier.DraftNumber;
                ret.OperationNumber = order.InvoiceCarrier.OperationNumber;
                ret.FareCode = order.InvoiceCarrier.FareCode;
                // This list and the other list fields below are shared with the invoice carrier by
                // reference.
                ret.HandlingInformation = order.InvoiceCarrier.HandlingInformation;
                ret.InvoiceDangerousItem = order.InvoiceCarrier.InvoiceDangerousItem;
                ret.CollectionOrderList = order.InvoiceCarrier.CollectionOrderList;
                ret.TrafficTypeID = order.InvoiceCarrier.TrafficTypeID;
                ret.BillingResponsibleID = order.InvoiceCarrier.BillingResponsibleID;
                ret.IssuerRailway = order.InvoiceCarrier.IssuerRailway;
                ret.MutualTrafficFreightValue = order.InvoiceCarrier.MutualTrafficFreightValue;
                ret.DanfeCTeOrigin = order.InvoiceCarrier.DanfeCTeOrigin;
                ret.RailwayFlow = order.InvoiceCarrier.RailwayFlow;
                ret.RailwayInvolvedList = order.InvoiceCarrier.RailwayInvolvedList;
                ret.InstallmentAFRMM = order.InvoiceCarrier.InstallmentAFRMM;
                ret.AdditionalShipping = order.InvoiceCarrier.AdditionalShipping;
                ret.ShipIdentification = order.InvoiceCarrier.ShipIdentification;
                ret.FerryList = order.InvoiceCarrier.FerryList;
                ret.TripNumber = order.InvoiceCarrier.TripNumber;
                ret.TripDirectionID = order.InvoiceCarrier.TripDirectionID;
                ret.ShipIrin = order.InvoiceCarrier.ShipIrin;
                ret.ContainerDetails = order.InvoiceCarrier.ContainerDetails;
            }
            // Created here, as in the other casts, so consumers can enumerate Payments and Items
            // without null checks.
            ret.Payments = new List<OrderPayment>();
            ret.Items = new List<OrderItem>();
            if (order.Payments != null)
            {
                // Calls List.ForEach directly on the invoice collections, keeping their existing
                // order without sorting.
                order.Payments.ForEach(x =>
                {
                    ret.Payments.Add((OrderPayment)x);
                });
            }
            if (order.Items != null)
            {
                order.Items.ForEach(x =>
                {
                    ret.Items.Add((OrderItem)x);
                });
            }

            // These document flags and keys are copied at the end whether or not a carrier or
            // person object is present.
            ret.InHomologation = order.InHomologation;
            ret.RefInvoiceTypeID = order.RefInvoiceTypeID;
            ret.RefInvoiceInformationList = order.RefInvoiceInformationList;
            ret.IsGlobalizedCTe = order.IsGlobalizedCTe;
            ret.IsMultipleRecipients = order.IsMultipleRecipients;
            ret.IsMultipleSenders = order.IsMultipleSenders;
            ret.IsSubstitutionCTe = order.IsSubstitutionCTe;
            ret.SubstitutionAccessKey = order.SubstitutionAccessKey;
            ret.IsComplementaryCTe = order.IsComplementaryCTe;
            ret.ComplementaryCTeAccessKey = order.ComplementaryCTeAccessKey;

            return ret;
        }

        /// <summary>
        /// Converts a work order. Its single client address fills both the billing and the delivery
        /// fields, and its Observation becomes ServiceDescription.
        /// </summary>
        public static explicit operator Order(WorkOrder.WorkOrder order)
        {
            Order ret = new Order();
            ret.OrderID = order.WorkOrderID;
            ret.IssueDate = order.IssueDate;
            ret.InputOutputDate = order.IssueDate;
            ret.Total = (double)order.Total;
            // As with coupons, the work order has no subtotal here, so ItemsTotal repeats Total;
            // Shipping and TotalTip stay null.
            ret.ItemsTotal = (double)order.Total;
            ret.TotalDiscount = (double)order.Discount;
            ret.GeneralTaxes = (double)order.GeneralTaxes;
            ret.PersonID = order.ClientID;
            if (order.Client != null)
            {
                ret.PersonOfficialName = order.Client.OfficialName;
                ret.PersonEntityType = (int)order.Client.PersonEntityType;
                ret.PersonCnpj = order.Client.Cnpj;
                ret.PersonIe = order.Client.Ie;
                ret.PersonCpf = order.Client.Cpf;
                ret.PersonDocumentNumber = order.Client.DocumentNumber;
                ret.PersonEmail = order.Client.Email;
            }
            // ClientAddressID is used for both BillingAddressID and DeliveryAddressID, so the two
            // always match for a work order.
            ret.BillingAddressID = order.ClientAddressID;
            if (order.ClientAddress != null)
            {
                ret.BillingAddressAddress = order.ClientAddress.Address;
                ret.BillingAddressComplement = order.ClientAddress.Complement;
                ret.BillingAddressNumber = order.ClientAddress.Number;
                ret.BillingAddressDistrict = order.ClientAddress.District;
                ret.BillingAddressZipcode = order.ClientAddress.Zipcode;
                ret.BillingAddressCity = order.ClientAddress.City;
                ret.BillingAddressState = order.ClientAddress.State;
                ret.BillingAddressCountry = order.ClientAddress.Country;
            }
            // Same address object as the billing block above, copied again so delivery consumers
            // find it in the delivery fields.
            ret.DeliveryAddressID = order.ClientAddressID;
            if (order.ClientAddress != null)
            {
                ret.DeliveryAddressAddress = order.ClientAddress.Address;
                ret.DeliveryAddressComplement = order.ClientAddress.Complement;
                ret.DeliveryAddressNumber = order.ClientAddress.Number;
                ret.DeliveryAddressDistrict = order.ClientAddress.District;
                ret.DeliveryAddressZipcode = order.ClientAddress.Zipcode;
                ret.DeliveryAddressCity = order.ClientAddress.City;
                ret.DeliveryAddressState = order.ClientAddress.State;
                ret.DeliveryAddressCountry = order.ClientAddress.Country;
            }
            ret.Payments = new List<OrderPayment>();
            ret.Items = new List<OrderItem>();
            ret.ServiceDescription = order.Observation;
            if (order.Installments != null)
            {
                foreach (var instalment in order.Installments)
                {
                    // Same installment handling as the sale cast: cast, then reset PaymentTypeID
                    // and add the type name only if the type is loaded.
                    var payment = (OrderPayment)instalment;
                    payment.PaymentTypeID = instalment.PaymentTypeID;
                    if (instalment.PaymentType != null)
                    {
                        payment.PaymentTypeName = instalment.PaymentType.Name;
                    }
                    ret.Payments.Add(payment);
                }
            }
            if (order.Items != null)
            {
                // Sorted by each item's Order value, like sale orders, so the output sequence does
                // not depend on how the items were loaded.
                order.Items.OrderBy(x => x.Order).ToList().ForEach(x =>
                {
                    ret.Items.Add((OrderItem)x);
                });
            }

            return ret;
        }

        #endregion
    }
}
