/*
 * Wraps the cloud SDK clients for S3, SQS, DynamoDB and Lambda behind static helpers that other
 * code calls without managing clients itself. Most S3 calls start from an S3Places value and an
 * install id: GetS3Config maps them to a bucket, a public base URL and a key prefix, and the
 * overloads join that prefix with a file name before handing off to the bucket/key methods that do
 * the transfer. Credentials, region and bucket settings come from the logger's AppSettings
 * dictionary when it has at least one entry, and otherwise from Configuration. Each call builds a
 * fresh client, and synchronous methods block on the SDK's async calls.
 */
using Amazon;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.Lambda;
using Amazon.Lambda.Model;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.SQS;
using Amazon.SQS.Model;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
namespace RalsaZo.Utils
{
	/// <summary>
	/// Static helper with no fields, so calls share no state apart from the configuration they
	/// read.
	/// </summary>
	public static class AmazonHelper
	{
		/// <summary>
		/// Location of one S3 object, worked out from its full URL by GetS3ItemInfoFromS3Url: the
		/// bucket comes from the place's configuration, and ServerPath and ItemFilename come from
		/// the URL.
		/// </summary>
		public class S3ItemInfo
		{
			public AmazonHelper.S3Places S3Place { get; set; }

			public string BucketName { get; set; }

			public string ServerPath { get; set; }

			public string ItemFilename { get; set; }

			public S3ItemInfo(AmazonHelper.S3Places s3Place, string bucketName, string serverPath, string itemFilename)
			{
				this.S3Place = s3Place;
				this.BucketName = bucketName;
				this.ServerPath = serverPath;
				this.ItemFilename = itemFilename;
			}
		}
		/// <summary>
		/// Result of SqsGetAsync. Items starts as an empty list, so a receive that returns no
		/// messages gives an empty list rather than null.
		/// </summary>
		public class ResponseSqsGet
		{
			public List<AmazonHelper.ResponseSqsGetItem> Items { get; set; }

			public ResponseSqsGet()
			{
				this.Items = new List<AmazonHelper.ResponseSqsGetItem>();
			}
		}
		/// <summary>
		/// One received SQS message. ReceiptHandle is the value SqsDeleteAsync and SqsDeleteSync
		/// take to remove this message from the queue after it has been processed.
		/// </summary>
		public class ResponseSqsGetItem
		{
			public string Body { get; set; }

			public string ReceiptHandle { get; set; }

			public ResponseSqsGetItem(string body, string receiptHandle)
			{
				this.Body = body;
				this.ReceiptHandle = receiptHandle;
			}
		}
		/// <summary>
		/// Logical storage places. Only the members handled in GetS3Config's switch can be
		/// resolved; None and every member from AccessoryFiles onward reach its default case and
		/// throw "Invalid S3Place". GetS3Config builds paths from configuration keys and does not
		/// read these Description attributes.
		/// </summary>
		public enum S3Places
		{
			/// <summary>
			/// Value 0, and the default for an unset S3Places field. GetS3Config has no case for it
			/// and throws.
			/// </summary>
			None,
			[System.ComponentModel.Description("ralsazo-cdn/files/1253/ecommerce")]
			InstalEcommerce,
			[System.ComponentModel.Description("ralsazo-cdn/files/1253/products")]
			InstallProducts,
			[System.ComponentModel.Description("ralsazo-cdn/files/1253/profile")]
			InstallProfile,
			[System.ComponentModel.Description("ralsazo-cdn/files/1253/users")]
			InstallUsers,
			[System.ComponentModel.Description("ralsazo-cdn/files/1253/xmlInvoice")]
			XmlInvoice,
			/// <summary>
			/// Explicit numbers fix some values. A member without one takes the previous value plus
			/// one, so XmlInvoice is 5, LogCyraRel is 8 and InstallProfileBanking is 28, and
			/// inserting a member before an unnumbered one shifts that member's number.
			/// </summary>
			[System.ComponentModel.Description("ralsazo-private/certificates")]
			Certificate = 7,
			[System.ComponentModel.Description("ralsazo-log/1253/cyrarel")]
			LogCyraRel,
			[System.ComponentModel.Description("S3: ralsazo-sync/1253/request")]
			SyncRequest,
			[System.ComponentModel.Description("S3: ralsazo-sync/1253/response")]
			SyncResponse,
			[System.ComponentModel.Description("S3: ralsazo-temp")]
			TempNew,
			[System.ComponentModel.Description("S3: ralsazo-import")]
			ImportData,
			[System.ComponentModel.Description("S3: ralsazo-sftp")]
			Sftp,
			[System.ComponentModel.Description("S3: fennovio-deliveryapp")]
			DeliveryApp = 14,
			[System.ComponentModel.Description("S3: ralsazo_erp-document")]
			ErpDocument = 16,
			/// <summary>
			/// Maps to the CDN bucket with the bare "files" prefix, not one scoped to an install.
			/// </summary>
			[System.ComponentModel.Description("")]
			BaseCdn = 17,
			[System.ComponentModel.Description("S3: ralsazo-brarito-dev")]
			Brarito = 18,
			[System.ComponentModel.Description("ralsazo-cdn/files/1253/billets")]
			InstallBillets = 19,
			[System.ComponentModel.Description("S3: fennovio-static-content")]
			StaticContent = 20,
			[System.ComponentModel.Description("S3:fennovio-welvanor-bucket")]
			WelvanorBucket = 21,
			[System.ComponentModel.Description("S3:fennovio-garnero-bucket")]
			GarneRo = 22,
			[System.ComponentModel.Description("ralsazo-cdn/files/1253/xmlInvoice/contingencySave")]
			InvoiceContingencySave = 23,
			[System.ComponentModel.Description("ralsazo-cdn/files/1253/valrolio")]
			Valrolio = 25,
			[System.ComponentModel.Description("ralsazo-cdn/files/1253/xmlInvoice/byOrderySave")]
			InvoiceByOrderySave = 26,
			[System.ComponentModel.Description("ralsazo-cdn/files/1253/danfeInvoice")]
			DanfeInvoice = 27,
			[System.ComponentModel.Description("ralsazo-cdn/files/1253/banking")]
			InstallProfileBanking,
			/// <summary>
			/// Members from here to the end have no Description and no case in GetS3Config, so
			/// passing any of them to the S3 helpers throws.
			/// </summary>
			AccessoryFiles,
			AdminBots,
			Alerts,
			Assets,
			BackgroundQueue,
			Backup,
			BillAccount,
			BillingDocument,
			Brinks,
			COMMON_Context,
			CadastroPositivo,
			CardSlips,
			Client,
			ClientImport,
			ClientItems,
			CompanyPrint,
			Delivery3_AdmFiles,
			Delivery3_Files,
			Delivery3_PublicFiles,
			DeliveryAppsBackup,
			Documents,
			ERP,
			ExportacaoDeDados,
			Files,
			Fiscal,
			FiscalXmlFiles,
			GeneralLocation,
			ImgSync,
			Integration,
			Integrations,
			Invoice,
			InvoiceBrabedor,
			LambdaProcessQueueExecution,
			LogMonitorS3BucketPlace,
			MediaClients,
			Mediafile,
			Menu,
			NewsImages,
			Notas,
			Partners,
			PartnersBrivato,
			Pdvs3Dados,
			PosSyncRequestWaitingProcess,
			PosSyncResponse,
			PrintableDocument,
			RalsaZo,
			RepositoryMarketplace,
			RestAuthUsers,
			S3UserContingencyInvoice,
			ServiceApplogs,
			TablesDefaultStructure,
			TrackingsNotifications,
			UserQueueIntegration,
			Xml
		}
		/// <summary>
		/// Resolved target for an S3Places value. BucketName is used for SDK calls, and BucketUrl
		/// is the public base that returned links are built on.
		/// </summary>
		public class S3Config
		{
			public AmazonHelper.S3Places S3Place { get; set; }

			public string BucketName { get; set; }

			public string BucketUrl { get; set; }

			/// <summary>
			/// Key prefix with no leading or trailing slash in every case GetS3Config builds. It is
			/// empty for Sftp, StaticContent, WelvanorBucket and GarneRo, in which case the file
			/// name is the whole key.
			/// </summary>
			public string ServerPathPath { get; set; }

			public S3Config(AmazonHelper.S3Places s3Place, string bucketName, string bucketUrl, string serverPath)
			{
				this.S3Place = s3Place;
				this.BucketName = bucketName;
				this.BucketUrl = bucketUrl;
				this.ServerPathPath = serverPath;
			}
		}
		/// <summary>
		/// Creates a DynamoDB client from access key, secret key and region. It follows the same
		/// rule as the other client factories: the logger's AppSettings win when they hold any
		/// entry, and otherwise global Configuration is read.
		/// </summary>
		private static AmazonDynamoDBClient DynamoGetClient(ILogger logger)
		{
			// A null logger, null AppSettings or an empty dictionary all fall through to the
			// global configuration.
			if (logger != null && logger.AppSettings != null && logger.AppSettings.Count >= 1)
			{
				string appSettingsAccessKey = Configuration.GetStringFromDictionary(logger.AppSettings, "Amazon:AccessKey");
				string appSettingsSecretKey = Configuration.GetStringFromDictionary(logger.AppSettings, "Amazon:SecretKey");
				RegionEndpoint appSettingsRegion = RegionEndpoint.GetBySystemName(Configuration.GetStringFromDictionary(logger.AppSettings, "Amazon:Region"));
				return new AmazonDynamoDBClient(appSettingsAccessKey, appSettingsSecretKey, appSettingsRegion);
			}
			string accessKey = Configuration.GetString("Amazon:AccessKey");
			string secretKey = Configuration.GetString("Amazon:SecretKey");
			RegionEndpoint region = RegionEndpoint.GetBySystemName(Configuration.GetString("Amazon:Region"));
			return new AmazonDynamoDBClient(accessKey, secretKey, region);
		}
		/// <summary>
		/// Writes one item to the named table, turning each entry into a string attribute. On any
		/// failure it throws InvalidOperationException with the table name and the inner message.
		/// entries must include the table's key attributes, and PutItem replaces any existing item
		/// that has the same key.
		/// </summary>
		public static void DynamoWrite(string tableName, Dictionary<string, object> entries, ILogger logger)
		{
			AmazonDynamoDBClient dynamoClient = AmazonHelper.DynamoGetClient(logger);
			try
			{
				// LoadTable fetches the table description from DynamoDB on each call, so an
				// unknown table name fails here, before anything is written.
				ITable dynamoTable = Table.LoadTable(dynamoClient, tableName);
				Document dynamoDoc = new Document();
				foreach (KeyValuePair<string, object> entry in entries)
				{
					// Null values are stored as empty strings, so a null and an empty string read
					// back the same.
					if (entry.Value == null)
					{
						dynamoDoc[entry.Key] = "";
					}
					else if (entry.Value is DateTime || entry.Value is DateTime?)
					{
						// A non-null DateTime? boxes to DateTime, so both type tests match the
						// same values. The string keeps the local time with four fractional-second
						// digits and the UTC offset.
						dynamoDoc[entry.Key] = ((DateTime)entry.Value).ToString("yyyy-MM-dd HH:mm:ss.ffff zzz");
					}
					else
					{
						// Every other type, numbers and booleans included, is stored through its
						// ToString. The item therefore holds only string attributes, and numeric
						// output follows the current culture.
						dynamoDoc[entry.Key] = entry.Value.ToString();
					}
				}
				Stopwatch dynamoSw = Stopwatch.StartNew();
				Task<Document> dynamoTask = dynamoTable.PutItemAsync(dynamoDoc, default(System.Threading.CancellationToken));
				// Blocks until DynamoDB answers. A failure comes out of .Result as an
				// AggregateException, and its message is the one copied into the wrapped error
				// below.
				Document dynamoResult = dynamoTask.Result;
				dynamoSw.Stop();
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException("Erro ao escrever na tabela do Dynamo " + tableName + " -- ERROR: " + ex.Message, ex);
			}
		}
		/// <summary>
		/// Returns the public URL of the install's profile logo.png, the same key UploadCompanyLogo
		/// writes.
		/// </summary>
		public static string GetUrlCompanyLogo(int installID, ILogger logger = null)
		{
			AmazonHelper.S3Config s3Config = AmazonHelper.GetS3Config(AmazonHelper.S3Places.InstallProfile, installID, logger);
			// The ticks query value changes on every call, so each returned URL is new and
			// browsers or the CDN fetch a fresh copy, even though S3 ignores the query when
			// serving the object.
			return string.Format("{0}/{1}/logo.png?v={2}", s3Config.BucketUrl, s3Config.ServerPathPath, DateTime.Now.Ticks.ToString());
		}
		/// <summary>
		/// Always stores the image as PNG under the name logo.png in the install's profile prefix,
		/// replacing any earlier logo.
		/// </summary>
		public static string UploadCompanyLogo(int installID, Image image, ILogger logger = null)
		{
			return AmazonHelper.UploadImage(AmazonHelper.S3Places.InstallProfile, installID, "logo.png", image, ImageFormat.Png, logger);
		}
		/// <summary>
		/// danfe is used as given as the file name under the install's danfeInvoice prefix, and the
		/// content is read as UTF-8 text using global configuration, since no logger is passed.
		/// </summary>
		public static string DownloadDanfe(int installID, string danfe)
		{
			return AmazonHelper.DownloadText(AmazonHelper.S3Places.DanfeInvoice, installID, danfe, null);
		}
		/// <summary>
		/// Builds the public link for a DANFE file. The .pdf extension is appended here, so danfe
		/// is expected without it.
		/// </summary>
		public static string GetDanfeUrl(int installID, string danfe)
		{
			AmazonHelper.S3Config s3Config = AmazonHelper.GetS3Config(AmazonHelper.S3Places.DanfeInvoice, installID, null);
			return string.Format("{0}/{1}/{2}.pdf", s3Config.BucketUrl, s3Config.ServerPathPath, danfe);
		}
		/// <summary>
		/// Downloads a certificate file stored by name under the "certificates" prefix of the
		/// private bucket and opens it with the given password.
		/// </summary>
		public static X509Certificate2 GetInstallCertificate(int installID, string name, string password, ILogger logger = null)
		{
			AmazonHelper.S3Config s3Config = AmazonHelper.GetS3Config(AmazonHelper.S3Places.Certificate, installID, logger);
			string serverPath = string.Format("{0}/{1}", s3Config.ServerPathPath, name);
			X509Certificate2 result;
			try
			{
				// The raw bytes and the password go straight to Certificate.GetCertificate, and
				// its result is returned unchanged.
				result = Certificate.GetCertificate(AmazonHelper.DownloadByteArray(s3Config.BucketName, serverPath, logger), password);
			}
			catch (AmazonS3Exception ex)
			{
				// The S3 exception is kept as the inner exception behind a user-facing message
				// that asks for the certificate to be uploaded again.
				throw new Exception("Não foi possível utilizar o seu certificado no momento. Por favor faça o upload novamente, e então, refaça a operação.", ex);
			}
			return result;
		}
		/// <summary>
		/// Same lookup as GetInstallCertificate but returns the file's bytes without opening them,
		/// so no password is needed.
		/// </summary>
		public static byte[] GetInstallCertificateByte(int installID, string name, ILogger logger = null)
		{
			AmazonHelper.S3Config s3Config = AmazonHelper.GetS3Config(AmazonHelper.S3Places.Certificate, installID, logger);
			string serverPath = string.Format("{0}/{1}", s3Config.ServerPathPath, name);
			byte[] result;
			try
			{
				result = AmazonHelper.DownloadByteArray(s3Config.BucketName, serverPath, logger);
			}
			catch (AmazonS3Exception ex)
			{
				throw new Exception("Não foi possível utilizar o seu certificado no momento. Por favor faça o upload novamente, e então, refaça a operação.", ex);
			}
			return result;
		}
		/// <summary>
		/// Stores an image under the place's prefix and returns its public URL. For example,
		/// InstallProfile with install 7 and "a.png" writes key "files/7/profile/a.png" to the CDN
		/// bucket and returns the CDN URL followed by "/files/7/profile/a.png".
		/// </summary>
		public static string UploadImage(AmazonHelper.S3Places s3Place, int installID, string fileName, Image image, ImageFormat imageFormat, ILogger logger = null)
		{
			AmazonHelper.S3Config s3Config = AmazonHelper.GetS3Config(s3Place, installID, logger);
			string serverPath;
			string key;
			// Key rule shared by all the place-based overloads below: prefix + "/" + fileName, or
			// fileName alone when the prefix is empty, so no key starts with a slash.
			if (!string.IsNullOrEmpty(s3Config.ServerPathPath))
			{
				serverPath = string.Format("{0}/{1}", s3Config.ServerPathPath, fileName);
				key = serverPath;
			}
			else
			{
				key = fileName;
			}
			// From here on, serverPath always holds the final key, whichever branch ran.
			serverPath = key;
			AmazonHelper.UploadImage(s3Config.BucketName, serverPath, image, imageFormat, null, logger);
			// The returned URL is built from configuration only and is not checked against the
			// bucket's actual access settings.
			return string.Format("{0}/{1}", s3Config.BucketUrl, serverPath);
		}
		/// <summary>
		/// Reads an image from the key built like UploadImage's, so the same place, install and
		/// file name reach the same object.
		/// </summary>
		public static Image DownloadImage(AmazonHelper.S3Places s3Place, int installID, string fileName, ILogger logger = null)
		{
			AmazonHelper.S3Config s3Config = AmazonHelper.GetS3Config(s3Place, installID, logger);
			string serverPath;
			string key;
			if (!string.IsNullOrEmpty(s3Config.ServerPathPath))
			{
				serverPath = string.Format("{0}/{1}", s3Config.ServerPathPath, fileName);
				key = serverPath;
			}
			else
			{
				key = fileName;
			}
			serverPath = key;
			return AmazonHelper.DownloadImage(s3Config.BucketName, serverPath, logger);
		}
		/// <summary>
		/// Takes a full public URL, such as one returned by an upload method, and reads the image
		/// from the place's bucket at the URL's path.
		/// </summary>
		public static Image DownloadImageUsingS3ItemFullUrl(AmazonHelper.S3Places s3Place, int installID, string s3ItemFullUrl, ILogger logger = null)
		{
			AmazonHelper.S3ItemInfo s3ItemInfo = AmazonHelper.GetS3ItemInfoFromS3Url(s3Place, installID, s3ItemFullUrl, logger);
			return AmazonHelper.DownloadImage(s3ItemInfo.BucketName, s3ItemInfo.ServerPath, logger);
		}
		/// <summary>
		/// Stores text as UTF-8 under the place's prefix and returns the public URL, with the key
		/// built as in UploadImage.
		/// </summary>
		public static string UploadText(AmazonHelper.S3Places s3Place, int installID, string fileName, string text, ILogger logger = null)
		{
			AmazonHelper.S3Config s3Config = AmazonHelper.GetS3Config(s3Place, installID, logger);
			string serverPath;
			string key;
			if (!string.IsNullOrEmpty(s3Config.ServerPathPath))
			{
				serverPath = string.Format("{0}/{1}", s3Config.ServerPathPath, fileName);
				key = serverPath;
			}
			else
			{
				key = fileName;
			}
			serverPath = key;
			AmazonHelper.UploadText(s3Config.BucketName, serverPath, text, null, logger);
			return string.Format("{0}/{1}", s3Config.BucketUrl, serverPath);
		}
		/// <summary>
		/// Stores raw bytes under the place's prefix and returns the public URL. Passing a null
		/// array fails when the MemoryStream is created in the bucket/key overload.
		/// </summary>
		public static string UploadByteArray(AmazonHelper.S3Places s3Place, int installID, string fileName, byte[] byteArray, ILogger logger = null)
		{
			AmazonHelper.S3Config s3Config = AmazonHelper.GetS3Config(s3Place, installID, logger);
			string serverPath;
			string key;
			if (!string.IsNullOrEmpty(s3Config.ServerPathPath))
			{
				serverPath = string.Format("{0}/{1}", s3Config.ServerPathPath, fileName);
				key = serverPath;
			}
			else
			{
				key = fileName;
			}
			serverPath = key;
			AmazonHelper.UploadByteArray(s3Config.BucketName, serverPath, byteArray, null, logger);
			return string.Format("{0}/{1}", s3Config.BucketUrl, serverPath);
		}
		/// <summary>
		/// Reads the object at the place's key and decodes it as UTF-8. A missing key surfaces as
		/// the InvalidOperationException that DownloadStream throws.
		/// </summary>
		public static string DownloadText(AmazonHelper.S3Places s3Place, int installID, string fileName, ILogger logger = null)
		{
			AmazonHelper.S3Config s3Config = AmazonHelper.GetS3Config(s3Place, installID, logger);
			string serverPath;
			string key;
			if (!string.IsNullOrEmpty(s3Config.ServerPathPath))
			{
				serverPath = string.Format("{0}/{1}", s3Config.ServerPathPath, fileName);
				key = serverPath;
			}
			else
			{
				key = fileName;
			}
			serverPath = key;
			return AmazonHelper.DownloadText(s3Config.BucketName, serverPath, logger);
		}
		/// <summary>
		/// Resolves the bucket from s3Place rather than from the URL's host, so the URL's path must
		/// exist in the place's configured bucket.
		/// </summary>
		public static string DownloadTextUsingS3ItemFullUrl(AmazonHelper.S3Places s3Place, int installID, string s3ItemFullUrl, ILogger logger = null)
		{
			AmazonHelper.S3ItemInfo s3ItemInfo = AmazonHelper.GetS3ItemInfoFromS3Url(s3Place, installID, s3ItemFullUrl, logger);
			return AmazonHelper.DownloadText(s3ItemInfo.BucketName, s3ItemInfo.ServerPath, logger);
		}
		/// <summary>
		/// Async version of the place-based DownloadText. The key is built synchronously before the
		/// first await.
		/// </summary>
		public static Task<string> DownloadTextAsync(AmazonHelper.S3Places s3Place, int installID, string fileName, ILogger logger = null)
		{
			AmazonHelper.S3Config s3Config = AmazonHelper.GetS3Config(s3Place, installID, logger);
			string serverPath;
			string key;
			if (!string.IsNullOrEmpty(s3Config.ServerPathPath))
			{
				serverPath = string.Format("{0}/{1}", s3Config.ServerPathPath, fileName);
				key = serverPath;
			}
			else
			{
				key = fileName;
			}
			serverPath = key;
			return AmazonHelper.DownloadTextAsync(s3Config.BucketName, serverPath, logger);
		}
		/// <summary>
		/// Async version of DownloadTextUsingS3ItemFullUrl, with the same rule that the bucket
		/// comes from s3Place.
		/// </summary>
		public static Task<string> DownloadTextAsyncUsingItemFullUrl(AmazonHelper.S3Places s3Place, int installID, string s3ItemFullUrl, ILogger logger = null)
		{
			AmazonHelper.S3ItemInfo s3ItemInfo = AmazonHelper.GetS3ItemInfoFromS3Url(s3Place, installID, s3ItemFullUrl, logger);
			return AmazonHelper.DownloadTextAsync(s3ItemInfo.BucketName, s3ItemInfo.ServerPath, logger);
		}
		/// <summary>
		/// Downloads the whole object into memory and returns its bytes, with the key built from
		/// the place's prefix and fileName.
		/// </summary>
		public static byte[] DownloadByteArray(AmazonHelper.S3Places s3Place, int installID, string fileName, ILogger logger = null)
		{
			AmazonHelper.S3Config s3Config = AmazonHelper.GetS3Config(s3Place, installID, logger);
			string serverPath;
			string key;
			if (!string.IsNullOrEmpty(s3Config.ServerPathPath))
			{
				serverPath = string.Format("{0}/{1}", s3Config.ServerPathPath, fileName);
				key = serverPath;
			}
			else
			{
				key = fileName;
			}
			serverPath = key;
			return AmazonHelper.DownloadByteArray(s3Config.BucketName, serverPath, logger);
		}
		public static byte[] DownloadByteArrayUsingS3ItemFullUrl(AmazonHelper.S3Places s3Place, int installID, string s3ItemFullUrl, ILogger logger = null)
		{
			AmazonHelper.S3ItemInfo s3ItemInfo = AmazonHelper.GetS3ItemInfoFromS3Url(s3Place, installID, s3ItemFullUrl, logger);
			return AmazonHelper.DownloadByteArray(s3ItemInfo.BucketName, s3ItemInfo.ServerPath, logger);
		}
		/// <summary>
		/// Returns the live S3 response stream. The caller owns it and must dispose it to release
		/// the connection.
		/// </summary>
		public static Stream DownloadStream(AmazonHelper.S3Places s3Place, int installID, string fileName, ILogger logger = null)
		{
			AmazonHelper.S3Config s3Config = AmazonHelper.GetS3Config(s3Place, installID, logger);
			string serverPath;
			string key;
			if (!string.IsNullOrEmpty(s3Config.ServerPathPath))
			{
				serverPath = string.Format("{0}/{1}", s3Config.ServerPathPath, fileName);
				key = serverPath;
			}
			else
			{
				key = fileName;
			}
			serverPath = key;
			return AmazonHelper.DownloadStream(s3Config.BucketName, serverPath, logger);
		}
		/// <summary>
		/// Returns the live response stream for a full URL's path in the place's bucket, and the
		/// caller must dispose it.
		/// </summary>
		public static Stream DownloadStreamUsingS3ItemFullUrl(AmazonHelper.S3Places s3Place, int installID, string s3ItemFullUrl, ILogger logger = null)
		{
			AmazonHelper.S3ItemInfo s3ItemInfo = AmazonHelper.GetS3ItemInfoFromS3Url(s3Place, installID, s3ItemFullUrl, logger);
			return AmazonHelper.DownloadStream(s3ItemInfo.BucketName, s3ItemInfo.ServerPath, logger);
		}
		/// <summary>
		/// Uploads from the caller's stream, which stays open and is still owned by the caller
		/// afterwards.
		/// </summary>
		public static string UploadStream(AmazonHelper.S3Places s3Place, int installID, string fileName, Stream stream, ILogger logger = null)
		{
			AmazonHelper.S3Config s3Config = AmazonHelper.GetS3Config(s3Place, installID, logger);
			string serverPath;
			string key;
			if (!string.IsNullOrEmpty(s3Config.ServerPathPath))
			{
				serverPath = string.Format("{0}/{1}", s3Config.ServerPathPath, fileName);
				key = serverPath;
			}
			else
			{
				key = fileName;
			}
			serverPath = key;
			AmazonHelper.UploadStream(s3Config.BucketName, serverPath, stream, null, logger);
			return string.Format("{0}/{1}", s3Config.BucketUrl, serverPath);
		}
		/// <summary>
		/// Deletes the object at the place's key.
		/// </summary>
		public static void DeleteItem(AmazonHelper.S3Places s3Place, int installID, string fileName, ILogger logger = null)
		{
			AmazonHelper.S3Config s3Config = AmazonHelper.GetS3Config(s3Place, installID, logger);
			string serverPath;
			string key;
			if (!string.IsNullOrEmpty(s3Config.ServerPathPath))
			{
				serverPath = string.Format("{0}/{1}", s3Config.ServerPathPath, fileName);
				key = serverPath;
			}
			else
			{
				key = fileName;
			}
			serverPath = key;
			AmazonHelper.DeleteItem(s3Config.BucketName, serverPath, logger);
		}
		/// <summary>
		/// Public because other code can use it for S3 calls not wrapped here. Each call returns a
		/// new client built from the same two credential sources as the other factories.
		/// </summary>
		public static AmazonS3Client GetS3Client(ILogger logger = null)
		{
			// Any non-empty AppSettings dictionary is used in full. There is no per-key fallback,
			// so a dictionary without the Amazon keys is not completed from global configuration.
			if (logger != null && logger.AppSettings != null && logger.AppSettings.Count >= 1)
			{
				string appSettingsAccessKey = Configuration.GetStringFromDictionary(logger.AppSettings, "Amazon:AccessKey");
				string appSettingsSecretKey = Configuration.GetStringFromDictionary(logger.AppSettings, "Amazon:SecretKey");
				RegionEndpoint appSettingsRegion = RegionEndpoint.GetBySystemName(Configuration.GetStringFromDictionary(logger.AppSettings, "Amazon:Region"));
				return new AmazonS3Client(appSettingsAccessKey, appSettingsSecretKey, appSettingsRegion);
			}
			string accessKey = Configuration.GetString("Amazon:AccessKey");
			string secretKey = Configuration.GetString("Amazon:SecretKey");
			RegionEndpoint region = RegionEndpoint.GetBySystemName(Configuration.GetString("Amazon:Region"));
			return new AmazonS3Client(accessKey, secretKey, region);
		}
		/// <summary>
		/// Uploads a local file by opening it and streaming it to the given bucket and key.
		/// </summary>
		public static void UploadFile(string bucketName, string serverPath, string localFilePath, int? cacheControlMaxAgeSeconds = null, ILogger logger = null)
		{
			// FileMode.Open throws FileNotFoundException before any S3 call when the path does not
			// exist. The using closes the file once the upload has finished or failed.
			using (FileStream fileStream = new FileStream(localFilePath, FileMode.Open))
			{
				AmazonHelper.UploadStream(bucketName, serverPath, fileStream, cacheControlMaxAgeSeconds, logger);
			}
		}
		/// <summary>
		/// Encodes the image in memory in the requested format and uploads those bytes to the
		/// bucket and key.
		/// </summary>
		public static void UploadImage(string bucketName, string serverPath, Image image, ImageFormat imageFormat, int? cacheControlMaxAgeSeconds = null, ILogger logger = null)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				// After Save the MemoryStream holds the whole encoded image, and its position is
				// left at the end of the written data.
				image.Save(ms, imageFormat);
				AmazonHelper.UploadStream(bucketName, serverPath, ms, cacheControlMaxAgeSeconds, logger);
			}
		}
		/// <summary>
		/// Encodes text with Encoding.UTF8, which makes StreamWriter write the UTF-8 byte-order
		/// mark before the text, so the stored object starts with those three bytes.
		/// </summary>
		public static void UploadText(string bucketName, string serverPath, string text, int? cacheControlMaxAgeSeconds = null, ILogger logger = null)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				// The writer is flushed but not disposed, because disposing it would also close
				// the MemoryStream before the upload reads it.
				StreamWriter sw = new StreamWriter(ms, Encoding.UTF8);
				sw.Write(text);
				sw.Flush();
				// Rewinds so the upload starts at the first byte written rather than at the end of
				// the stream.
				ms.Seek(0L, SeekOrigin.Begin);
				AmazonHelper.UploadStream(bucketName, serverPath, ms, cacheControlMaxAgeSeconds, logger);
			}
		}
		/// <summary>
		/// Async twin of UploadText, with the same UTF-8 encoding and rewind.
		/// </summary>
		public static async Task UploadTextAsync(string bucketName, string serverPath, string text, int? cacheControlMaxAgeSeconds = null, ILogger logger = null)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				StreamWriter sw = new StreamWriter(ms, Encoding.UTF8);
				sw.Write(text);
				sw.Flush();
				ms.Seek(0L, SeekOrigin.Begin);
				await AmazonHelper.UploadStreamAsync(bucketName, serverPath, ms, cacheControlMaxAgeSeconds, logger);
			}
		}
		/// <summary>
		/// Wraps the array in a MemoryStream without copying it and uploads its full contents.
		/// </summary>
		public static void UploadByteArray(string bucketName, string serverPath, byte[] byteArray, int? cacheControlMaxAgeSeconds = null, ILogger logger = null)
		{
			using (MemoryStream ms = new MemoryStream(byteArray))
			{
				AmazonHelper.UploadStream(bucketName, serverPath, ms, cacheControlMaxAgeSeconds, logger);
			}
		}
		/// <summary>
		/// Reads the whole object as UTF-8. The using disposes the S3 response stream even when
		/// decoding fails.
		/// </summary>
		public static string DownloadText(string bucketName, string serverPath, ILogger logger = null)
		{
			string text;
			using (Stream stream = AmazonHelper.DownloadStream(bucketName, serverPath, logger))
			{
				text = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
			}
			return text;
		}
		/// <summary>
		/// Awaits the download, then reads the body synchronously with ReadToEnd inside the using.
		/// </summary>
		public static async Task<string> DownloadTextAsync(string bucketName, string serverPath, ILogger logger = null)
		{
			string text;
			using (Stream stream = await AmazonHelper.DownloadStreamAsync(bucketName, serverPath, logger))
			{
				text = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
			}
			return text;
		}
		/// <summary>
		/// Downloads the object and decodes it as an image. A body that is not a supported image
		/// format makes Image.FromStream throw ArgumentException, which is not wrapped.
		/// </summary>
		public static Image DownloadImage(string bucketName, string serverPath, ILogger logger = null)
		{
			Image result;
			using (Stream stream = AmazonHelper.DownloadStream(bucketName, serverPath, logger))
			{
				// The image keeps reading from its source stream, so it is given an in-memory copy
				// that stays open for the image's lifetime.
				MemoryStream ms = new MemoryStream();
				stream.CopyTo(ms);
				ms.Seek(0L, SeekOrigin.Begin);
				result = Image.FromStream(ms);
			}
			return result;
		}
		/// <summary>
		/// Copies the whole response body into memory and returns it as an array.
		/// </summary>
		public static byte[] DownloadByteArray(string bucketName, string serverPath, ILogger logger = null)
		{
			byte[] result;
			using (Stream stream = AmazonHelper.DownloadStream(bucketName, serverPath, logger))
			{
				MemoryStream ms = new MemoryStream();
				stream.CopyTo(ms);
				// ToArray returns only the written bytes, so the array length equals the object
				// size.
				result = ms.ToArray();
			}
			return result;
		}
		/// <summary>
		/// Core upload path used by every synchronous upload helper. It sends one PutObject from
		/// the stream's contents and overwrites any object that already has the key.
		/// </summary>
		public static void UploadStream(string bucketName, string serverPath, Stream stream, int? cacheControlMaxAgeSeconds = null, ILogger logger = null)
		{
			Stopwatch sw = Stopwatch.StartNew();
			try
			{
				AmazonS3Client s3Client = AmazonHelper.GetS3Client(logger);
				PutObjectRequest request = new PutObjectRequest
				{
					BucketName = bucketName,
					Key = serverPath,
					InputStream = stream
				};
				// When cacheControlMaxAgeSeconds is null, no Cache-Control header is sent.
				if (cacheControlMaxAgeSeconds.HasValue)
				{
					// For example, 3600 gives "max-age=3600, public".
					request.Headers.CacheControl = string.Format("max-age={0}, public", cacheControlMaxAgeSeconds);
				}
				Task<PutObjectResponse> task = s3Client.PutObjectAsync(request, default(System.Threading.CancellationToken));
				// Blocks on the async SDK call, so a failure arrives wrapped in AggregateException
				// before it is caught below.
				PutObjectResponse response = task.Result;
				sw.Stop();
			}
			catch (Exception ex)
			{
				// Every failure, client creation included, becomes InvalidOperationException
				// carrying bucket, key, inner message and elapsed milliseconds with group
				// separators, for example 1234 shown as "1,234" in cultures that use a comma.
				throw new InvalidOperationException(string.Format("Erro no upload de um recurso do Amazon S3 -- {0} {1} -- Error: {2} -- {3}ms", new object[]
				{
					bucketName,
					serverPath,
					ex.Message,
					sw.ElapsedMilliseconds.ToString("#,##0")
				}), ex);
			}
		}
		/// <summary>
		/// Awaiting version of UploadStream. Here the SDK exception itself, not an
		/// AggregateException, is caught and wrapped.
		/// </summary>
		public static async Task UploadStreamAsync(string bucketName, string serverPath, Stream stream, int? cacheControlMaxAgeSeconds = null, ILogger logger = null)
		{
			Stopwatch sw = Stopwatch.StartNew();
			try
			{
				AmazonS3Client s3Client = AmazonHelper.GetS3Client(logger);
				PutObjectRequest request = new PutObjectRequest
				{
					BucketName = bucketName,
					Key = serverPath,
					InputStream = stream
				};
				if (cacheControlMaxAgeSeconds.HasValue)
				{
					request.Headers.CacheControl = string.Format("max-age={0}, public", cacheControlMaxAgeSeconds);
				}
				PutObjectResponse response = await s3Client.PutObjectAsync(request, default(System.Threading.CancellationToken));
				sw.Stop();
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException(string.Format("Erro no upload de um recurso do Amazon S3 -- {0} {1} -- Error: {2} -- {3}ms", new object[]
				{
					bucketName,
					serverPath,
					ex.Message,
					sw.ElapsedMilliseconds.ToString("#,##0")
				}), ex);
			}
		}
		/// <summary>
		/// Issues GetObject and returns the response stream without reading it, so the body
		/// downloads as the caller reads and the caller must dispose the stream.
		/// </summary>
		public static Stream DownloadStream(string bucketName, string serverPath, ILogger logger = null)
		{
			Stopwatch sw = Stopwatch.StartNew();
			Stream result;
			try
			{
				AmazonS3Client s3Client = AmazonHelper.GetS3Client(logger);
				GetObjectRequest request = new GetObjectRequest
				{
					BucketName = bucketName,
					Key = serverPath
				};
				Task<GetObjectResponse> task = s3Client.GetObjectAsync(request, default(System.Threading.CancellationToken));
				GetObjectResponse response = task.Result;
				sw.Stop();
				// Only the response stream is kept. Headers such as content type and length are
				// not returned.
				result = response.ResponseStream;
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException(string.Format("Erro no download de um recurso do Amazon S3 -- {0} {1} -- Error: {2} -- {3}ms", new object[]
				{
					bucketName,
					serverPath,
					ex.Message,
					sw.ElapsedMilliseconds.ToString("#,##0")
				}), ex);
			}
			return result;
		}
		/// <summary>
		/// Awaiting version of DownloadStream, with the same ownership rule for the returned
		/// stream.
		/// </summary>
		public static async Task<Stream> DownloadStreamAsync(string bucketName, string serverPath, ILogger logger = null)
		{
			Stopwatch sw = Stopwatch.StartNew();
			Stream result;
			try
			{
				AmazonS3Client s3Client = AmazonHelper.GetS3Client(logger);
				GetObjectRequest request = new GetObjectRequest
				{
					BucketName = bucketName,
					Key = serverPath
				};
				GetObjectResponse response = await s3Client.GetObjectAsync(request, default(System.Threading.CancellationToken));
				sw.Stop();
				result = response.ResponseStream;
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException(string.Format("Erro no download de um recurso do Amazon S3 -- {0} {1} -- Error: {2} -- {3}ms", new object[]
				{
					bucketName,
					serverPath,
					ex.Message,
					sw.ElapsedMilliseconds.ToString("#,##0")
				}), ex);
			}
			return result;
		}
		/// <summary>
		/// Deletes a key from a bucket. Unlike the other S3 helpers, errors are not wrapped here,
		/// so a failure propagates from .Result as AggregateException.
		/// </summary>
		public static void DeleteItem(string bucketName, string serverPath, ILogger logger = null)
		{
			Stopwatch sw = Stopwatch.StartNew();
			AmazonS3Client s3Client = AmazonHelper.GetS3Client(logger);
			DeleteObjectRequest request = new DeleteObjectRequest
			{
				BucketName = bucketName,
				Key = serverPath
			};
			// Blocks until S3 answers. S3 reports a delete of a key that does not exist as
			// success.
			Task<DeleteObjectResponse> task = s3Client.DeleteObjectAsync(request, default(System.Threading.CancellationToken));
			DeleteObjectResponse response = task.Result;
			sw.Stop();
		}
		/// <summary>
		/// Lists objects whose keys start with s3Prefix. A null or empty prefix lists the whole
		/// bucket.
		/// </summary>
		public static ListObjectsV2Response ListObjetcs(string bucketName, string s3Prefix, ILogger logger = null)
		{
			Stopwatch sw = Stopwatch.StartNew();
			ListObjectsV2Response result;
			try
			{
				AmazonS3Client s3Client = AmazonHelper.GetS3Client(logger);
				ListObjectsV2Request request = new ListObjectsV2Request
				{
					BucketName = bucketName,
					Prefix = s3Prefix
				};
				// A single ListObjectsV2 call returns at most 1000 keys and no continuation token
				// is sent, so the caller gets only the first page and must check IsTruncated.
				Task<ListObjectsV2Response> task = s3Client.ListObjectsV2Async(request, default(System.Threading.CancellationToken));
				ListObjectsV2Response response = task.Result;
				sw.Stop();
				result = response;
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException(string.Format("Erro no retorno da lista de objetos de um recurso do Amazon S3 -- {0} -- Error: {1} {2} -- {3}ms", new object[]
				{
					bucketName,
					s3Prefix,
					ex.Message,
					sw.ElapsedMilliseconds.ToString("#,##0")
				}), ex);
			}
			return result;
		}
		/// <summary>
		/// Builds a public URL from the place's base URL, prefix and fileName without touching S3,
		/// so it also returns a URL for objects that do not exist.
		/// </summary>
		public static string GetUrlItem(AmazonHelper.S3Places s3Place, int installID, string fileName, ILogger logger = null)
		{
			AmazonHelper.S3Config s3Config = AmazonHelper.GetS3Config(s3Place, installID, logger);
			return string.Format("{0}/{1}/{2}", s3Config.BucketUrl, s3Config.ServerPathPath, fileName);
		}
		/// <summary>
		/// Maps a place and install id to bucket, base URL and key prefix. Both branches handle the
		/// same set of places and throw InvalidOperationException for any other value. The two
		/// branches differ only in where the settings are read from.
		/// </summary>
		public static AmazonHelper.S3Config GetS3Config(AmazonHelper.S3Places s3Place, int installID, ILogger logger = null)
		{
			// Same source rule as the client factories: a logger with any AppSettings entry means
			// every value comes from that dictionary.
			if (logger != null && logger.AppSettings != null && logger.AppSettings.Count >= 1)
			{
				switch (s3Place)
				{
				case AmazonHelper.S3Places.InstalEcommerce:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Url"), string.Format("files/{0}/ecommerce", installID));
				case AmazonHelper.S3Places.InstallProducts:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Url"), string.Format("files/{0}/products", installID));
				case AmazonHelper.S3Places.InstallProfile:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Url"), string.Format("files/{0}/profile", installID));
				case AmazonHelper.S3Places.InstallUsers:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Url"), string.Format("files/{0}/users", installID));
				case AmazonHelper.S3Places.XmlInvoice:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Url"), string.Format("files/{0}/xmlInvoice", installID));
				case AmazonHelper.S3Places.InvoiceContingencySave:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Url"), string.Format("files/{0}/xmlInvoice/contingencySave", installID));
				// installID is ignored for this place, and the prefix is the top-level "files"
				// folder.
				case AmazonHelper.S3Places.BaseCdn:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Url"), "files");
				case AmazonHelper.S3Places.Certificate:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_PRIVATE_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_PRIVATE_Url"), "certificates");
				case AmazonHelper.S3Places.LogCyraRel:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_LOG_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_LOG_Url"), string.Format("cyrarel/{0}", installID));
				case AmazonHelper.S3Places.SyncRequest:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_SYNC_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_SYNC_Url"), string.Format("{0}/request", installID));
				case AmazonHelper.S3Places.SyncResponse:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_SYNC_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_SYNC_Url"), string.Format("{0}/response", installID));
				case AmazonHelper.S3Places.TempNew:
					// The prefix starts with today's local date, for example "<yyyy-MM-dd>/42" for
					// install 42. An object written on one day is therefore not found through
					// TempNew after local midnight, and only a stored full URL still reaches it.
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_TEMP_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_TEMP_Url"), string.Format("{0}/{1}", DateTime.Now.ToString("yyyy-MM-dd"), installID));
				case AmazonHelper.S3Places.ImportData:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_IMPORT_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_IMPORT_Url"), string.Format("{0}", installID));
				case AmazonHelper.S3Places.Sftp:
					// An empty prefix makes the wrapper methods use the file name as the whole
					// key, at the bucket root.
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_SFTP_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_SFTP_Url"), string.Empty);
				case AmazonHelper.S3Places.DeliveryApp:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Url"), string.Format("files/{0}/menu", installID));
				case AmazonHelper.S3Places.ErpDocument:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_ERP_DOCUMENTS_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_ERP_DOCUMENTS_Url"), string.Format("{0}", installID));
				case AmazonHelper.S3Places.Brarito:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_BRARITO_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_BRARITO_Url"), string.Format("{0}", installID));
				case AmazonHelper.S3Places.InstallBillets:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Url"), string.Format("files/{0}/billets", installID));
				case AmazonHelper.S3Places.StaticContent:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_StaticContent_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_StaticContent_Url"), string.Empty);
				case AmazonHelper.S3Places.WelvanorBucket:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_WelvanorBucket_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_WelvanorBucket_Url"), string.Empty);
				case AmazonHelper.S3Places.GarneRo:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_GarneRoBucket_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_GarneRoBucket_Url"), string.Empty);
				case AmazonHelper.S3Places.DanfeInvoice:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Url"), string.Format("files/{0}/danfeInvoice", installID));
				case AmazonHelper.S3Places.Valrolio:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Url"), string.Format("files/{0}/valrolio", installID));
				case AmazonHelper.S3Places.InvoiceByOrderySave:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Url"), string.Format("files/{0}/xmlInvoice/byOrderySave", installID));
				case AmazonHelper.S3Places.InstallProfileBanking:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Bucket"), Configuration.GetStringFromDictionary(logger.AppSettings, "S3_CDN_Url"), string.Format("files/{0}/banking", installID));
				// Reached for None, for the unnumbered members from AccessoryFiles onward, and for
				// any integer cast to S3Places that has no case.
				default:
					throw new InvalidOperationException("Invalid S3Place");
				}
			}
			else
			{
				// Fallback when there is no logger or its AppSettings are empty. Values are read
				// with Configuration.GetString.
				switch (s3Place)
				{
				case AmazonHelper.S3Places.InstalEcommerce:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_CDN_Bucket"), Configuration.GetString("S3_CDN_Url"), string.Format("files/{0}/ecommerce", installID));
				case AmazonHelper.S3Places.InstallProducts:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_CDN_Bucket"), Configuration.GetString("S3_CDN_Url"), string.Format("files/{0}/products", installID));
				case AmazonHelper.S3Places.InstallProfile:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_CDN_Bucket"), Configuration.GetString("S3_CDN_Url"), string.Format("files/{0}/profile", installID));
				case AmazonHelper.S3Places.InstallUsers:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_CDN_Bucket"), Configuration.GetString("S3_CDN_Url"), string.Format("files/{0}/users", installID));
				case AmazonHelper.S3Places.XmlInvoice:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_CDN_Bucket"), Configuration.GetString("S3_CDN_Url"), string.Format("files/{0}/xmlInvoice", installID));
				case AmazonHelper.S3Places.InvoiceContingencySave:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_CDN_Bucket"), Configuration.GetString("S3_CDN_Url"), string.Format("files/{0}/xmlInvoice/contingencySave", installID));
				case AmazonHelper.S3Places.BaseCdn:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_CDN_Bucket"), Configuration.GetString("S3_CDN_Url"), "files");
				case AmazonHelper.S3Places.Certificate:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_PRIVATE_Bucket"), Configuration.GetString("S3_PRIVATE_Url"), "certificates");
				case AmazonHelper.S3Places.LogCyraRel:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_LOG_Bucket"), Configuration.GetString("S3_LOG_Url"), string.Format("cyrarel/{0}", installID));
				case AmazonHelper.S3Places.SyncRequest:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_SYNC_Bucket"), Configuration.GetString("S3_SYNC_Url"), string.Format("{0}/request", installID));
				case AmazonHelper.S3Places.SyncResponse:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_SYNC_Bucket"), Configuration.GetString("S3_SYNC_Url"), string.Format("{0}/response", installID));
				case AmazonHelper.S3Places.TempNew:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_TEMP_Bucket"), Configuration.GetString("S3_TEMP_Url"), string.Format("{0}/{1}", DateTime.Now.ToString("yyyy-MM-dd"), installID));
				case AmazonHelper.S3Places.ImportData:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_IMPORT_Bucket"), Configuration.GetString("S3_IMPORT_Url"), string.Format("{0}", installID));
				case AmazonHelper.S3Places.Sftp:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_SFTP_Bucket"), Configuration.GetString("S3_SFTP_Url"), string.Empty);
				case AmazonHelper.S3Places.DeliveryApp:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_CDN_Bucket"), Configuration.GetString("S3_CDN_Url"), string.Format("files/{0}/menu", installID));
				case AmazonHelper.S3Places.ErpDocument:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_ERP_DOCUMENTS_Bucket"), Configuration.GetString("S3_ERP_DOCUMENTS_Url"), string.Format("{0}", installID));
				case AmazonHelper.S3Places.Brarito:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_BRARITO_Bucket"), Configuration.GetString("S3_BRARITO_Url"), string.Format("{0}", installID));
				case AmazonHelper.S3Places.InstallBillets:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_CDN_Bucket"), Configuration.GetString("S3_CDN_Url"), string.Format("files/{0}/billets", installID));
				case AmazonHelper.S3Places.StaticContent:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_StaticContent_Bucket"), Configuration.GetString("S3_StaticContent_Url"), string.Empty);
				case AmazonHelper.S3Places.WelvanorBucket:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_WelvanorBucket_Bucket"), Configuration.GetString("S3_WelvanorBucket_Url"), string.Empty);
				case AmazonHelper.S3Places.GarneRo:
					// In this branch the bucket name is read from the key "GarneRo:S3Bucket",
					// while the URL still comes from "S3_GarneRoBucket_Url".
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("GarneRo:S3Bucket"), Configuration.GetString("S3_GarneRoBucket_Url"), string.Empty);
				case AmazonHelper.S3Places.DanfeInvoice:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_CDN_Bucket"), Configuration.GetString("S3_CDN_Url"), string.Format("files/{0}/danfeInvoice", installID));
				case AmazonHelper.S3Places.Valrolio:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_CDN_Bucket"), Configuration.GetString("S3_CDN_Url"), string.Format("files/{0}/valrolio", installID));
				case AmazonHelper.S3Places.InvoiceByOrderySave:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_CDN_Bucket"), Configuration.GetString("S3_CDN_Url"), string.Format("files/{0}/xmlInvoice/byOrderySave", installID));
				case AmazonHelper.S3Places.InstallProfileBanking:
					return new AmazonHelper.S3Config(s3Place, Configuration.GetString("S3_CDN_Bucket"), Configuration.GetString("S3_CDN_Url"), string.Format("files/{0}/banking", installID));
				default:
					throw new InvalidOperationException("Invalid S3Place");
				}
			}
		}
		/// <summary>
		/// Splits a full object URL into bucket, key and file name. A null, empty or whitespace URL
		/// throws before any configuration is read.
		/// </summary>
		public static AmazonHelper.S3ItemInfo GetS3ItemInfoFromS3Url(AmazonHelper.S3Places s3Place, int installID, string s3Url, ILogger logger = null)
		{
			if (string.IsNullOrWhiteSpace(s3Url))
			{
				throw new InvalidOperationException("Invalid s3Url, cannot be empty");
			}
			AmazonHelper.S3Config s3Config = AmazonHelper.GetS3Config(s3Place, installID, logger);
			string serverPath = AmazonHelper.GetServerPathFromS3Url(s3Place, installID, s3Url, logger);
			// Takes the text after the last slash. For a URL ending in "/files/7/profile/a.png"
			// this is "a.png".
			string itemFilename = s3Url.Substring(s3Url.LastIndexOf("/") + 1);
			return new AmazonHelper.S3ItemInfo(s3Place, s3Config.BucketName, serverPath, itemFilename);
		}
		/// <summary>
		/// Returns the URL's path without a leading slash, for use as an S3 key. For a URL whose
		/// host is followed by "/files/7/profile/a.png", the result is "files/7/profile/a.png".
		/// Query strings are kept as part of the key.
		/// </summary>
		public static string GetServerPathFromS3Url(AmazonHelper.S3Places s3Place, int installID, string s3Url, ILogger logger = null)
		{
			if (string.IsNullOrWhiteSpace(s3Url))
			{
				throw new InvalidOperationException("Invalid s3Url, cannot be empty");
			}
			AmazonHelper.S3Config s3Config = AmazonHelper.GetS3Config(s3Place, installID, logger);
			string serverPath = s3Url;
			// Removes every occurrence of each scheme text, not only a leading one.
			serverPath = serverPath.Replace("https://", "").Replace("http://", "");
			// Everything from the first slash after the host is kept. When no slash remains,
			// IndexOf returns -1 and Substring throws ArgumentOutOfRangeException.
			serverPath = serverPath.Substring(serverPath.IndexOf("/"));
			if (serverPath.StartsWith("/"))
			{
				serverPath = serverPath.Substring(1);
			}
			return serverPath;
		}
		/// <summary>
		/// Creates an SQS client with the same credential and region rule as the S3 and DynamoDB
		/// factories.
		/// </summary>
		private static AmazonSQSClient SqsGetClient(ILogger logger)
		{
			if (logger != null && logger.AppSettings != null && logger.AppSettings.Count >= 1)
			{
				string appSettingsAccessKey = Configuration.GetStringFromDictionary(logger.AppSettings, "Amazon:AccessKey");
				string appSettingsSecretKey = Configuration.GetStringFromDictionary(logger.AppSettings, "Amazon:SecretKey");
				RegionEndpoint appSettingsRegion = RegionEndpoint.GetBySystemName(Configuration.GetStringFromDictionary(logger.AppSettings, "Amazon:Region"));
				return new AmazonSQSClient(appSettingsAccessKey, appSettingsSecretKey, appSettingsRegion);
			}
			string accessKey = Configuration.GetString("Amazon:AccessKey");
			string secretKey = Configuration.GetString("Amazon:SecretKey");
			RegionEndpoint region = RegionEndpoint.GetBySystemName(Configuration.GetString("Amazon:Region"));
			return new AmazonSQSClient(accessKey, secretKey, region);
		}
		/// <summary>
		/// Sends one message to a FIFO queue with an explicit group id and deduplication id,
		/// retrying immediately up to maxAttempts times. With maxAttempts of zero or less the loop
		/// never runs, and nothing is sent or thrown.
		/// </summary>
		public static void SqsFifoEnqueeSync(ILogger logger, string queueUrl, string jsonBody, string messageGroupId, string messageDeduplicationId, int maxAttempts = 1)
		{
			AmazonSQSClient amazonSQSClient = AmazonHelper.SqsGetClient(logger);
			// For example, with maxAttempts 3 where the first two sends fail: two errors are
			// logged, the third send succeeds, and the method returns normally.
			for (int attempt = 1; attempt <= maxAttempts; attempt++)
			{
				Stopwatch stopwatch = Stopwatch.StartNew();
				try
				{
					SendMessageRequest sendMessageRequest = new SendMessageRequest();
					// Messages sharing a group id are delivered in order. Within SQS's
					// deduplication window, a repeated deduplication id is accepted but not
					// delivered again, so retries with the same id do not create duplicates.
					sendMessageRequest.MessageGroupId = messageGroupId;
					sendMessageRequest.MessageDeduplicationId = messageDeduplicationId;
					sendMessageRequest.QueueUrl = queueUrl;
					sendMessageRequest.MessageBody = jsonBody;
					Task<SendMessageResponse> task = amazonSQSClient.SendMessageAsync(sendMessageRequest, default(System.Threading.CancellationToken));
					SendMessageResponse sendMessageResponse = task.Result;
					stopwatch.Stop();
				}
				catch (Exception ex)
				{
					string errorMessage = string.Format("Erro ao enviar item para fila SQS -- {0} -- Error: {1} -- attempt {2}/{3}", new object[]
					{
						queueUrl,
						ex.Message,
						attempt,
						maxAttempts
					});
					// A failed attempt calls logger.WriteError, so logger has to be non-null here
					// even though client creation accepts null.
					logger.WriteError(ex, errorMessage, jsonBody, MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
					// Only the last failed attempt throws. The InvalidOperationException carries
					// the same message that was logged.
					if (attempt >= maxAttempts)
					{
						throw new InvalidOperationException(errorMessage, ex);
					}
					continue;
				}
				break;
			}
		}
		/// <summary>
		/// Async FIFO send with a group id but no deduplication id. SQS accepts this only when the
		/// queue has content-based deduplication enabled, and then repeated identical bodies within
		/// the window are dropped.
		/// </summary>
		public static async Task SqsFifoEnqueeAsync(ILogger logger, string queueUrl, string jsonBody, string messageGroupId, int maxAttempts = 1)
		{
			AmazonSQSClient sqsClient = AmazonHelper.SqsGetClient(logger);
			int attempt = 1;
			Stopwatch stopwatch;
			while (attempt <= maxAttempts)
			{
				stopwatch = Stopwatch.StartNew();
				try
				{
					SendMessageRequest req = new SendMessageRequest();
					// Retry rules match SqsFifoEnqueeSync: immediate retries, each failure logged,
					// and a throw only after attempt reaches maxAttempts.
					req.MessageGroupId = messageGroupId;
					req.QueueUrl = queueUrl;
					req.MessageBody = jsonBody;
					SendMessageResponse res = await sqsClient.SendMessageAsync(req, default(System.Threading.CancellationToken));
					stopwatch.Stop();
				}
				catch (Exception ex)
				{
					string errorMessage = string.Format("Erro ao enviar item para fila SQS -- {0} -- Error: {1} -- attempt {2}/{3}", new object[]
					{
						queueUrl,
						ex.Message,
						attempt,
						maxAttempts
					});
					logger.WriteError(ex, errorMessage, jsonBody, MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
					if (attempt >= maxAttempts)
					{
						throw new InvalidOperationException(errorMessage, ex);
					}
					// The counter is advanced only on failure, and a success leaves the loop
					// through the break below.
					attempt++;
					continue;
				}
				break;
			}
		}
		/// <summary>
		/// Sends to a standard queue with no group or deduplication id. Attempts that SQS did
		/// accept before an error was reported can still lead to a message being delivered more
		/// than once.
		/// </summary>
		public static async Task SqsEnqueeAsync(ILogger logger, string queueUrl, string jsonBody, int maxAttempts = 1)
		{
			AmazonSQSClient sqsClient = AmazonHelper.SqsGetClient(logger);
			int attempt = 1;
			Stopwatch stopwatch;
			while (attempt <= maxAttempts)
			{
				stopwatch = Stopwatch.StartNew();
				try
				{
					SendMessageRequest req = new SendMessageRequest();
					req.QueueUrl = queueUrl;
					req.MessageBody = jsonBody;
					SendMessageResponse res = await sqsClient.SendMessageAsync(req, default(System.Threading.CancellationToken));
					stopwatch.Stop();
				}
				catch (Exception ex)
				{
					string errorMessage = string.Format("Erro ao enviar item para fila SQS -- {0} -- Error: {1} -- attempt {2}/{3}", new object[]
					{
						queueUrl,
						ex.Message,
						attempt,
						maxAttempts
					});
					logger.WriteError(ex, errorMessage, jsonBody, MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
					if (attempt >= maxAttempts)
					{
						throw new InvalidOperationException(errorMessage, ex);
					}
					attempt++;
					continue;
				}
				break;
			}
		}
		/// <summary>
		/// Receives up to maxItems messages in one call and returns their bodies and receipt
		/// handles. Messages are not deleted, so each one becomes visible again after the queue's
		/// visibility timeout unless SqsDeleteAsync or SqsDeleteSync is called with its handle.
		/// </summary>
		public static async Task<AmazonHelper.ResponseSqsGet> SqsGetAsync(ILogger logger, string queueUrl, int maxItems, int maxAttempts = 1)
		{
			AmazonSQSClient sqsClient = AmazonHelper.SqsGetClient(logger);
			AmazonHelper.ResponseSqsGet response = new AmazonHelper.ResponseSqsGet();
			int attempt = 1;
			Stopwatch stopwatch;
			while (attempt <= maxAttempts)
			{
				stopwatch = Stopwatch.StartNew();
				try
				{
					ReceiveMessageRequest req = new ReceiveMessageRequest();
					req.QueueUrl = queueUrl;
					// SQS accepts 1 to 10 here. Other values make the call fail, and that failure
					// goes through the retry and logging path.
					req.MaxNumberOfMessages = maxItems;
					ReceiveMessageResponse res = await sqsClient.ReceiveMessageAsync(req, default(System.Threading.CancellationToken));
					stopwatch.Stop();
					// Reset on each attempt, so a failed attempt's partial results are never mixed
					// into the returned list.
					response.Items = new List<AmazonHelper.ResponseSqsGetItem>();
					for (int i = 0; i < res.Messages.Count; i++)
					{
						// Only body and receipt handle are copied. Message id and attributes are
						// dropped.
						AmazonHelper.ResponseSqsGetItem item = new AmazonHelper.ResponseSqsGetItem(res.Messages[i].Body, res.Messages[i].ReceiptHandle);
						response.Items.Add(item);
					}
				}
				catch (Exception ex)
				{
					string errorMessage = string.Format("Erro ao obter itens da fila SQS -- {0} -- Error: {1} -- attempt {2}/{3}", new object[]
					{
						queueUrl,
						ex.Message,
						attempt,
						maxAttempts
					});
					logger.WriteError(ex, errorMessage, string.Format("maxItems={0}", maxItems), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
					if (attempt >= maxAttempts)
					{
						throw new InvalidOperationException(errorMessage, ex);
					}
					attempt++;
					continue;
				}
				break;
			}
			return response;
		}
		/// <summary>
		/// Removes a received message by its receipt handle, with the same retry, log and throw
		/// pattern as the send methods. The stopwatch is never stopped, so the logged time runs up
		/// to the moment of the error.
		/// </summary>
		public static async Task SqsDeleteAsync(ILogger logger, string queueUrl, string receiptHandle, int maxAttempts = 1)
		{
			AmazonSQSClient sqsClient = AmazonHelper.SqsGetClient(logger);
			int attempt = 1;
			Stopwatch stopwatch;
			while (attempt <= maxAttempts)
			{
				stopwatch = Stopwatch.StartNew();
				try
				{
					DeleteMessageRequest req = new DeleteMessageRequest();
					req.QueueUrl = queueUrl;
					req.ReceiptHandle = receiptHandle;
					DeleteMessageResponse res = await sqsClient.DeleteMessageAsync(req, default(System.Threading.CancellationToken));
				}
				catch (Exception ex)
				{
					string errorMessage = string.Format("Erro ao excluir item da fila SQS -- {0} -- Error: {1} -- attempt {2}/{3}", new object[]
					{
						queueUrl,
						ex.Message,
						attempt,
						maxAttempts
					});
					logger.WriteError(ex, errorMessage, "receiptHandle=" + receiptHandle, MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
					if (attempt >= maxAttempts)
					{
						throw new InvalidOperationException(errorMessage, ex);
					}
					attempt++;
					continue;
				}
				break;
			}
		}
		/// <summary>
		/// Blocking version of SqsDeleteAsync, where the for-loop header advances the attempt
		/// counter.
		/// </summary>
		public static void SqsDeleteSync(ILogger logger, string queueUrl, string receiptHandle, int maxAttempts = 1)
		{
			AmazonSQSClient sqsClient = AmazonHelper.SqsGetClient(logger);
			for (int attempt = 1; attempt <= maxAttempts; attempt++)
			{
				Stopwatch stopwatch = Stopwatch.StartNew();
				try
				{
					DeleteMessageRequest req = new DeleteMessageRequest();
					req.QueueUrl = queueUrl;
					req.ReceiptHandle = receiptHandle;
					Task<DeleteMessageResponse> task = sqsClient.DeleteMessageAsync(req, default(System.Threading.CancellationToken));
					DeleteMessageResponse res = task.Result;
				}
				catch (Exception ex)
				{
					string errorMessage = string.Format("Erro ao excluir item da fila SQS -- {0} -- Error: {1} -- attempt {2}/{3}", new object[]
					{
						queueUrl,
						ex.Message,
						attempt,
						maxAttempts
					});
					logger.WriteError(ex, errorMessage, "receiptHandle=" + receiptHandle, MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
					if (attempt >= maxAttempts)
					{
						throw new InvalidOperationException(errorMessage, ex);
					}
					continue;
				}
				break;
			}
		}
		/// <summary>
		/// Invokes a Lambda function synchronously and returns its JSON result re-serialized in
		/// compact form. For example, a payload of { "a" : 1 } comes back as {"a":1}. Function
		/// errors are not checked here.
		/// </summary>
		public static string ExecuteLambdaFunction(string functionName, string jsonInput)
		{
			AmazonLambdaClient client = AmazonHelper.GetLambdaClient();
			InvokeRequest request = AmazonHelper.GetLambdaRequest(functionName, jsonInput);
			// Blocks until the function finishes, because RequestResponse invocation waits for the
			// result.
			InvokeResponse response = client.InvokeAsync(request, default(System.Threading.CancellationToken)).Result;
			JsonReader jsonReader = new JsonTextReader(new StreamReader(response.Payload));
			// The payload is parsed into a JSON token and written back out, which normalizes
			// whitespace. A payload that is not valid JSON makes Deserialize throw.
			return JsonConvert.SerializeObject(new JsonSerializer().Deserialize(jsonReader));
		}
		/// <summary>
		/// Unlike the other factories, this one never reads the logger's AppSettings and uses the
		/// Lambda-specific keys from global configuration.
		/// </summary>
		private static AmazonLambdaClient GetLambdaClient()
		{
			string accessKey = Configuration.GetString("Amazon:Lambda:AccessKey");
			string secretKey = Configuration.GetString("Amazon:Lambda:SecretKey");
			// The region is fixed in code to US West (Oregon) and does not follow the
			// Amazon:Region setting.
			return new AmazonLambdaClient(accessKey, secretKey, RegionEndpoint.USWest2);
		}
		/// <summary>
		/// Builds a synchronous invocation request whose payload is the caller's JSON string, sent
		/// as given.
		/// </summary>
		private static InvokeRequest GetLambdaRequest(string functionName, string jsonInput)
		{
			return new InvokeRequest
			{
				FunctionName = functionName,
				InvocationType = InvocationType.RequestResponse,
				Payload = jsonInput
			};
		}
	}
}
