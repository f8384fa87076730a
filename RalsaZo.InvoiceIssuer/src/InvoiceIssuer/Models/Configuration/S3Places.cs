/*
 * Names storage locations. The enum value identifies each location, and its Description attribute
 * holds the bucket or path text.
 */
using System.ComponentModel;

namespace RalsaZo.InvoiceIssuer.Models.Configuration
{
	public enum S3Places
	{
		/// <summary>
		/// None is 0, so an unset field reads as None. No member has the value 6.
		/// </summary>
		None = 0,
		[Description("ralsazo-cdn/files/1253/ecommerce")]
		InstalEcommerce = 1,
		[Description("ralsazo-cdn/files/1253/products")]
		InstallProducts = 2,
		[Description("ralsazo-cdn/files/1253/profile")]
		InstallProfile = 3,
		[Description("ralsazo-cdn/files/1253/users")]
		InstallUsers = 4,
		[Description("ralsazo-cdn/files/1253/xmlInvoice")]
		XmlInvoice = 5,
		[Description("ralsazo-private/certificates")]
		Certificate = 7,
		[Description("ralsazo-log/1253/cyrarel")]
		LogCyraRel = 8,
		/// <summary>
		/// From SyncRequest on, most Descriptions put a label prefix before the bucket name, while
		/// the earlier ones are bare paths. Code that reads Descriptions as paths therefore sees
		/// both forms.
		/// </summary>
		[Description("S3: ralsazo-sync/1253/request")]
		SyncRequest = 9,
		[Description("S3: ralsazo-sync/1253/response")]
		SyncResponse = 10,
		[Description("S3: ralsazo-temp")]
		TempNew = 11,
		[Description("S3: ralsazo-import")]
		ImportData = 12,
		[Description("S3: ralsazo-sftp")]
		Sftp = 13,
		[Description("S3: fennovio-deliveryapp")]
		DeliveryApp = 14,
		[Description("S3: ralsazo_log")]
		RalsaZoLog = 15,
		[Description("S3: ralsazo_erp-document")]
		ErpDocument = 16,
		/// <summary>
		/// BaseCdn is the only member whose Description is empty.
		/// </summary>
		[Description("")]
		BaseCdn = 17,
		[Description("S3: ralsazo-brarito-dev")]
		Brarito = 18,
		[Description("S3: invoiceissuer-consult")]
		InvoiceConsult = 19,
		/// <summary>
		/// The contingency-save and by-order locations are subpaths of the XmlInvoice path.
		/// </summary>
		[Description("ralsazo-cdn/files/1253/xmlInvoice/contingencySave")]
		InvoiceContingencySave = 20,
		[Description("ralsazo-cdn/files/1253/xmlInvoice/byOrderSave")]
		InvoiceByOrderySave = 21
		
	}
}
