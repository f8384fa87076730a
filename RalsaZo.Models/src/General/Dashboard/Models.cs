/*
 * Defines the data shapes for dashboard screens and for fiscal invoice handling, split across two
 * namespaces, and most of them are property bags with no behavior. Three parts hold logic.
 * SaleTargetMonth turns a monthly sales target and the month's sales so far into a text label;
 * callers must set both numbers and then call SetSaleTargetPercentage before reading the label.
 * EmissorBrabedorImportFileColumn is a smart enum whose values are the header texts used to look
 * up cells in an import DataRow, and its enum variant turns a cell's text into an int.
 * Invoice.taxMatrix hands back only the stored tax entries that are valid on today's date.
 */
using CashFlow = RalsaZo.Models.Financial.CashFlow;
using InvoiceControl = RalsaZo.InvoiceIssuer.Models.Fiscal.InvoiceControl;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ardalis.SmartEnum;
using RalsaZo.Models.Common;
using Newtonsoft.Json;

#nullable disable
namespace RalsaZo.Models.General.Dashboard
{
/// <summary>
/// Chart input kept as four independent CashFlow lists, one per state in the property names.
/// Nothing here moves an entry between lists or checks for overlap, so each list holds exactly what
/// the producer assigned. Every list stays null until it is set.
/// </summary>
public class CashFlowChart
{
    public List<CashFlow> CashFlowPayable { get; set; }

    public List<CashFlow> CashFlowPaid { get; set; }

    public List<CashFlow> CashFlowReceivable { get; set; }

    public List<CashFlow> CashFlowReceived { get; set; }
}
/// <summary>
/// Aggregate for the full dashboard: scalar indicators plus four row lists, whose element types are
/// defined just below. The percentages are whole ints while the money values are decimal, so any
/// fractional part of a percentage must be rounded before it is assigned. The lists have no
/// initializer and stay null until set.
/// </summary>
public class Full
{
    public decimal MaxPotential { get; set; }
    public decimal TodayValue { get; set; }
    public decimal MonthValue { get; set; }
    public int ClientsToday { get; set; }
    public decimal AverageTickect { get; set; }
    public decimal InitialBalance { get; set; }
    public int StockPercentage { get; set; }
    public int SalesPercentage { get; set; }
    public int FinancialPercentage { get; set; }
    public int AverageItems { get; set; }
    public decimal MonthTarget { get; set; }
    public decimal MonthPayable { get; set; }
    public decimal YesterdayPerformance { get; set; }
    public decimal LastWeekPerformance { get; set; }
    public decimal TomorrowPerformance { get; set; }
    public List<FullLastSale> LastSales { get; set; }
    public List<FullLowStockItem> LowStockItems { get; set; }
    public List<FullTopSeller> TopSellers { get; set; }
    public List<FullNextPayable> NextPayables { get; set; }
}

public class FullLastSale
{
    /// <summary>
    /// The day is a plain int, not a date, so the row carries no month or year of its own.
    /// </summary>
    public int Day { get; set; }
    public decimal Value { get; set; }
}
public class FullLowStockItem
{
    public string Item { get; set; }
    public decimal Value { get; set; }
}
public class FullTopSeller
{
    public string Name { get; set; }
    public decimal Value { get; set; }
}
public class FullNextPayable
{
    /// <summary>
    /// Unlike the other Full row types, this one keeps a full DateTime, so payables can be ordered
    /// by date and time.
    /// </summary>
    public DateTime Date { get; set; }
    public string Payable { get; set; }
    public decimal Value { get; set; }
}

/// <summary>
/// Home dashboard totals, grouped by the section markers below. Each Variation value sits beside
/// the value it compares, but nothing here computes it; the producer fills both.
/// </summary>
public class Home
{
    //STOCK
    public int StockLowItems { get; set; }
    public int StockPurchaseOrdersToReceiveToday { get; set; }
    public int StockActiveItems { get; set; }
    //SALES
    public decimal SalesValue { get; set; }
    public decimal SalesVariation { get; set; }
    public decimal SalesMonthValue { get; set; }
    public decimal SalesMonthVariation { get; set; }
    public int SalesClientAmount { get; set; }
    public decimal SalesClientAmountVariation { get; set; }
    //FINANCIAL
    public decimal FinanciaInitialBalance { get; set; }
    public decimal FinancialReceivable { get; set; }
    public decimal FinancialPayable { get; set; }
    public decimal FinancialFinalBalance { get; set; }
    //CLIENTS
    public decimal ClientAverageTicket { get; set; }
    public decimal ClientMonthAverageTicket { get; set; }
    public int ClientAmount { get; set; }
    public int ClientMonthAmount { get; set; }
    //GRAPHS
    public List<HomePaymentType> PaymentTypes { get; set; }
    public List<HomeSalesPerHour> SalesPerHour { get; set; }
}

/// <summary>
/// Total and Percentage are stored side by side and neither is derived from the other, so the
/// producer must keep them consistent. For example, 250 out of a day total of 1000 should carry 25.
/// </summary>
public class HomePaymentType
{
    public string PaymentType { get; set; }
    public decimal Total { get; set; }
    public decimal Percentage { get; set; }
}
/// <summary>
/// One row per Hour. Month, Today and WeekDay are three series plotted against the same hour.
/// </summary>
public class HomeSalesPerHour
{
    public int Hour { get; set; }
    public decimal Month { get; set; }
    public decimal Today { get; set; }
    public decimal WeekDay { get; set; }
}

/// <summary>
/// Total is a double here, while the dashboard classes use decimal. C# has no implicit conversion
/// between the two, so combining them needs an explicit cast.
/// </summary>
public class PaymentTypesByDateList
{
    public string PaymentType { get; set; }
    public string PaymentCondition { get; set; }
    public double Total { get; set; }
    public DateTime PaymentDate { get; set; }
}

/// <summary>
/// Sales dashboard payload. Each scalar pairs with its Variation sibling, and the two lists stay
/// null until they are assigned.
/// </summary>
public class Sales
{
    public decimal MaxPotential { get; set; }
    public decimal TodayValue { get; set; }
    public decimal TodayVariation { get; set; }
    public decimal MonthValue { get; set; }
    public decimal MonthVariation { get; set; }
    public decimal AverageTickect { get; set; }
    public decimal AverageTicketVariation { get; set; }
    public int ClientsToday { get; set; }
    public int ClientsLastHour { get; set; }
    public string TopPaymentType { get; set; }
    public int TopPaymentTypeAmount { get; set; }
    public int TopHour { get; set; }
    public int TopHourClientAmount { get; set; }
    public List<LastSale> LastSales { get; set; }
    public List<RalsaZo.Models.Report.ReportSalesByPeriod> ReportSalesByPeriods { get; set; }
}

public class LastSale
{
    public DateTime Date { get; set; }
    public decimal Total { get; set; }
}

/// <summary>
/// The caller sets SaleTarget and TotalSaleMonth, then calls SetSaleTargetPercentage.
/// _saleTargetPercentage stays null until that call and does not refresh if either input changes
/// afterwards.
/// </summary>
public class SaleTargetMonth
{
    public double SaleTarget { get; set; }
    public double TotalSaleMonth { get; set; }

    /// <summary>
    /// Builds the label by comparing month-to-date sales against a target pro-rated to today, using
    /// the local clock. The branch order matters: the full-month check comes first, so once the
    /// whole target is met the daily comparison is never reached.
    /// </summary>
    public void SetSaleTargetPercentage()
    {
        // Pro-rates the monthly target to the current day. For a target of 3000 on day 10 of a
        // 30-day month, this gives 3000 / 30 * 10 = 1000. If SaleTarget is 0, target is 0, and any
        // non-negative total goes to the first branch.
        var target = SaleTarget / DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month) * DateTime.Now.Day;

        // Meeting the whole month's target always yields the fixed 100% label, however far the
        // sales run ahead of the daily pace.
        if (TotalSaleMonth >= SaleTarget)
            _saleTargetPercentage = "100% do estimado";
        else if (TotalSaleMonth < target)
            _saleTargetPercentage = (100d*(1 - TotalSaleMonth/target)).ToString("F0") + "% abaixo do estimado";
        else if (TotalSaleMonth == target)
            _saleTargetPercentage = "100% do estimado para o dia";
        else if (-100d*(1 - TotalSaleMonth/target) > 100)
            _saleTargetPercentage = (-100d*(1 - TotalSaleMonth/target)).ToString("F0") +
                                    "% acima do estimado para o dia";
        else
            _saleTargetPercentage = (-100d*(1 - TotalSaleMonth/target)).ToString("F0") + "% acima do estimado";
    }

    /// <summary>
    /// Only SetSaleTargetPercentage writes this value. Outside code can read it but cannot set it.
    /// </summary>
    public string _saleTargetPercentage { get; private set; }
}

public class SaleTargetMonthRequest
{
    
}


/// <summary>
/// Amount is a double, so fractional quantities fit, while the price and cost averages are decimal.
/// </summary>
public class SoldItens
{
    public string Product { get; set; }
    public decimal AveragePrice { get; set; }
    public decimal AverageCost { get; set; }
    public double Amount { get; set; }
    public string Image { get; set; }
}

/// <summary>
/// Stock dashboard payload. The lists are null until assigned.
/// </summary>
public class Stock
{
    public decimal StockValue { get; set; }
    public decimal MaxPotential { get; set; }
    public int SupplierAmount { get; set; }
    public int PurchaseOrderAmount { get; set; }
    public int PurchaseOrderLateAmount { get; set; }
    public List<StockTopItem> TopItems { get; set; }
    public List<StockLevel> StockLevels { get; set; }
}

public class StockTopItem
{
    public string Item { get; set; }
    public decimal UnitValue { get; set; }
    public decimal ProfitMargin { get; set; }
    public decimal MonthSales { get; set; }
    public decimal CurrentStock { get; set; }
}

public class StockLevel
{
    /// <summary>
    /// Level is free text, and Percentage carries its share. Nothing here requires the shares to
    /// add up to 100.
    /// </summary>
    public string Level { get; set; }
    public decimal Percentage { get; set; }
}

/// <summary>
/// One chart point per Date, with three decimal series.
/// </summary>
public class WeekChartData
{
    public DateTime Date { get; set; }

    public decimal AverageTicket { get; set; }

    public decimal Discount { get; set; }

    public decimal Return { get; set; }
}
}
namespace RalsaZo.Models.Fiscal
{

/// <summary>
/// Pairs a state with a model name and holds no further rules.
/// </summary>
public class CfeRestrictions
{
    public string State { get; set; }
    public string ModelName { get; set; }
}
public class CollectionOrder
{
    public int InvoiceCollectionOrderID { get; set; }
    public string Serial { get; set; }
    public int OccNumber { get; set; }
    public DateTime EmissionDate { get; set; }
    public string CNPJ { get; set; }
    public string InternalCode { get; set; }
    public string IE { get; set; }
    public string UF { get; set; }
    public string Phone { get; set; }
}
/// <summary>
/// InvoiceModel is typed as InvoiceModelEnum here, whereas Invoice and Incident store it as a plain
/// int.
/// </summary>
public class Consult
{
    public string Cnpj { get; set; }
    public string NSU { get; set; }
    public string Danfe { get; set; }
    public int Environment { get; set; }
    public int StateCode { get; set; }
    public InvoiceModelEnum InvoiceModel { get; set; }
    public int CityCode { get; set; }

    public string fromNSU { get; set; } // Used to list NFE from requested NSU on
}

/// <summary>
/// Because of OptIn, only the members marked JsonProperty are serialized, and their snake_case
/// names are used as the JSON keys exactly as written.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class ContingencyNFCE
{
    [JsonProperty]
    public bool success { get; set; }
    [JsonProperty]
    public int id_invoice { get; set; }
    [JsonProperty]
    public int id_invoice_model { get; set; }
    [JsonProperty]
    public string html { get; set; }
}

/// <summary>
/// Uses the same opt-in serialization: success and ds_xml_cancel map to JSON keys of the same
/// names.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class ContingencyNFCECancel
{
    [JsonProperty]
    public bool success { get; set; }
    [JsonProperty]
    public string ds_xml_cancel { get; set; }
}

/// <summary>
///     Colunas do arquivo de importação do Emissor Brabedor.
/// </summary>
/// <remarks>
///     O nome das colunas deve estar em maiúsculo.
/// </remarks>
[IgnoreAngularGenerator]
public abstract class EmissorBrabedorImportFileColumn : SmartEnum<EmissorBrabedorImportFileColumn, string>
{
    /// <summary>
    /// Being private protected, this constructor can only be reached by derived classes in this
    /// assembly, so the column set is fixed to the static fields below.
    /// </summary>
    private protected EmissorBrabedorImportFileColumn(string name, string value) : base(name, value)
    {
    }

    /// <summary>
    /// The first argument is the smart-enum Name, which matches the Invoice property of the same
    /// name. The second is the Value, which the enum subclass uses as the DataRow column key
    /// (row[Value]).
    /// </summary>
    public static readonly EmissorBrabedorImportFileColumn<string> InvoiceSerie       = new("InvoiceSerie", "SÉRIE DA NOTA");
    public static readonly EmissorBrabedorImportFileColumn<long?>  InvoiceNumber      = new("InvoiceNumber", "NÚMERO DA NOTA");
    public static readonly EmissorBrabedorImportFileColumn<string> IssueDate          = new("IssueDate", "DATA DE EMISSÃO");
    public static readonly EmissorBrabedorImportFileColumn<string> OriginName         = new("OriginName", "DESTINATÁRIO");
    public static readonly EmissorBrabedorImportFileColumn<string> DeliveryCnpjCpf    = new("DeliveryCnpjCpf", "NÙMERO DO DOCUMENTO");
    public static readonly EmissorBrabedorImportFileColumn<string> Street             = new("Street", "LOGRADOURO");
    public static readonly EmissorBrabedorImportFileColumn<string> StreetNumber       = new("StreetNumber", "NÚMERO");
    public static readonly EmissorBrabedorImportFileColumn<string> Complement         = new("Complement", "COMPLEMENTO");
    public static readonly EmissorBrabedorImportFileColumn<string> District           = new("District", "BAIRRO");
    public static readonly EmissorBrabedorImportFileColumn<string> City               = new("City", "MUNICÍPIO");
    public static readonly EmissorBrabedorImportFileColumn<string> State              = new("State", "UF");
    public static readonly EmissorBrabedorImportFileColumn<string> Zipcode            = new("Zipcode", "CEP");
    public static readonly EmissorBrabedorImportFileColumn<string> Country            = new("Country", "PAÍS");
    public static readonly EmissorBrabedorImportFileColumn<string> IE                 = new("IE", "INSCRIÇÃO ESTADUAL");
    /// <summary>
    /// This column and IcmsContributorType share the header text "TIPO CONTRIBUINTE", so both read
    /// the same cell of a row.
    /// </summary>
    public static readonly EmissorBrabedorImportFileColumn<string> TipoContribuinte   = new("TipoContribuinte", "TIPO CONTRIBUINTE");
    public static readonly EmissorBrabedorImportFileColumn<string> CFOP               = new("CFOP", "CFOP");
    public static readonly EmissorBrabedorImportFileColumn<string> ProductName        = new("ProductName", "PRODUTO");
    public static readonly EmissorBrabedorImportFileColumn<string> ProductCode        = new("ProductCode", "CÓDIGO DO PRODUTO");
    public static readonly EmissorBrabedorImportFileColumn<string> NCM                = new("NCM", "NCM");
    public static readonly EmissorBrabedorImportFileColumn<string> UnitType           = new("UnitType", "UNIDADE");
    public static readonly EmissorBrabedorImportFileColumn<string> Quantity           = new("Quantity", "QUANTIDADE");
    public static readonly EmissorBrabedorImportFileColumn<string> UnitPrice          = new("UnitPrice", "PREÇO UNITÁRIO");
    public static readonly EmissorBrabedorImportFileColumn<string> TotalPrice         = new("TotalPrice", "VALOR TOTAL");
    public static readonly EmissorBrabedorImportFileColumn<string> OperationTypeID    = new("OperationTypeID", "ENTRADA/SAÍDA");
    public static readonly EmissorBrabedorImportFileColumn<string> IcmsContributorType       = new("IcmsContributorType", "TIPO CONTRIBUINTE");

    /// <summary>
    /// Read through EmissorBrabedorImportFileColumnEnum, so the text cell is turned into the int
    /// value of an InvoiceModelEnum member.
    /// </summary>
    public static readonly EmissorBrabedorImportFileColumnEnum<InvoiceModelEnum> InvoiceModel = new("InvoiceModel", "TIPO DE NOTA");
}

/// <summary>
/// Specializes the int-typed column so that a text cell is read as a member of enum T and returned
/// as its int value.
/// </summary>
[IgnoreAngularGenerator]
public class EmissorBrabedorImportFileColumnEnum<T> : EmissorBrabedorImportFileColumn<int> where T : struct, IConvertible
{
    /// <summary>
    /// Being internal, this constructor limits creation to this assembly; here it is used only for
    /// the InvoiceModel column.
    /// </summary>
    internal EmissorBrabedorImportFileColumnEnum(string name, string value) : base(name, value)
    {
    }

    /// <summary>
    ///     <inhertitdoc/>
    /// </summary>
    public override int GetDataRowValue(DataRow row, IFormatProvider provider = null)
    {
        // Enum.TryParse accepts member names in any case, and numeric text as well, even a number
        // that no member defines. When parsing fails, result stays default(T). A DBNull cell
        // becomes an empty string, which also fails.
        Enum.TryParse(row[Value].ToString(), true, out T result);
        // Converts through IConvertible, so a failed or empty parse returns 0, and "55" returns
        // 55.
        return Convert.ToInt32(result);
    }
}

/// <summary>
/// Filters for a background XML export. The nullable members may be left unset, and EndDate in
/// particular can be null while StartDate is always present.
/// </summary>
public class BackgroundProcessExportXmlRequest
{
    /// <summary>
    /// Request type of export, that is, NFE, NFCE, CFE, CTE, NECSD, NFES or even a ZIP.
    /// </summary>
    public int Type { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime? EndDate { get; set; }

    public string SyncRequestUrl { get; set; }

    public int UserID { get; set; }

    public string CompanyCnpj { get; set; }

    public string SearchTerm { get; set; }
    public int? Status { get; set; }
    public int? InvoiceNumberFrom { get; set; }
    public int? InvoiceNumberTo { get; set; }
    public int? InvoiceModel { get; set; }
    public int? CloseOperationID { get; set; }
    
    public bool? IsImported { get; set; }
}
/// <summary>
/// Carries the raw InvoiceXML alongside the parsed Invoice and its IDs. Import is a plain flag, and
/// nothing here links it to the other fields.
/// </summary>
public class ImportInvoice
{
    public string InvoiceXML { get; set; }
    public Invoice Invoice { get; set; }
    public int InvoiceID { get; set; }
    public int OriginID { get; set; }
    public bool Import { get; set; }
}
/// <summary>
/// Event data for a single invoice, keyed by InvoiceID and Sequence. It also carries the routing
/// values Environment, StateCode and CityCode that Consult and Invoice carry.
/// </summary>
public class Incident
{
    public int InvoiceID { get; set; }
    public int InstallID { get; set; }
    public int Environment { get; set; }
    public int StateCode { get; set; }
    public string StateUf { get; set; }
    public int CityCode { get; set; }
    public int InvoiceModel { get; set; }
    public string Cnpj { get; set; }
    public string Cpf { get; set; }
    public string Danfe { get; set; }
    public DateTime EventDate { get; set; }
    public int Sequence { get; set; }
    public string Protocol { get; set; }
    public int Type { get; set; }
    public string Justification { get; set; }
    public string Correction { get; set; }
    public string CorrectionField { get; set; }
    public string CorrectionGroup { get; set; }
    public string CompanyIM { get; set; }
    public string InvoiceNumber { get; set; }
    public bool? InHomologation { get; set; }
    public bool? InRuralProducer { get; set; }
}
/// <summary>
/// Full invoice model shared by the NFe, NFCe, NFSe and CTe paths. Apart from taxMatrix, every
/// member is a plain auto-property with no validation.
/// </summary>
public class Invoice
{
    /// <summary>
    /// Holds the unfiltered tax entries. It is reached only through taxMatrix, whose getter returns
    /// a filtered copy.
    /// </summary>
    private List<RalsaZo.Models.Tax.TaxCalc> TaxMatrix;
    public int? IsSyncEmission { get; set; }
    public int Environment { get; set; }
    public int StateCode { get; set; }
    public int CityCode { get; set; }
    public int InvoiceID { get; set; }
    public long? InvoiceNumber { get; set; }
    public string InvoiceSerie { get; set; }
    public int OriginID { get; set; }
    public string OriginName { get; set; }
    /// <summary>
    /// The dates are nullable, so an invoice can exist before it is issued, cancelled or corrected.
    /// </summary>
    public DateTime? IssueDate { get; set; }
    public DateTime? InputOutputDate { get; set; }
    public DateTime? CancelDate { get; set; }
    public DateTime? CorrectionDate { get; set; }
    public string Correction { get; set; }
    public int InvoiceModel { get; set; }
    public int PrintOrientationID { get; set; }
    public int CompanyCrt { get; set; }
    public int TaxRegimeID { get; set; }
    public int NfseSpecialTaxRegime { get; set; }
    public int NfseIncentiveTax { get; set; }
    public double Total { get; set; }
    public double ProductTotal { get; set; }
    public double ServiceTotal { get; set; }
    public double Discount { get; set; }
    public double Shipping { get; set; }
    public double GeneralTaxes { get; set; }
    public double Insurance { get; set; }
    public double Deduction { get; set; }
    public double FederalTax { get; set; }
    public double ImportTax { get; set; }
    public double StateTax { get; set; }
    public double MunicipalTax { get; set; }
    public double TotalTax { get; set; }
    public string RemoveCnpjCpf { get; set; }
    public string DeliveryCnpjCpf { get; set; }
    public int? SendStatusID { get; set; }
    public int OriginKey { get; set; }

    public int PersonInvoiceID { get; set; }
    public int BillingAddressID { get; set; }
    public int PickupAddressID { get; set; }
    public int DeliveryAddressID { get; set; }

    public int ConsignorAddressID { get; set; }
    public int OperationTypeID { get; set; }
    public int OperationTypeCode { get; set; }
    public int TransactionNatureID { get; set; }
    public int? TakenInvoiceID { get; set; }
    public int DefaultCfopID { get; set; }
    public string DefaultCfopCode { get; set; }
    public int? IcmsContributorTypeID { get; set; }
    public int IsConsumer { get; set; }
    public int? InRecovery { get; set; }
    public bool? IsImported { get; set; }
    public int? InvoiceConsumerPresenceCode { get; set; }
    public int? IntermediaryCode { get; set; }
    public string IntermediaryCNPJ { get; set; }
    public string IntermediaryIdentification { get; set; }
    public string ReturnAccessKey { get; set; }
    public List<InvoiceAccessKeyReference> AccessKeyReferenced { get; set; }
    public string TargetIssueCode { get; set; }
    public string IbptSource { get; set; }
    public int CompanyActivityCodeID { get; set; }
    public string CompanyActivityCode { get; set; }
    public int EmissionCode { get; set; }
    

    public RalsaZo.Models.Person.PersonInvoice PersonInvoice { get; set; }
    public RalsaZo.Models.Person.PersonInvoiceAddress BillingAddress { get; set; }
    public RalsaZo.Models.Person.PersonInvoiceAddress PickupAddress { get; set; }
    public RalsaZo.Models.Person.PersonInvoiceAddress DeliveryAddress { get; set; }
    public RalsaZo.Models.Person.PersonInvoice ConsignorInvoice { get; set; }
    public RalsaZo.Models.Person.PersonInvoiceAddress ConsignorAddress { get; set; }

    public InvoiceCarrier InvoiceCarrier { get; set; }
    public RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration Company { get; set; }
    public RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress CompanyFatAddress { get; set; }
    public RalsaZo.Models.Tax.TransactionNature TransactionNature { get; set; }
    public List<InvoiceItem> Items { get; set; }
    public List<InvoicePayment> Payments { get; set; }
    public List<InvoiceDuplicate> Duplicates { get; set; }
    /// <summary>
    /// InvoiceControl here is the InvoiceIssuer type brought in by the alias at the top of the
    /// file.
    /// </summary>
    public List<InvoiceControl> InvoiceControl { get; set; }
    public int? RefInvoiceTypeID { get; set; }
    public List<RefInvoiceInformation> RefInvoiceInformationList { get; set; }
    public string Danfe { get; set; }
    public string QRCode { get; set; }
    public string Xml { get; set; }
    public string XmlUrl { get; set; }
    public string ReferenceXmlUrl { get; set; }
    public string CancelXml { get; set; }
    public string CancelXmlUrl { get; set; }
    public string Protocol { get; set; }
    public List<string> ProtocolList { get; set; }
    public string ProtocolXml { get; set; }
    public string ProtocolXmlUrl { get; set; }
    public string CancelProtocol { get; set; }
    public string CancelProtocolXml { get; set; }
    public string CancelProtocolXmlUrl { get; set; }
    public string CorrectionProtocol { get; set; }
    public string CorrectionProtocolXml { get; set; }
    public string CorrectionProtocolXmlUrl { get; set; }
    public string CorrectionXml { get; set; }
    public string CorrectionXmlUrl { get; set; }
    public int? CorrectionSequence { get; set; }

    public string AdditionalInformation { get; set; }
    public string AdditionalInformationTax { get; set; }
    public DateTime? ContingencyDate { get; set; }
    public string ContingencyReason { get; set; }

    public int PaymentType { get; set; }
    public string PaymentCode { get; set; }

    public int InstallID { get; set; }
    public string BillNumber { get; set; }
    public double BillValue { get; set; }
    public double BillOriginalValue { get; set; }
    public double BillDiscount { get; set; }

    public string QRCodeTokenID { get; set; }
    public string QRCodeTokenCsc { get; set; }

    public long NextInvoiceNumber { get; set; }

    public long? ServiceInvoiceNumber { get; set; }
    public bool UseInputOutputHour { get; set; }

    public long? COO { get; set; }
    public string OfflineID { get; set; }
    public TimeZoneInfo ConfiguredTimeZone { get; set; }

    /// <summary>
    /// These four status flags are independent booleans. Nothing in this class keeps them mutually
    /// exclusive.
    /// </summary>
    public bool Issued { get; set; }
    public bool Canceled { get; set; }
    public bool Denied { get; set; }
    public bool Processing { get; set; }

    /// <summary>
    /// The getter returns only the entries valid today, and it builds a new list on every read.
    /// Adding to or removing from the returned list therefore leaves the stored list unchanged;
    /// only assigning through the setter replaces it.
    /// </summary>
    public List<RalsaZo.Models.Tax.TaxCalc> taxMatrix
    {
        // A null StartDate or EndDate counts as open-ended. The comparison uses DateTime.Today,
        // which is local midnight and ignores ConfiguredTimeZone. An entry starting tomorrow is
        // excluded, one ending today is kept, and one starting at 10:00 today is excluded until
        // tomorrow. If the backing list is null, the result is null.
        get => TaxMatrix?
            .Where(
                x => (x.StartDate == null || x.StartDate <= DateTime.Today)
                     && (x.EndDate == null || x.EndDate >= DateTime.Today)
            )
            .ToList();
        // Stores the list as given, with no filtering, so entries that have expired or have not
        // started yet are kept and only hidden when read.
        set => TaxMatrix = value;
    }

    public bool IsComplementary { get; set; }
    public bool IsAdjust { get; set; }
    public bool IsOwnIssuer { get; set; }

    public bool? InHomologation { get; set; }

    // ReSharper disable once InconsistentNaming
    public List<RalsaZo.Models.Configuration.FiscalInvoiceDownloadAllowed> InvoiceDownloadAllowedList { get; set; }

    // ReSharper disable once InconsistentNaming
    public double IPTUCredit { get; set; }
    public string ServiceDescription { get; set; }
    public string ExportLeavingUF { get; set; }
    public string ExportLeavingLocal { get; set; }

    public string ExportShippingPlace { get; set; }

    // ReSharper disable once InconsistentNaming
    public decimal? ImportCustomsExpenses { get; set; }

    // ReSharper disable once InconsistentNaming
    public decimal? ImportIOF { get; set; }

    /// <summary>
    /// CTe Information if destination address is OUTSIDE_BR
    /// </summary>
    public bool IsExterior { get; set; }

    /// <summary>
    /// The template choice travels with the invoice as an enum value.
    /// </summary>
    public TemplateTypeEnum TemplateType { get; set; }

    #region CTe PROPERTIES
    /// <summary>
    /// The CTe flags are nullable, so null means the value was never set rather than false.
    /// </summary>
    public bool? IsGlobalizedCTe { get; set; }
    public bool? IsMultipleRecipients { get; set; }
    public bool? IsMultipleSenders { get; set; }
    public bool? IsSubstitutionCTe { get; set; }
    public string SubstitutionAccessKey { get; set; }
    public bool? IsComplementaryCTe { get; set; }
    public string ComplementaryCTeAccessKey { get; set; }
    public bool? IsSubcontractCTe { get; set; }
    #endregion
}
/// <summary>
/// Holds up to three recipient addresses plus per-model flags, all independent of one another.
/// </summary>
public class InvoiceAccountantSendMailConfig
{
    public int InstallID { get; set; }
    public string CompanyName { get; set; }
    public string CompanyEmail { get; set; }
    public string Email1 { get; set; }
    public string Email2 { get; set; }
    public string Email3 { get; set; }
    public bool HasCfe { get; set; }
    public bool HasNFCe { get; set; }
    public bool HasNFe { get; set; }
    public bool HasNFSe { get; set; }
}
/// <summary>
/// Repeats the Invoice status and identity members under the same names, plus IsContigency. No
/// conversion between the two types is shown here.
/// </summary>
public class InvoiceBasicInfo
{
    public int? IsSyncEmission { get; set; }
    public int Environment { get; set; }
    public int InstallID { get; set; }
    public int InvoiceID { get; set; }
    public int InvoiceModel { get; set; }
    public bool Issued { get; set; }
    public bool Canceled { get; set; }
    public bool Denied { get; set; }
    public bool Processing { get; set; }
    public bool? InHomologation { get; set; }
    public bool? IsContigency { get; set; }
}
}
