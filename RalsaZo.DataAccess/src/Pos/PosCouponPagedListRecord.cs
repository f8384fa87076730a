/*
 * Flat row for a paged coupon listing: the coupon's state and dates, the client's identity
 * documents, the totals, which invoice kinds it appears in, and the optional invoice number,
 * series, model, state code and issue date.
 */
using RalsaZo.Models.Person;
using System;
using static RalsaZo.Models.Person.PersonEntityTypesEnum;

namespace RalsaZo.DataAccess.Pos
{
	public class PosCouponPagedListRecord
	{
		public int CouponID { get; set; }
		public bool IsCanceled { get; set; }
		public DateTime IssueDate { get; set; }
		public DateTime? CancelDate { get; set; }
		public int ClientID { get; set; }
		public string OfficialName { get; set; }
		public PersonEntityTypesEnum PersonEntityType { get; set; }
		public string Cpf { get; set; }
		public string DocumentNumber { get; set; }
		public string Cnpj { get; set; }
		public string Ie { get; set; }
		public decimal Total { get; set; }
		public decimal Balance { get; set; }
		public bool InNfe { get; set; }
		public bool InNfce { get; set; }
		public bool InCfe { get; set; }
		public bool InNFse { get; set; }
		public string Email { get; set; }
		public string InvoiceInformation { get; set; }
		public bool IsDelivery { get; set; }
		/// <summary>
		/// These invoice fields are nullable, so a row can carry no invoice data at all.
		/// </summary>
		public long? InvoiceNumber { get; set; }
		public long? InvoiceSerie { get; set; }
		public long? InvoiceModel { get; set; }
		public long? StateCode { get; set; }
		public DateTime? InvoiceIssueDate { get; set; }
	}
}
