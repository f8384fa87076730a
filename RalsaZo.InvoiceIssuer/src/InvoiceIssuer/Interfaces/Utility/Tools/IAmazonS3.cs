/*
 * Declares storage helpers over Amazon S3 and DynamoDB. They download certificates and files, read
 * and write DynamoDB Document items, and upload text such as invoice XML. Every member takes the
 * per-call request-info object first. The invoice uploads identify objects by installID and
 * filename, and UploadDFEAsync also takes an EnumMethodRequest.
 */
using Amazon.DynamoDBv2.DocumentModel;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using RalsaZo.Interfaces.Logging;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;

namespace RalsaZo.InvoiceIssuer.Interfaces.Utility.Tools
{
	/// <summary>
	/// This interface has the same simple name as the AWS SDK's Amazon.S3.IAmazonS3. A file that
	/// imports both namespaces must qualify the name to avoid an ambiguous reference.
	/// </summary>
	public interface IAmazonS3
	{
		Task<X509Certificate2> DownloadCertificateAsync(RequestInfoFennovio requestInfoFennovio, string name, string password);
		/// <summary>
		/// Unlike DownloadCertificateAsync, this method takes no password and returns raw bytes
		/// rather than an X509Certificate2.
		/// </summary>
		Task<byte[]> DownloadCertificateBytesAsync(RequestInfoFennovio requestInfoFennovio, string name);
		Task<string> DownloadCertificateToPathAsync(RequestInfoFennovio requestInfoFennovio, string name, string password, string outputPath);
		Task<string> DownloadToPathAsync(RequestInfoFennovio requestInfoFennovio, string bucketName, string serverPath, string outputPath);
		Task<string> DownloadXmlInvoiceAsync(RequestInfoFennovio requestInfoFennovio, int installID, string filename);
		Task<Document> GetDynamoDocumentAsync(RequestInfoFennovio requestInfoFennovio, string tableName, string key);
		Task<Document> PutDynamoDocumentAsync(RequestInfoFennovio requestInfoFennovio, string tableName, Document document);
		Task<string> UploadTextAsync(RequestInfoFennovio requestInfoFennovio, string s3BucketName, string s3Url, string serverPath, string text);
		Task<string> UploadXmlInvoiceAsync(RequestInfoFennovio requestInfoFennovio, int installID, string filename, string text);
		Task<string> UploadInvoiceContingencySaveAsync(RequestInfoFennovio requestInfoFennovio, int installID, string filename, string text);
		Task<string> UploadXmlByOrderToS3Async(RequestInfoFennovio requestInfoFennovio, int installID, string filename, string text);
		Task<string> UploadDFEAsync(RequestInfoFennovio requestInfoFennovio, int installID, EnumMethodRequest methodRequest, string filename, string text);
	}
}
