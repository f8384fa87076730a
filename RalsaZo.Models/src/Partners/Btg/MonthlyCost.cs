/*
 * Shapes a monthly report: MonthyData holds MonthlyRow entries and a separate quantityRows count.
 * Each row pairs a customer Person with five monthly series and with top-five customer and
 * supplier rankings. All five series share MonthlyClass, 37 decimal slots named month_00 through
 * month_36, so code that walks one series can walk any of them. Person is also the customer type
 * in the daily report rows.
 */
namespace RalsaZo.Models.Partners.Btg
{
    public class Person
    {
        public string name { get; set; }
        public string razaoSocial { get; set; }
        public string cnpj { get; set; }
    }

    public class MonthlyClass
    {
        /// <summary>
        /// These are thirty-seven separate properties rather than an array, so a loop over months
        /// must name each slot or use reflection. For example, month_07 is the eighth slot.
        /// </summary>
        public decimal month_00 { get; set; }
        public decimal month_01 { get; set; }
        public decimal month_02 { get; set; }
        public decimal month_03 { get; set; }
        public decimal month_04 { get; set; }
        public decimal month_05 { get; set; }
        public decimal month_06 { get; set; }
        public decimal month_07 { get; set; }
        public decimal month_08 { get; set; }
        public decimal month_09 { get; set; }
        public decimal month_10 { get; set; }
        public decimal month_11 { get; set; }
        public decimal month_12 { get; set; }
        public decimal month_13 { get; set; }
        public decimal month_14 { get; set; }
        public decimal month_15 { get; set; }
        public decimal month_16 { get; set; }
        public decimal month_17 { get; set; }
        public decimal month_18 { get; set; }
        public decimal month_19 { get; set; }
        public decimal month_20 { get; set; }
        public decimal month_21 { get; set; }
        public decimal month_22 { get; set; }
        public decimal month_23 { get; set; }
        public decimal month_24 { get; set; }
        public decimal month_25 { get; set; }
        public decimal month_26 { get; set; }
        public decimal month_27 { get; set; }
        public decimal month_28 { get; set; }
        public decimal month_29 { get; set; }
        public decimal month_30 { get; set; }
        public decimal month_31 { get; set; }
        public decimal month_32 { get; set; }
        public decimal month_33 { get; set; }
        public decimal month_34 { get; set; }
        public decimal month_35 { get; set; }
        public decimal month_36 { get; set; }
    }

    /// <summary>
    /// These five subclasses add no members; each only gives one series in MonthlyRow its own type.
    /// </summary>
    public class MonthlyCost : MonthlyClass
    {
    }

    public class MonthlyExpenses : MonthlyClass
    {
    }

    public class MonthlyInvoicing : MonthlyClass
    {
    }

    public class MonthlyCustomerQuantity : MonthlyClass
    {
    }

    /// <summary>
    /// Quantities are stored as decimal too, because they inherit the same MonthlyClass slots.
    /// </summary>
    public class MonthlyEmployerQuantity : MonthlyClass
    {
    }

    public class InvoicingCustomer
    {
        /// <summary>
        /// Entries and percentages pair by suffix number: customerTop_1 goes with percentageTop_1,
        /// and so on up to 5.
        /// </summary>
        public Person customerTop_1 { get; set; }
        public Person customerTop_2 { get; set; }
        public Person customerTop_3 { get; set; }
        public Person customerTop_4 { get; set; }
        public Person customerTop_5 { get; set; }
        public decimal percentageTop_1 { get; set; }
        public decimal percentageTop_2 { get; set; }
        public decimal percentageTop_3 { get; set; }
        public decimal percentageTop_4 { get; set; }
        public decimal percentageTop_5 { get; set; }
    }

    public class InvoicingSupplier
    {
        public Person supplierTop_1 { get; set; }
        public Person supplierTop_2 { get; set; }
        public Person supplierTop_3 { get; set; }
        public Person supplierTop_4 { get; set; }
        public Person supplierTop_5 { get; set; }

        /// <summary>
        /// Supplier percentages are int while customer percentages are decimal. A share such as
        /// 12.5 fits InvoicingCustomer, but only whole numbers fit here.
        /// </summary>
        public int percentageTop_1 { get; set; }
        public int percentageTop_2 { get; set; }
        public int percentageTop_3 { get; set; }
        public int percentageTop_4 { get; set; }
        public int percentageTop_5 { get; set; }
    }

    public class MonthlyRow
    {
        public Person customer { get; set; }
        public MonthlyCost monthlyCost { get; set; }
        public MonthlyExpenses monthlyExpenses { get; set; }
        public MonthlyInvoicing monthlyInvoicing { get; set; }
        public MonthlyCustomerQuantity monthlyCustomerQuantity { get; set; }
        public MonthlyEmployerQuantity monthlyEmployerQuantity { get; set; }
        public InvoicingCustomer invoicingCustomer { get; set; }
        public InvoicingSupplier invoicingSupplier { get; set; }
    }

    public class MonthyData
    {
        public System.Collections.Generic.List<MonthlyRow> monthlyRows { get; set; }
        /// <summary>
        /// quantityRows is kept apart from monthlyRows.Count and is not kept in step with it here.
        /// </summary>
        public int quantityRows { get; set; }
    }
}
