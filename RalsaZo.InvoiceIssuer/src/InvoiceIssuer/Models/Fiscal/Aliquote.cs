/*
 * Plain data record linking a city and a tax tribute to three decimal aliquote values (base,
 * substitution, deferral) and a tax matrix consumption id.
 */
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class Aliquote
    {
	    public int AliquoteID { get; set; }	    
		public int CityID { get; set; }	    
		public decimal AliquoteValue { get; set; }	    
		public decimal AliquoteSubstitution { get; set; }	    
		public decimal AliquoteDeferral { get; set; }	    
		public int TaxMatrixConsumptionID { get; set; }	    
		public EnumTaxTribute TaxTributeID { get; set; }	    
	}
}
