/*
 * Connects the application to several external partner HTTP APIs grouped under the Brabedor name
 * (SP, BR, WL, CPE and a WhatsApp notification service), and to local data and services for
 * Brabedor installs. Each remote call follows one pattern: build a RestSharp client from a
 * configured base URL, get a token from a dedicated auth method, send the request, then either log
 * success with elapsed time or log an error under a fresh GUID reference and throw an exception
 * carrying that same reference. The public attendance methods run authentication, client check,
 * CPF lookup and attendance insert inside a background task, and each successful insert records a
 * partner tracking event for the install. Other members extract a CNPJ from a stored or uploaded
 * certificate, create or link users from invite emails, resolve a credential from an access token
 * through an internal service, read cached install lists from Redis, and send WhatsApp and email
 * notices after queue operations.
 */
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Library.Extensions;
using RalsaZo.Library.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.EmailSubscriber;
using RalsaZo.Models.Partners.Brabedor;
using RalsaZo.Models.Partners.Brabedor.Focus;
using RalsaZo.Models.Partners.Brabedor.RightPrice;
using RalsaZo.Models.Person;
using RalsaZo.Models.Queue;
using RalsaZo.Models.Security;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Dapper;

using RalsaZo.Utils;

using RalsaZo.Library.TEF;
using RalsaZo.Models.Partners;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Common;
using RalsaZo.Common.Models;
using RalsaZo.Business.General;
using RalsaZo.Business.Queue;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Security;
using RalsaZo.DataAccess.Security;
using RalsaZo.Business.Person;
using static RalsaZo.Utils.AmazonHelper;
using User = RalsaZo.Models.Person.User;

namespace RalsaZo.Business.Partners
{
	public class BrabedorBusiness
	{
		/// <summary>
		/// Handed to every data access and business object created here, so all of them act on the
		/// same install; per-install tracking events use InstallAttributes.CreateFake instead.
		/// </summary>
		private readonly InstallAttributes installAttributes;
		private readonly ILogger logger;
		/// <summary>
		/// Filled once in the constructor from configuration and read only by
		/// GetCredentialFromBrabedorAccessToken, together with serviceToken as its bearer header.
		/// </summary>
		private readonly string urlBase;
		private readonly string serviceToken;
		/// <summary>
		/// Prefix of the Redis key read by RecoveryRelatedCompanyByBrabedorAccessToken; with
		/// credential "abc" the key becomes "accessCompany_abc".
		/// </summary>
		private readonly string redisKeyPrefix = "accessCompany";

		/// <summary>
		/// Configuration values are read once per instance, so a changed setting only reaches
		/// instances built after the change.
		/// </summary>
		public BrabedorBusiness(InstallAttributes installAttributes, ILogger logger)
		{
			this.installAttributes = installAttributes;
			this.logger = logger;
			urlBase = Library.Configuration.GetString("ApiAuthorizationUrl");
			serviceToken = Library.Configuration.GetString("ServiceAuthToken");
		}

		/// <summary>
		/// Return the brabedor transaction data
		/// </summary>
		/// <param name="targetDate"></param>
		/// <returns></returns>
		public List<BrabedorTransaction> GetTransactionData(DateTime targetDate)
		{
			// Each data method builds a fresh BrabedorDataAccess with this instance's attributes;
			// nothing is held between calls.
			BrabedorDataAccess dataAccess = new BrabedorDataAccess(installAttributes, logger);
			return dataAccess.GetTransactionData(targetDate);
		}

		public ClientInstallInfo ConsultUser(string cnpj, string cpf, int installId, DateTime startDate, DateTime endDate)
		{
			// The data access takes installId first and then cnpj, cpf, while this method takes
			// cnpj, cpf first, so both orders must be kept in step when either signature changes.
			return new BrabedorDataAccess(installAttributes, logger).ConsultUser(installId, cnpj, cpf, startDate, endDate);
		}

		/// <summary>
		/// Add attendance in BRABEDOR API
		/// </summary>
		/// <param name="product"></param>
		/// <param name="cnpj"></param>
		/// <param name="cpf"></param>
		/// <param name="installID"></param>
		public void BrabedorSPAttendance(Models.Partners.Brabedor.BrabedorSP.AttendanceProduct product, string cnpj, string cpf = "", int? installID = null)
		{
			// Runs in a background task and returns at once; exceptions thrown inside (auth,
			// client check, insert) never reach the caller and are only visible through the error
			// log the helpers write before throwing. Steps run in order: token, client check by
			// CNPJ, CPF from the argument or a lookup, then the insert; with no CPF found nothing
			// is sent and no tracking event is stored.
			Task.Run(() =>
			{
				// Read inside the task on every call, so the same base URL is used for auth, check
				// and insert.
				string url = Library.Configuration.GetString("BrabedorSP:Url", allowNull: true);
				Models.Partners.Brabedor.BrabedorSP.AuthResponse authResponse = BrabedorSPAuth(url);
				if (BrabedorSPIsClient(url, authResponse.token, cnpj))
				{
					if (string.IsNullOrEmpty(cpf))
					{
						// Reassigning the captured parameter only affects this closure; the
						// caller's value is unchanged.
						cpf = GetCpfFromCnpj(cnpj);
					}
					if (!string.IsNullOrEmpty(cpf))
					{
						BrabedorSPAddAttendance(url, authResponse.token, product, cnpj, cpf, installID);
					}
				}
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// BRABEDOR SP - Get new token
		/// </summary>
		/// <param name="apiUrl"></param>
		/// <returns></returns>
		private Models.Partners.Brabedor.BrabedorSP.AuthResponse BrabedorSPAuth(string apiUrl)
		{
			var options = new RestClientOptions(apiUrl)
			{
				MaxTimeout = -1
			};
			var client = new RestClient(options);
			// SP credentials come from configuration and are sent as a JSON body with fields login
			// and senha.
			Models.Partners.Brabedor.BrabedorSP.AuthRequest requestData = new Models.Partners.Brabedor.BrabedorSP.AuthRequest();
			requestData.login = Library.Configuration.GetString("BrabedorSP:User", allowNull: true);
			requestData.senha = Library.Configuration.GetString("BrabedorSP:Pass", allowNull: true);
			var urlRequest = $"/auth";
			var request = new RestRequest(urlRequest, Method.Post);
			request.AddHeader("Content-Type", "application/json");
			var tag = $"{Models.Partners.Brabedor.BrabedorCode.BrabedorSP} -- {urlRequest} -- {request.Method.ToString()}";
			var requestContent = JsonHelper.Serialize(requestData);
			request.AddJsonBody(requestContent);
			// Only the login is written to the event log; the password stays out of it.
			logger.WriteEvent($"{tag} -- Request", "Login: " + requestData.login);
			var stopwatch = Stopwatch.StartNew();
			var response = client.Execute<Models.Partners.Brabedor.BrabedorSP.AuthResponse>(request);
			// Authentication counts as failed when the HTTP call fails or when the reply carries a
			// non-empty message, even with a 2xx status. The error log gets status and raw
			// content, while the thrown exception carries only the GUID reference, so the two can
			// be matched.
			if (!response.IsSuccessful || !string.IsNullOrEmpty(response.Data.message))
			{
				string errorRef = System.Guid.NewGuid().ToString();
				logger.WriteError(response.ErrorException, $"{tag} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
				throw new Exception($"{Models.Partners.Brabedor.BrabedorCode.BrabedorSP} -- Erro ao autenticar -- ErrorRef:{errorRef}");
			}
			else
			{
				logger.WriteEvent($"{tag} -- OK", $"StatusCode: {response.StatusCode}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
			}
			// Callers pass the token field of this object as the x-access-token header of later SP
			// calls.
			return response.Data;
		}

		/// <summary>
		/// BRABEDOR SP - Check if entered CNPJ is a client
		/// </summary>
		/// <param name="apiUrl"></param>
		/// <param name="apiToken"></param>
		/// <param name="cnpj"></param>
		/// <returns></returns>
		private bool BrabedorSPIsClient(string apiUrl, string apiToken, string cnpj)
		{
			var options = new RestClientOptions(apiUrl)
			{
				MaxTimeout = -1
			};
			var client = new RestClient(options);
			// The CNPJ is reduced to digits inside the path, so "12.345.678/0001-95" becomes
			// /clientes/pj/validar/12345678000195.
			var urlRequest = $"/clientes/pj/validar/{RalsaZo.Library.Text.GetNumericCharacters(cnpj)}";
			var request = new RestRequest(urlRequest, Method.Get);
			request.AddHeader("x-access-token", apiToken);
			var tag = $"{Models.Partners.Brabedor.BrabedorCode.BrabedorSP} -- {urlRequest} -- {request.Method.ToString()}";
			var stopwatch = Stopwatch.StartNew();
			var response = client.Execute<Models.Partners.Brabedor.BrabedorSP.IsClientResponse>(request);
			// Only a failed HTTP call throws; a successful reply with status false returns false,
			// which BrabedorSPAttendance treats as nothing to do and CheckInstalls records as
			// -999.
			if (!response.IsSuccessful)
			{
				string errorRef = System.Guid.NewGuid().ToString();
				logger.WriteError(response.ErrorException, $"{tag} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
				throw new Exception($"{Models.Partners.Brabedor.BrabedorCode.BrabedorSP} -- Erro consultar CNPJ -- ErrorRef:{errorRef}");
			}
			else
			{
				logger.WriteEvent($"{tag} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
			}
			return response.Data.status;
		}

		/// <summary>
		/// BRABEDOR SP - Add attendance
		/// </summary>
		/// <param name="apiUrl"></param>
		/// <param name="apiToken"></param>
		/// <param name="product"></param>
		/// <param name="cnpj"></param>
		/// <param name="cpf"></param>
		/// <param name="installID"></param>
		private void BrabedorSPAddAttendance(string apiUrl, string apiToken, Models.Partners.Brabedor.BrabedorSP.AttendanceProduct product, string cnpj, string cpf, int? installID = null)
		{
			var options = new RestClientOptions(apiUrl)
			{
				MaxTimeout = -1
			};
			var client = new RestClient(options);
			Models.Partners.Brabedor.BrabedorSP.AttendanceRequest requestData = new Models.Partners.Brabedor.BrabedorSP.AttendanceRequest();
			// The request carries the CNPJ and CPF as received, without the digit stripping used
			// by the client check.
			requestData.idProduto = product;
			requestData.cnpj = cnpj;
			requestData.cpf = cpf;
			// Local time with minute precision, e.g. "2024-01-31 14:05"-style text; the
			// description is one fixed text whatever the product.
			requestData.dataAtendimento = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
			requestData.descRealizacao = "O cliente se cadastrou no emissor NFe Web";
			var urlRequest = $"/atendimento/inserir";
			var request = new RestRequest(urlRequest, Method.Post);
			request.AddHeader("Content-Type", "application/json");
			request.AddHeader("x-access-token", apiToken);
			var tag = $"{Models.Partners.Brabedor.BrabedorCode.BrabedorSP} -- {urlRequest} -- {request.Method.ToString()}";
			var requestContent = JsonHelper.Serialize(requestData);
			request.AddJsonBody(requestContent);
			logger.WriteEvent($"{tag} -- Request", "Content: " + requestContent);
			var stopwatch = Stopwatch.StartNew();
			var response = client.Execute<Models.Partners.Brabedor.BrabedorSP.AttendanceResponse>(request);
			if (!response.IsSuccessful)
			{
				string errorRef = System.Guid.NewGuid().ToString();
				logger.WriteError(response.ErrorException, $"{tag} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
				throw new Exception($"{Models.Partners.Brabedor.BrabedorCode.BrabedorSP} -- Erro inserir atendimento -- ErrorRef:{errorRef}");
			}
			else
			{
				logger.WriteEvent($"{tag} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
				// Tracking is stored only after a successful insert and only when an install id
				// was given; the event value is the product enum's integer value.
				if (installID.HasValue)
				{
					new PartnersBusiness(InstallAttributes.CreateFake(installID.Value), logger).PartnerEventTrackingAdd(Models.Partners.PartnersEnum.Brabedor, (int)product);
				}
			}
		}

		/// <summary>
		/// Get CPF from CNPJ in Cnpja
		/// </summary>
		/// <param name="cnpj"></param>
		/// <returns></returns>
		private string GetCpfFromCnpj(string cnpj)
		{
			// Looks up the company by CNPJ and returns, in order, the CPF the lookup already
			// supplies, else a CPF found among the digits of the company name, else an empty
			// string; a null lookup result also gives an empty string.
			RalsaZo.Models.General.CnpjData brabedorCnpjData = new General.CnpjServiceBusiness(logger).GetCnpjData(cnpj);
			if (brabedorCnpjData == null)
			{
				return string.Empty;
			}
			else if (!String.IsNullOrEmpty(brabedorCnpjData.CpfFromCnpj))
			{
				return brabedorCnpjData.CpfFromCnpj;
			}
			else
			{
				// Digits are collected from the whole name: "LOJA 123.456.789-09" yields
				// "12345678909", returned only if it passes CPF validation; a name with other
				// digits, such as "LOJA 2", mixes them in and usually fails, returning empty.
				var nameNumeric = RalsaZo.Library.Text.GetNumericCharacters(brabedorCnpjData.Name);
				if (string.IsNullOrEmpty(nameNumeric))
				{
					return string.Empty;
				}
				else if (!RalsaZo.Library.Validation.IsCpf(nameNumeric))
				{
					return string.Empty;
				}
				else
				{
					return nameNumeric;
				}
			}
		}

		/// <summary>
		/// Get install to check
		/// </summary>
		/// <returns></returns>
		private Models.Partners.Brabedor.BrabedorSP.InstallToCheck GetInstallToCheck()
		{
			// Calls the stored procedure without parameters and takes its first row, or null when
			// it returns none; CheckInstalls uses null as its stop signal.
			return Database.QueryFirstOrDefault<Models.Partners.Brabedor.BrabedorSP.InstallToCheck>("BrabedorGetInstallToCheck", new DynamicParameters(), logger, CommandType.StoredProcedure);
		}

		/// <summary>
		/// Check the installs of BRABEDOR-SP
		/// </summary>
		public void CheckInstalls()
		{
			// Batch pass over SP installs: fetches one install at a time from the stored
			// procedure, checks it against the SP API, sends an attendance for clients with a CPF,
			// and records -999 for non-clients or failures. cont counts processed installs and
			// drives token refresh.
			int cont = 0;
			Models.Partners.Brabedor.BrabedorSP.InstallToCheck install = GetInstallToCheck();
			string url = Library.Configuration.GetString("BrabedorSP:Url", allowNull: true);
			RalsaZo.Models.Partners.Brabedor.BrabedorSP.AuthResponse response = BrabedorSPAuth(url);
			while (install != null)
			{
				// A cada 20 requisicoes o token e atualizado
				if (cont % 20 == 0)
				{
					// The token is renewed before installs 0, 20, 40 and so on. This call is
					// outside the try, so an authentication failure ends the whole run with an
					// exception instead of being recorded per install.
					response = BrabedorSPAuth(url);
				}
				try
				{
					// Everything per install sits in the try, so one install's API or lookup
					// failure is recorded and the loop moves on to the next.
					if (BrabedorSPIsClient(url, response.token, install.Cnpj))
					{
						if (string.IsNullOrEmpty(install.Cpf))
						{
							// Only the local install object gets the CPF; it is not written back
							// to the database here.
							install.Cpf = GetCpfFromCnpj(install.Cnpj);
						}
						if (!string.IsNullOrEmpty(install.Cpf))
						{
							BrabedorSPAddAttendance(url, response.token, Models.Partners.Brabedor.BrabedorSP.AttendanceProduct.AssinaturaNfeUsoExclusivoBrabedor, install.Cnpj, install.Cpf, install.InstallID);
						}
					}
					else
					{
						// -999 marks both a non-client and, below, any failure; a client with no
						// CPF found gets no event at all.
						new PartnersBusiness(InstallAttributes.CreateFake(install.InstallID), logger).PartnerEventTrackingAdd(Models.Partners.PartnersEnum.Brabedor, -999);
					}
				}
				catch (Exception ex)
				{
					// Only printed to the console; the helper that failed has already written the
					// detailed error log.
					Console.WriteLine(ex.Message);
					new PartnersBusiness(InstallAttributes.CreateFake(install.InstallID), logger).PartnerEventTrackingAdd(Models.Partners.PartnersEnum.Brabedor, -999);
				}
				cont++;
				// The loop continues until the procedure returns no row, so each pass depends on
				// what the procedure yields next.
				install = GetInstallToCheck();
			}
		}

		/// <summary>
		/// Add attendance in BRABEDOR API
		/// </summary>
		/// <param name="codMomento"></param>
		/// <param name="cpfCliente"></param>
		/// <param name="cnpjEmpreendimento"></param>
		/// <param name="installID"></param>
		public void BrabedorBRAttendance(Models.Partners.Brabedor.BrabedorBR.AttendanceProduct codMomento, string cpfCliente, string cnpjEmpreendimento = "", int? installID = null)
		{
			// Differs from the SP flow: the CPF is resolved first, and the client check is made by
			// CPF rather than CNPJ. An attendance is sent only when the returned situation equals
			// "CADASTRADO"; as with SP, everything runs in a background task and exceptions stay
			// inside it.
			Task.Run(() =>
			{
				// BR uses two configured addresses: one base for the token endpoint and another
				// for the attendance API.
				string authUrl = Library.Configuration.GetString("BrabedorBR:AuthUrl", allowNull: true);
				string url = Library.Configuration.GetString("BrabedorBR:Url", allowNull: true);
				Models.Partners.Brabedor.BrabedorBR.AuthResponse authResponse = BrabedorBRAuth(authUrl);
				// With both cpfCliente and cnpjEmpreendimento empty, the CNPJ lookup runs on an
				// empty string and whatever it returns decides whether anything is sent.
				if (string.IsNullOrEmpty(cpfCliente))
				{
					cpfCliente = GetCpfFromCnpj(cnpjEmpreendimento);
				}
				if (!string.IsNullOrEmpty(cpfCliente))
				{
					string situacao = string.Empty;
					situacao = BrabedorBRIsClient(url, authResponse.access_token, cpfCliente);
					// The null check is implied by the equality test; any situation other than the
					// exact uppercase "CADASTRADO" skips the insert.
					if (!string.IsNullOrEmpty(situacao) && situacao == "CADASTRADO")
					{
						BrabedorBRAddAttendance(url, authResponse.access_token, codMomento, cpfCliente, cnpjEmpreendimento, installID);
					}
				}
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// BRABEDOR BR - Get new token
		/// </summary>
		/// <param name="apiUrl"></param>
		/// <returns></returns>
		private Models.Partners.Brabedor.BrabedorBR.AuthResponse BrabedorBRAuth(string apiUrl)
		{
			var options = new RestClientOptions(apiUrl)
			{
				MaxTimeout = -1
			};
			var client = new RestClient(options);
			// Only username and password are set here; grant_type and client_id come from the
			// request model's own values.
			Models.Partners.Brabedor.BrabedorBR.AuthRequest requestData = new Models.Partners.Brabedor.BrabedorBR.AuthRequest
			{
				username = Library.Configuration.GetString("BrabedorBR:User", allowNull: true),
				password = Library.Configuration.GetString("BrabedorBR:Pass", allowNull: true)
			};
			// Form-encoded token request; WL and CPE authenticate against this same path on their
			// own base URLs.
			var urlRequest = $"/auth/realms/externo/protocol/openid-connect/token";
			var request = new RestRequest(urlRequest, Method.Post);
			request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
			request.AddParameter("grant_type", requestData.grant_type);
			request.AddParameter("client_id", requestData.client_id);
			request.AddParameter("username", requestData.username);
			request.AddParameter("password", requestData.password);
			var tag = $"{Models.Partners.Brabedor.BrabedorCode.BrabedorBR} -- {urlRequest} -- {request.Method.ToString()}";
			var stopwatch = Stopwatch.StartNew();
			var response = client.Execute<Models.Partners.Brabedor.BrabedorBR.AuthResponse>(request);
			// Also fails on a 2xx reply without access_token, so callers can rely on a non-empty
			// token.
			if (!response.IsSuccessful || string.IsNullOrEmpty(response.Data.access_token))
			{
				string errorRef = System.Guid.NewGuid().ToString();
				logger.WriteError(response.ErrorException, $"{tag} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
				throw new Exception($"{Models.Partners.Brabedor.BrabedorCode.BrabedorBR} -- Erro ao autenticar -- ErrorRef:{errorRef}");
			}
			else
			{
				logger.WriteEvent($"{tag} -- OK", $"StatusCode: {response.StatusCode}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
			}
			return response.Data;
		}

		/// <summary>
		/// BRABEDOR BR - Check if entered CPF is a client
		/// </summary>
		/// <param name="apiUrl"></param>
		/// <param name="apiToken"></param>
		/// <param name="cpf"></param>
		/// <returns></returns>
		private string BrabedorBRIsClient(string apiUrl, string apiToken, string cpf)
		{
			// The full URL including the CPF query goes into the client, and the log tag built
			// from it contains the CPF digits.
			var url = $"{apiUrl}/v1/atendimento-sas/cliente?cpf={RalsaZo.Library.Text.GetNumericCharacters(cpf)}";
			var client = new RestClient(url);
			var request = new RestRequest();
			request.Method = Method.Get;
			request.AddHeader("authorization", $"Bearer {apiToken}");
			var tag = $"{Models.Partners.Brabedor.BrabedorCode.BrabedorBR} -- {url} -- {request.Method.ToString()}";
			var stopwatch = Stopwatch.StartNew();
			var response = client.Execute<Models.Partners.Brabedor.BrabedorBR.IsClientResponse>(request);
			if (!response.IsSuccessful)
			{
				string errorRef = System.Guid.NewGuid().ToString();
				logger.WriteError(response.ErrorException, $"{tag} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
				throw new Exception($"{Models.Partners.Brabedor.BrabedorCode.BrabedorBR} -- Erro consultar CNPJ -- ErrorRef:{errorRef}");
			}
			else
			{
				logger.WriteEvent($"{tag} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
				// Returns the situation text as the API sends it; it may be null or empty, which
				// the caller treats as not a client.
				return response.Data.situacao;
			}
		}

		/// <summary>
		/// BRABEDOR BR - Add attendance
		/// </summary>
		/// <param name="apiUrl"></param>
		/// <param name="apiToken"></param>
		/// <param name="codMomento"></param>
		/// <param name="cpfCliente"></param>
		/// <param name="cnpjEmpreendimento"></param>
		/// <param name="installID"></param>
		private void BrabedorBRAddAttendance(string apiUrl, string apiToken, Models.Partners.Brabedor.BrabedorBR.AttendanceProduct codMomento, string cpfCliente, string cnpjEmpreendimento, int? installID = null)
		{
			RestClientOptions options = new RestClientOptions(apiUrl)
			{
				MaxTimeout = -1
			};
			RestClient client = new RestClient(options);
			Models.Partners.Brabedor.BrabedorBR.AttendanceRequest requestData = new Models.Partners.Brabedor.BrabedorBR.AttendanceRequest();
			requestData.codMomento = codMomento;
			// Both documents are stripped to digits; the default empty CNPJ stays an empty string
			// in the request.
			requestData.cnpjEmpreendimento = Library.Text.GetNumericCharacters(cnpjEmpreendimento);
			requestData.cpfCliente = Library.Text.GetNumericCharacters(cpfCliente);
			// Millisecond precision here, unlike the minute precision of the SP attendance date.
			requestData.dataHoraInicio = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
			var urlRequest = $"/v1/atendimento-sas";
			var request = new RestRequest(urlRequest, Method.Post);
			request.AddHeader("Content-Type", "application/json");
			request.AddHeader("authorization", $"Bearer {apiToken}");
			var tag = $"{Models.Partners.Brabedor.BrabedorCode.BrabedorBR} -- {urlRequest} -- {request.Method.ToString()}";
			var requestContent = JsonHelper.Serialize(requestData);
			request.AddJsonBody(requestContent);
			logger.WriteEvent($"{tag} -- Request", "Content: " + requestContent);
			var stopwatch = Stopwatch.StartNew();
			var response = client.Execute<Models.Partners.Brabedor.BrabedorBR.AttendanceResponse>(request);
			if (!response.IsSuccessful)
			{
				string errorRef = System.Guid.NewGuid().ToString();
				logger.WriteError(response.ErrorException, $"{tag} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
				throw new Exception($"{Models.Partners.Brabedor.BrabedorCode.BrabedorBR} -- Erro inserir atendimento -- ErrorRef:{errorRef}");
			}
			else
			{
				logger.WriteEvent($"{tag} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
				if (installID.HasValue)
				{
					new PartnersBusiness(InstallAttributes.CreateFake(installID.Value), logger).PartnerEventTrackingAdd(Models.Partners.PartnersEnum.Brabedor, (int)codMomento);
				}
			}
		}

		/// <summary>
		/// Add attendance in BRABEDOR API
		/// </summary>
		/// <param name="codMomento"></param>
		/// <param name="cpfCliente"></param>
		/// <param name="cnpjEmpreendimento"></param>
		/// <param name="installID"></param>
		public void BrabedorWLAttendance(Models.Partners.Brabedor.BrabedorWL.AttendanceProduct codMomento, string cpfCliente, string cnpjEmpreendimento = "", int? installID = null, string descRealizacao = "", DateTime? dataAtendimento = null)
		{
			// WL sends an attendance without any client check. The CPF is resolved in three steps:
			// the argument, then the entrepreneur CPF document of this instance's install, then
			// the CNPJ lookup; with none found nothing is sent. The call runs in a background task
			// like the other attendance methods.
			Task.Run(() =>
			{
				string authUrl = Library.Configuration.GetString("BrabedorWL:AuthUrl", allowNull: true);
				string url = Library.Configuration.GetString("BrabedorWL:Url", allowNull: true);
				// WL reuses the BR token request and response models with its own configuration
				// keys.
				Models.Partners.Brabedor.BrabedorBR.AuthResponse authResponse = BrabedorWLAuth(authUrl);
				if (string.IsNullOrEmpty(cpfCliente))
				{
					var personTypeEntrepreneur = 10;
					var documentCPF = 2; /*CPF*/
					// The null-conditional operator turns a missing document into null so the next
					// fallback runs; the lookup uses this instance's installAttributes, not the
					// installID argument.
					cpfCliente = new ClientBusiness(installAttributes, logger).GetDocumentByTypeID(documentCPF, personTypeEntrepreneur)?.Document;
				}
				if (string.IsNullOrEmpty(cpfCliente)) 
				{
					cpfCliente = GetCpfFromCnpj(cnpjEmpreendimento);
				}
				if (!string.IsNullOrEmpty(cpfCliente))
				{
					BrabedorWLAddAttendance(url, authResponse.access_token, codMomento, cpfCliente, cnpjEmpreendimento, installID, descRealizacao, dataAtendimento);
				}
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// BRABEDOR WL - Get new token
		/// </summary>
		/// <param name="apiUrl"></param>
		/// <returns></returns>
		private Models.Partners.Brabedor.BrabedorBR.AuthResponse BrabedorWLAuth(string apiUrl)
		{
			var options = new RestClientOptions(apiUrl)
			{
				MaxTimeout = -1
			};
			var client = new RestClient(options);
			Models.Partners.Brabedor.BrabedorBR.AuthRequest requestData = new Models.Partners.Brabedor.BrabedorBR.AuthRequest
			{
				username = Library.Configuration.GetString("BrabedorWL:User", allowNull: true),
				password = Library.Configuration.GetString("BrabedorWL:Pass", allowNull: true)
			};
			var urlRequest = $"/auth/realms/externo/protocol/openid-connect/token";
			var request = new RestRequest(urlRequest, Method.Post);
			request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
			request.AddParameter("grant_type", requestData.grant_type);
			request.AddParameter("client_id", requestData.client_id);
			request.AddParameter("username", requestData.username);
			request.AddParameter("password", requestData.password);
			var tag = $"{Models.Partners.Brabedor.BrabedorCode.BrabedorWL} -- {urlRequest} -- {request.Method.ToString()}";
			var stopwatch = Stopwatch.StartNew();
			var response = client.Execute<Models.Partners.Brabedor.BrabedorBR.AuthResponse>(request);
			if (!response.IsSuccessful || string.IsNullOrEmpty(response.Data.access_token))
			{
				string errorRef = System.Guid.NewGuid().ToString();
				logger.WriteError(response.ErrorException, $"{tag} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
				throw new Exception($"{Models.Partners.Brabedor.BrabedorCode.BrabedorWL} -- Erro ao autenticar -- ErrorRef:{errorRef}");
			}
			else
			{
				logger.WriteEvent($"{tag} -- OK", $"StatusCode: {response.StatusCode}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
			}
			return response.Data;
		}

		/// <summary>
		/// BRABEDOR WL - Add attendance
		/// </summary>
		/// <param name="apiUrl"></param>
		/// <param name="apiToken"></param>
		/// <param name="codMomento"></param>
		/// <param name="cpfCliente"></param>
		/// <param name="cnpjEmpreendimento"></param>
		/// <param name="installID"></param>
		private void BrabedorWLAddAttendance(string apiUrl, string apiToken, Models.Partners.Brabedor.BrabedorWL.AttendanceProduct codMomento, string cpfCliente, string cnpjEmpreendimento, int? installID = null, string descRealizacao = "", DateTime? dataAtendimento = null)
		{
			RestClientOptions options = new RestClientOptions(apiUrl)
			{
				MaxTimeout = -1
			};
			RestClient client = new RestClient(options);
			var cnpjEmpreendimentoClean = Library.Text.GetNumericCharacters(cnpjEmpreendimento);
			var cpfClienteClean = Library.Text.GetNumericCharacters(cpfCliente);
			Models.Partners.Brabedor.BrabedorWL.AttendanceRequest requestData = new Models.Partners.Brabedor.BrabedorWL.AttendanceRequest()
			{
				codMomento = codMomento,
				cnpjEmpreendimento = (string.IsNullOrEmpty(cnpjEmpreendimentoClean) ? null : cnpjEmpreendimentoClean),
				cpfCliente = (string.IsNullOrEmpty(cpfClienteClean) ? null : cpfClienteClean),
				dataHoraInicio = (dataAtendimento != null ? dataAtendimento.Value.ToString("yyyy-MM-dd HH:mm:ss.fff") : DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
				descRealizacao = descRealizacao
			};
			var urlRequest = $"/v1/atendimento-sas";
			var request = new RestRequest(urlRequest, Method.Post);
			request.AddHeader("Content-Type", "application/json");
			request.AddHeader("Authorization", $"Bearer {apiToken}");
			var tag = $"{Models.Partners.Brabedor.BrabedorCode.BrabedorWL} -- {urlRequest} -- {request.Method.ToString()}";
			var requestContent = JsonHelper.Serialize(requestData);
			request.AddJsonBody(requestContent);
			logger.WriteEvent($"{tag} -- Request", "Content: " + requestContent);
			var stopwatch = Stopwatch.StartNew();
			// The reply is read with the BR attendance response model; only the HTTP outcome
			// decides success.
			var response = client.Execute<Models.Partners.Brabedor.BrabedorBR.AttendanceResponse>(request);
			if (!response.IsSuccessful)
			{
				string errorRef = System.Guid.NewGuid().ToString();
				logger.WriteError(response.ErrorException, $"{tag} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
				throw new Exception($"{Models.Partners.Brabedor.BrabedorCode.BrabedorWL} -- Erro inserir atendimento -- ErrorRef:{errorRef}");
			}
			else
			{
				logger.WriteEvent($"{tag} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
				if (installID.HasValue)
				{
					new PartnersBusiness(InstallAttributes.CreateFake(installID.Value), logger).PartnerEventTrackingAdd(Models.Partners.PartnersEnum.Brabedor, (int)codMomento);
				}
			}
		}

		/// <summary>
		/// BRABEDOR WL - Send WhatsApp Notification
		/// </summary>
		/// <param name="whatsapp"></param>
		public void BrabedorWLWhatsAppNotification(string cpf, string whatsapp, string name, string cnpj)
		{
			// Both values are reduced to digits before use, so the phone prefix test and the
			// contact key see only digits.
			cpf = Library.Text.GetNumericCharacters(cpf);
			whatsapp = Library.Text.GetNumericCharacters(whatsapp);
			// A number without the country code gains it: "(11) 99999-9999" becomes "11999999999"
			// and then "5511999999999"; one already starting with 55 is left as is.
			if (!whatsapp.Substring(0, 2).Equals("55"))
			{
				whatsapp = $"55{whatsapp}";
			}
			Models.Partners.Brabedor.BrabedorBR.WhatsAppNotificationAuthResponse token = BrabedorWLWhatsAppNotificationToken();
			if (token == null)
			{
				return;
			}
			Models.Partners.Brabedor.BrabedorBR.WhatsAppNotificationResponse response = BrabedorWLWhatsAppNotificationSend(token, cpf, whatsapp, name, cnpj);
			// Reached only after a successful send, since the send method throws on any failure.
			logger.WriteEvent($"BRABEDOR - BrabedorWLWhatsAppNotification - Response -- {JsonHelper.Serialize(response, false)}", null, MethodBase.GetCurrentMethod());
		}
		private Models.Partners.Brabedor.BrabedorBR.WhatsAppNotificationAuthResponse BrabedorWLWhatsAppNotificationToken()
		{
			// Client-credentials token request; id and secret come from the WhatsApp notification
			// configuration section.
			string apiUrl = Library.Configuration.GetString("BrabedorWL:WhatsAppNotification:ApiUrl", allowNull: true);
			string clientId = Library.Configuration.GetString("BrabedorWL:WhatsAppNotification:ApiClientId", allowNull: true);
			string secretId = Library.Configuration.GetString("BrabedorWL:WhatsAppNotification:ApiClientSecret", allowNull: true);
			var options = new RestClientOptions(apiUrl)
			{
				MaxTimeout = -1
			};
			var client = new RestClient(options);
			var urlRequest = $"/v2/token";
			var request = new RestRequest(urlRequest, Method.Post);
			request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
			request.AddParameter("grant_type", "client_credentials");
			request.AddParameter("client_id", clientId);
			request.AddParameter("client_secret", secretId);
			var tag = $"{Models.Partners.Brabedor.BrabedorCode.BrabedorWLWhatsAppNotification} -- {urlRequest} -- {request.Method.ToString()}";
			var stopwatch = Stopwatch.StartNew();
			var response = client.Execute<Models.Partners.Brabedor.BrabedorBR.WhatsAppNotificationAuthResponse>(request);
			if (!response.IsSuccessful || string.IsNullOrEmpty(response.Data.access_token))
			{
				string errorRef = System.Guid.NewGuid().ToString();
				logger.WriteError(response.ErrorException, $"{tag} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
				throw new Exception($"{Models.Partners.Brabedor.BrabedorCode.BrabedorWLWhatsAppNotification} -- Erro ao autenticar -- ErrorRef:{errorRef}");
			}
			else
			{
				logger.WriteEvent($"{tag} -- OK", $"StatusCode: {response.StatusCode}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
			}
			return response.Data;
		}

		private Models.Partners.Brabedor.BrabedorBR.WhatsAppNotificationResponse BrabedorWLWhatsAppNotificationSend(Models.Partners.Brabedor.BrabedorBR.WhatsAppNotificationAuthResponse token, string cpf, string whatsapp, string name, string cnpj)
		{
			// The base URL comes from the token response, so the send must use the same token
			// object that the token call returned.
			var options = new RestClientOptions(token.rest_instance_url)
			{
				MaxTimeout = -1
			};
			var client = new RestClient(options);
			var urlRequest = $"/messaging/v1/ott/messages/";
			var request = new RestRequest(urlRequest, Method.Post);
			request.AddHeader("Content-Type", "application/json");
			request.AddHeader("Authorization", $"Bearer {token.access_token}");
			var requestBody = new Models.Partners.Brabedor.BrabedorBR.WhatsAppNotificationRequest
			{
				recipients = {
					new Models.Partners.Brabedor.BrabedorBR.WhatsAppNotificationRecipient
					{
						// The CPF digits serve as contact key; name and the already formatted CNPJ
						// travel as recipient attributes.
						contactKey = cpf,
						to = whatsapp,
						attributes = new Models.Partners.Brabedor.BrabedorBR.WhatsAppNotificationRecipientAttributes
						{
							Nome = name,
							CNPJ = cnpj
						}
					}
				}
			};
			var contentBody = JsonHelper.Serialize(requestBody, false);
			// The body is sent as the serialized string exactly, tagged as JSON.
			request.AddStringBody(contentBody, DataFormat.Json);
			var tag = $"{Models.Partners.Brabedor.BrabedorCode.BrabedorWLWhatsAppNotification} -- {urlRequest} -- {request.Method.ToString()}";
			var stopwatch = Stopwatch.StartNew();
			var response = client.Execute<Models.Partners.Brabedor.BrabedorBR.WhatsAppNotificationResponse>(request);
			// Treated as failed on an HTTP failure, a missing body, or an errorcode above zero in
			// a successful reply.
			if (!response.IsSuccessful || response.Data == null || response.Data.errorcode > 0)
			{
				string errorRef = System.Guid.NewGuid().ToString();
				logger.WriteError(response.ErrorException, $"{tag} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
				throw new Exception($"{Models.Partners.Brabedor.BrabedorCode.BrabedorWLWhatsAppNotification} -- Erro ao enviar notificação -- ErrorRef:{errorRef}");
			}
			else
			{
				logger.WriteEvent($"{tag} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
			}
			return response.Data;
		}

		/*************** CPE ***************/
		/// <summary>
		/// BRABEDOR CPE - Person Get
		/// </summary>
		/// <param name="cpfCnpj"></param>
		/// <returns></returns>
		public Models.Partners.Brabedor.BrabedorCpe.PersonCpeResponse BrabedorPersonGet(PersonEntityTypesEnum personType, string cpfCnpj)
		{
			// Gets a new token on every call; nothing is cached between lookups.
			string accessToken = BrabedorCpeAuth();
			return BrabedorCpePersonGet(accessToken, personType, cpfCnpj);
		}
		private Models.Partners.Brabedor.BrabedorCpe.PersonCpeResponse BrabedorCpePersonGet(string accessToken, PersonEntityTypesEnum personType, string cpfCnpj)
		{
			var options = new RestClientOptions(Library.Configuration.GetString("BrabedorCpe:Url", allowNull: true))
			{
				MaxTimeout = -1
			};
			var client = new RestClient(options);
			var urlRequestPath = string.Empty;
			// Individual goes to /pessoa-fisica; every other person type goes to /pessoa-juridica.
			if (personType == PersonEntityTypesEnum.Individual)
			{
				urlRequestPath = $"/pessoa-fisica";
			}
			else
			{
				urlRequestPath = $"/pessoa-juridica";
			}
			var request = new RestRequest(urlRequestPath, Method.Get);
			request.AddHeader("Accept", "application/json");
			request.AddHeader("Authorization", $"Bearer {accessToken}");
			// The query key follows the same split, cpf for Individual and cnpj otherwise, with
			// special characters removed from the document.
			request.AddQueryParameter((personType == PersonEntityTypesEnum.Individual ? "cpf" : "cnpj"), Library.Text.RemoveSpecialCharacters(cpfCnpj));
			var tag = $"{Models.Partners.Brabedor.BrabedorCode.BrabedorCpe} -- {urlRequestPath} -- {request.Method.ToString()}";
			var requestContent = $"PersonType: {personType} - CpfCnpj:{cpfCnpj}";
			logger.WriteEvent($"{tag} -- Request", requestContent);
			var stopwatch = Stopwatch.StartNew();
			var response = client.Execute<Models.Partners.Brabedor.BrabedorCpe.PersonCpeResponse>(request);
			if (!response.IsSuccessful)
			{
				string errorRef = System.Guid.NewGuid().ToString();
				logger.WriteError(response.ErrorException, $"{tag} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
				throw new Exception($"{Models.Partners.Brabedor.BrabedorCode.BrabedorCpe} -- Erro ao consultar -- ErrorRef:{errorRef}");
			}
			else
			{
				logger.WriteEvent($"{tag} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
			}
			return response.Data;
		}

		/// <summary>
		/// BRABEDOR CPE - Authenticate
		/// </summary>
		/// <returns></returns>
		private string BrabedorCpeAuth()
		{
			// The CPE token is requested from the base URL and secret under the BrabedorAmei
			// configuration keys.
			var options = new RestClientOptions(Library.Configuration.GetString("BrabedorAmei:Auth", allowNull: true))
			{
				MaxTimeout = -1
			};
			var client = new RestClient(options);
			var urlRequestPath = "/auth/realms/externo/protocol/openid-connect/token";
			var request = new RestRequest(urlRequestPath, Method.Post);
			request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
			Models.Partners.Brabedor.BrabedorCpe.AuthRequest requestData = new Models.Partners.Brabedor.BrabedorCpe.AuthRequest
			{
				client_secret = Library.Configuration.GetString("BrabedorAmei:Secret", allowNull: true),
			};
			var tag = $"{Models.Partners.Brabedor.BrabedorCode.BrabedorCpe} -- {urlRequestPath} -- {request.Method.ToString()}";
			// The whole form body is set as one raw string; grant_type and client_id come from the
			// request model's own values.
			request.AddParameter("application/x-www-form-urlencoded", "grant_type=" + requestData.grant_type + "&client_id=" + requestData.client_id + "&client_secret=" + requestData.client_secret, ParameterType.RequestBody);
			// Only grant_type and client_id are logged; the secret stays out of the log.
			logger.WriteEvent($"{tag} -- Request", $"grant_type: {requestData.grant_type}; client_id: {requestData.client_id}");
			var stopwatch = Stopwatch.StartNew();
			var response = client.Execute<Models.Partners.Brabedor.BrabedorCpe.AuthResponse>(request);
			if (!response.IsSuccessful)
			{
				string errorRef = System.Guid.NewGuid().ToString();
				logger.WriteError(response.ErrorException, $"{tag} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
				throw new Exception($"{Models.Partners.Brabedor.BrabedorCode.BrabedorCpe} -- Erro inserir atendimento -- ErrorRef:{errorRef}");
			}
			else
			{
				logger.WriteEvent($"{tag} -- OK", $"StatusCode: {response.StatusCode}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
			}
			// Only the access token is passed on; the rest of the token response is dropped.
			return response.Data.access_token;
		}

		/// <summary>
		/// Create Install or Company for user
		/// </summary>
		/// <param name="brabedorAccessToken"></param>
		/// <param name="inviteID"></param>
		public void CreateUserBrabedor(string brabedorAccessToken, int inviteID, string emailUserBrabedor = null)
		{
			//
			//	Carrega usuario attendance e data atual
			//
			User userBrabedor = new UserBusiness(installAttributes, logger).Get(1);
			// An invite is accepted only when its email log was sent within the last day: with now
			// minus one day as the limit, a log sent 30 hours earlier makes the method return
			// without doing anything.
			DateTime dateTimeCurrent = DateTime.Now;
			DateTime dateTimeMinCurrent = dateTimeCurrent.AddDays(-1);
			//
			//	Carrega email log com base no id passado
			//
			EmailLog emailLogInvite = new EmailLog();
			// A positive inviteID selects the email-log path; zero or a negative id needs
			// emailUserBrabedor, otherwise an exception is thrown.
			if (inviteID > 0)
			{
				emailLogInvite = new EmailLogBusiness(installAttributes, logger).EmailLogGetByID(inviteID);
				if (emailLogInvite == null || emailLogInvite.SendDate < dateTimeMinCurrent)
				{
					return;
				}
			}
			//
			//	Caso não tenha o id do email log, carrega pelo email
			//
			else
			{
				if (String.IsNullOrEmpty(emailUserBrabedor))
				{
					throw new Exception("Email do usuario brabedor inválido.");
				}
				// In this path EmailTo is only set on a new, unsaved EmailLog so the user lookup
				// below can use it.
				emailLogInvite.EmailTo = emailUserBrabedor;
			}
			//
			//	Carrega usuario do brabedor pelo id do email log ou pelo email
			//
			User userEmpreendedorBrabedor = new User();
			if (!string.IsNullOrEmpty(emailLogInvite.EmailTo))
			{
				userEmpreendedorBrabedor = new UserBusiness(installAttributes, logger).UserGetByEmail(emailLogInvite.EmailTo);
			}
			// In the invite path, when the invite address finds no user, the explicit email, if
			// given, gets a second lookup.
			if (userEmpreendedorBrabedor == null && !string.IsNullOrEmpty(emailUserBrabedor))
			{
				userEmpreendedorBrabedor = new UserBusiness(installAttributes, logger).UserGetByEmail(emailUserBrabedor);
			}
			if (userEmpreendedorBrabedor == null)
			{
				// A new user is built by reusing the user loaded with id 1 as a template: UserID 0
				// so Save creates a record, name taken from the text before '@', and random
				// 8-character password and login cut from GUIDs. EmailTo must contain '@', or
				// Substring throws.
				userBrabedor.UserID = 0;
				userBrabedor.Email = emailLogInvite.EmailTo;
				userBrabedor.Name = emailLogInvite.EmailTo.Substring(0, emailLogInvite.EmailTo.IndexOf('@'));
				userBrabedor.Password = Guid.NewGuid().ToString().Substring(0, 8);
				userBrabedor.Login = Guid.NewGuid().ToString().Substring(0, 8);
				userBrabedor = new UserBusiness(installAttributes, logger).Save(userBrabedor, false);
			}
			else
			{
				userBrabedor = userEmpreendedorBrabedor;
			}
			// The person code comes from the internal service and is linked to the found or
			// created user as a Brabedor credential.
			string brabedorPersonCode = GetCredentialFromBrabedorAccessToken(brabedorAccessToken);
			//
			//	Associa o usuario
			//
			new CredentialInformationBusiness(installAttributes, logger).SaveParentBrabedor(CredentialTypesEnum.Brabedor, userBrabedor.UserID, brabedorPersonCode);
		}

		/// <summary>
		/// Gets the user with the specified id.
		/// </summary>
		/// <param name="userID"></param>
		/// <returns>The user with the corresponding id.</returns>
		public User GetBrabedorUser(int userID)
		{
			return new UserBusiness(installAttributes, logger).Get(userID);
		}

		public string GetCredentialFromBrabedorAccessToken(string brabedorAccessToken)
		{
			// Posts the token to the internal authorization service, authenticated with the
			// configured service token.
			var url = $"{urlBase}/domain/validate-and-get-credential-brabedor";
			var client = new RestClient(url);
			client.AddDefaultHeader("Authorization", "Bearer " + serviceToken);
			var request = new RestRequest(url, Method.Post);
			// The anonymous object serializes to a single property named brabedorAccessToken.
			var requestData = new { brabedorAccessToken };
			var content = JsonHelper.Serialize(requestData, false);
			request.AddJsonBody(content);
			var response = client.Execute(request);
			if (!response.IsSuccessful)
			{
				// The exception message is the raw response body, so callers see the service's own
				// error text.
				throw new Exception(response.Content);
			}
			var result = JsonHelper.Deserialize<BrabedorTokenInfoReponse>(response.Content);
			// Only Item.Credential is used; a reply without Item throws a NullReferenceException
			// here.
			return result.Item.Credential;
		}

		/// <summary>
		/// Invites the user to manager the account.
		/// </summary>
		/// <param name="email"></param>
		public void SendLinkCompanyEmail(string email)
		{
			EmailConfig emailConfig = EmailConfig.CreateFromAppSettings();
			// The sender address depends on the install's domain and source; the display name is
			// fixed.
			emailConfig.FromAddress = new MailAddress(Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId), $"Emissor NFe do Brabedor");
			emailConfig.ToAddressList.Add(new MailAddress(email));
			string emailBody = Application.GetEmailTemplate("LinkCompany.html", installAttributes.SourceId);
			// The invite text uses the CNPJ and name of the company of the current install.
			Company company = new CompanyBusiness(installAttributes, logger).Get(false);
			string subject = $"Convite para CNPJ {company.CNPJ} emitir notas";
			emailBody = emailBody.Replace("[ParentCNPJ]", company.CNPJ);
			emailBody = emailBody.Replace("[ParentOfficialName]", company.Name);
			var appEnv = Application.GetEnvironment();
			// The environment picks one of two fixed base addresses; this local variable hides the
			// field of the same name.
			var urlBase = appEnv == ApplicationEnvironmentEnum.Development ? "https://emissornfe.brabedor.com.br" : "https://emissorsebrae.com.br";
			// The email log is inserted before sending and already marked as successful, because
			// its generated id is needed for the link. Its Message keeps the literal
			// "(EmailLogID)" placeholder and the plain install id. The inviteid is this EmailLog
			// id, the kind CreateUserBrabedor loads and rejects once older than one day.
			int emailLogID = new EmailLogBusiness(installAttributes, logger).Insert(new EmailLog
			{
				EmailTypeID = 19, //Invite
				StartDate = DateTime.Now,
				EndDate = DateTime.Now,
				InstallID = installAttributes.ClientId,
				SendDate = DateTime.Now,
				EmailTo = email,
				Success = true,
				Message = $"{urlBase}/?action=invite&installid={installAttributes.ClientId.ToString()}&inviteid=(EmailLogID)",
				Log = subject
			});

			// Both ids go into the link as Base64 text; install id 123 becomes "MTIz".
			string encInstallID = btoa(installAttributes.ClientId.ToString());
			string encInviteID = btoa(emailLogID.ToString());
			//
			//	Gera e salva o link do convite
			//
			var urlLinkCompany = $"{urlBase}/?action=invite&installid={encInstallID}&inviteid={encInviteID}";
			emailBody = emailBody.Replace("[UrlLinkCompany]", urlLinkCompany);
			Application.SendEmail(logger, emailConfig, subject, emailBody);
		}
		/// <summary>
		/// Tranform string in base64
		/// </summary>
		/// <param name="toEncode"></param>
		/// <returns></returns>
		private string btoa(string toEncode)
		{
			// Encodes with code page 28591 and then Base64; digit strings map one byte per
			// character, so "42" becomes "NDI=".
			var bytes = System.Text.Encoding.GetEncoding(28591).GetBytes(toEncode);
			return System.Convert.ToBase64String(bytes);
		}

		public BrabedorCertificateInfo GetCnpjDataByCertificate(string certificateFileName, string certificatePassword, string brabedorAccessToken, Stream stream = null)
		{
			// Loads the certificate from the file stored in S3, or from the uploaded stream when
			// that fails, flags it as expired when past its validity, finds the CNPJ in it in up
			// to three ways, and returns the CNPJ data and related installs. Failures leave as
			// exceptions with Portuguese user messages.
			byte[] certByteArray = null;
			bool expiredCertificate = false;
			X509Certificate2 cert = null;
			try
			{
				// With no file name the throw jumps straight into the catch, which makes the
				// stream the only source.
				if (string.IsNullOrEmpty(certificateFileName))
				{
					throw new Exception("Certificado não armazenado no S3");
				}

				certByteArray = AmazonHelper.DownloadByteArray(AmazonHelper.S3Places.Certificate, installAttributes.ClientId, certificateFileName);

				if (certByteArray == null)
				{
					throw new InvalidOperationException("ByteArray retrived from S3 is null");
				}
			}
			catch (Exception)
			{	
				// Any failure in the S3 block, including the null check, falls back to the stream
				// when one was given.
				if (stream != null)
				{
					// The copy is made so the format check can read the original stream while the
					// certificate is built from the copy; both are rewound first.
					MemoryStream memoryStream = new MemoryStream();
					stream.CopyTo(memoryStream);
					stream.Position = 0;
					memoryStream.Position = 0;
					if (!CertificateHelper.IsCertificate(stream))
					{
						throw new Exception(string.Format("Formato do arquivo inválido."));
					}

					try
					{
						cert = GetCertificateByStream(memoryStream, certificatePassword);
					}
					catch (InvalidOperationException invalidOp)	//Possivel exceção dentro do objeto .NetFramework, provavelmente X509Certificate2
					{
						// The password text is matched in Portuguese and English to pick the
						// wrong-password message.
						if (invalidOp.Message.Contains("senha") || invalidOp.Message.Contains("password"))
						{
							throw new Exception("A senha informada está incorreta.");
						}
						throw new Exception("Operação inválida.");
					}
					catch (Exception)
					{
						throw new Exception("Formato do arquivo inválido.");
					}
				}
				else
				{
					throw new Exception("Problema ao baixar arquivo do S3.");
				}
			}

			try
			{
				// cert is still null only on the S3 path, where it is built here from the
				// downloaded bytes.
				if(cert == null)
					cert = RalsaZo.Library.Certificate.GetCertificate(certByteArray, certificatePassword);
				// An expired certificate is not rejected; processing continues and the flag is
				// copied into the result.
				if (cert.NotAfter < DateTime.Today)
				{
					expiredCertificate = true;
				}
			}
			catch (Exception e)
			{
				throw new InvalidOperationException(String.Format("Ocorreu um erro ao processar o certificado carregado: {0}", e.Message), e);
			}

			try
			{
				var brabedorCertificateInfo = new BrabedorCertificateInfo();

				var subject = cert.Subject;
				string cnpj = string.Empty;
				// The CNPJ is first searched for as this identifier in the subject text, then in
				// an extension, then in the CN.
				string certIdentifier = "2.16.76.1.3.3";

				if (subject.Contains(certIdentifier))
				{
					//
					//	Extrai o cnpj do certificado
					//
					int startIndex = subject.IndexOf(certIdentifier) + certIdentifier.Length + 1;
					int endIndex = subject.IndexOf(",", startIndex);
					cnpj = subject.Substring(startIndex, endIndex - startIndex);
				}
				
				if (string.IsNullOrEmpty(cnpj))
				{
					var extensions = cert.Extensions.GetEnumerator();

					//
					//	Extrai o cnpj do certificado
					//
					while (extensions.MoveNext())
					{
						var info = extensions.Current;
						if (info.Oid.Value == "2.5.29.17")
						{
							var data = new System.Security.Cryptography.AsnEncodedData(info.Oid, info.RawData);
							var text = data.Format(true);
							if (text.Contains(certIdentifier))
							{
								//
								//	Extrai o cnpj do certificado
								//
								int startIndex = text.IndexOf(certIdentifier) + certIdentifier.Length + 1;
								// Takes 48 characters after the identifier, splits them into hex
								// pairs and keeps only printable ASCII bytes 32 to 126, so "31 32
								// 33" gives "123" while non-printable bytes are dropped.
								byte[] cnpjNumero = text.Substring(startIndex, 48).Trim().Split(' ')
								.Select(hex => Convert.ToByte(hex, 16))
								.Where(b => b >= 32 && b <= 126).ToArray();
								cnpj = Encoding.ASCII.GetString(cnpjNumero);
							}
						}
					}
				}
				//	Caso o CNPJ não consiga ser obtido pelo Subject, continua o processo de leitura
				if (string.IsNullOrEmpty(cnpj))
				{
					// Third attempt: reads the CN as "name:cnpj", so "CN=EMPRESA:12345678000195"
					// gives "12345678000195"; a missing CN falls back to "=:", whose second part
					// is empty.
					var cn = cert.Subject.Split(',').Where(x => x.Contains("CN")).FirstOrDefault() ?? "=:";
					var splitCN = cn.Split('=')[1]?.Split(':');
					var ou = cert.Subject.Split(',').Where(x => x.Contains("OU")).FirstOrDefault() ?? " ";
					var tempCnpj = splitCN[1].Trim();
					// Accepted only when the digits form a valid CNPJ and the OU part does not
					// contain "PF"; otherwise an event is logged and an exception thrown.
					if (!(RalsaZo.Library.Validation.IsCnpj(RalsaZo.Library.Text.GetNumericCharacters(tempCnpj)) && !ou.Contains("PF")))
					{
						logger.WriteEvent($"{ou} Não é valido para abertura de conta", " ");
						throw new Exception($"{ou} Não é valido para abertura de conta");
					}
					cnpj = tempCnpj;
				}
				// The returned object comes from LoadBrabedorCertificateInfo; only the expired
				// flag is set on it afterwards.
				var result = LoadBrabedorCertificateInfo(cnpj, brabedorCertificateInfo, brabedorAccessToken);
				result.expiredCertificate = expiredCertificate;
				return result;
			}
			catch (InvalidOperationException invalidOp)
			{
				// InvalidOperationException messages containing "senha" become the wrong-password
				// message, other InvalidOperationExceptions a generic one, and every other
				// exception the invalid-format message.
				if (invalidOp.Message.Contains("senha"))
				{
					throw new Exception("A senha informada está incorreta.");
				}
				throw new Exception("Operação inválida.");
			}
			catch (Exception)
			{
				throw new Exception("Formato do arquivo inválido.");
			}
		}

		public BrabedorCertificateInfo LoadBrabedorCertificateInfo(string cnpj, BrabedorCertificateInfo brabedorCertificateInfo = null, string brabedorAccessToken = null)
		{
			//
			//	Carrega os dados do cnpj
			//
			var cnpjData = new CnpjServiceBusiness(logger).GetCnpjData(cnpj, true, (int)InstallSources.Brabedor);
			//
			//	Busca as instalações do cnpj
			//
			var installList = new BrabedorDataAccess(installAttributes, logger).InstallListByDocument(DocumentType.CNPJ, (int)DocumentFormatType.Numbers, cnpj, InstallSources.Brabedor);

			return new BrabedorCertificateInfo
			{
				cnpjData = cnpjData,
				hasCreatedCnpj = true,
				createdInstallList = installList
			};
		}

		public string GetDomainByInstallID(int installID)
		{
			// Direct pass-through to the data access; BrabedorSendNotification uses it to pick the
			// email sender domain.
			return new BrabedorDataAccess(installAttributes, logger).GetDomainByInstallID(installID);
		}

		/// <summary>
		/// Return list of install by brabedor token
		/// </summary>
		/// <param name="brabedorAccessToken"></param>
		/// <returns></returns>
		/// <exception cref="Exception"></exception>
		public List<DomainInfoAll> RecoveryRelatedCompanyByBrabedorAccessToken(string brabedorAccessToken)
		{
			List<DomainInfoAll> installList = new List<DomainInfoAll>();
			try
			{
				// Credential resolution is inside the try, so a rejected token also comes out with
				// the "Redis -- " prefix.
				var credential = GetCredentialFromBrabedorAccessToken(brabedorAccessToken);
				//
				// pega a lista do redis com a chave montada passando a credential de token do usuario
				//
				string keyCache = $"{redisKeyPrefix}_{credential}";
				// The key joins prefix and credential, e.g. "accessCompany_abc"; an empty or
				// missing value counts as no installs.
				string installListJson = RedisHelper.GetCacheString(logger, keyCache);
				if (string.IsNullOrEmpty(installListJson))
				{
					throw new Exception("Instalações não encontradas.");
				}
				//
				// Deserializa a lista salva no redis
				//
				installList = JsonHelper.Deserialize<List<DomainInfoAll>>(installListJson);
			}
			catch (Exception e)
			{
				// Every failure is rethrown as a plain Exception with the "Redis -- " prefix and
				// the original message; the original exception is not attached.
				throw new Exception($"Redis -- {e.Message}");
			}

			return installList;
		}

		public string UploadHostedCertificateBrabedor(Stream stream, string filename, string certificatePassword)
		{
			// The memory copy lets the original stream be uploaded while the certificate is parsed
			// from the copy; both are rewound first.
			MemoryStream memoryStream = new MemoryStream();
			stream.CopyTo(memoryStream);
			stream.Position = 0;
			memoryStream.Position = 0;
			// Random lowercase GUID plus the original extension, so "cert.pfx" is stored as
			// "<guid>.pfx".
			string hostedCertificateFile = System.Guid.NewGuid().ToString().ToLower() + Path.GetExtension(filename);
			CertificateHelper.UploadCertificate(installAttributes.ClientId, hostedCertificateFile, stream);
			X509Certificate2 currentCertificate = GetCertificateByStream(memoryStream, certificatePassword);
			RalsaZo.Models.Fiscal.Fiscal configuration = new RalsaZo.Models.Fiscal.Fiscal
			{
				UseHostedCertificate = true,
				HostedCertificateFile = hostedCertificateFile,
				HostedCertificatePassword = certificatePassword
			};
			// Days to expiry are set only while the certificate is still valid after today:
			// NotAfter ten and a half days ahead gives 10. Otherwise the field keeps the model's
			// default value.
			if (DateTime.TryParse(currentCertificate.NotAfter.ToString(), out DateTime validity) && currentCertificate.NotAfter > DateTime.Today)
			{
				configuration.HostedCertificateDaysToExpire = (currentCertificate.NotAfter - DateTime.Today).Days;
			}
			// Stores the hosted-certificate settings for the install; the stored file name is
			// returned to the caller.
			new FiscalDataAccess(installAttributes, logger).UpdateHostedCertificate(configuration);
			return hostedCertificateFile;
		}
		private X509Certificate2 GetCertificateByStream(Stream stream, string certificatePassword)
		{
			byte[] certByteArray;
			// Copies from the stream's current position to its end, so callers rewind before
			// passing it.
			using (var ms = new MemoryStream())
			{
				stream.CopyTo(ms);
				certByteArray = ms.ToArray();
			}
			return RalsaZo.Library.Certificate.GetCertificate(certByteArray, certificatePassword);
		}

		/// <summary>
		/// Save notification info
		/// </summary>
		/// <param name="brabedorNotificationInfo"></param>
		/// <param name="operationType"></param>
		/// <param name="operationTicket"></param>
		public void SaveNotificationInfoBrabedor(BrabedorNotificationInfo brabedorNotificationInfo, QueueOperationTypes operationType, string operationTicket)
		{
			// The notification CNPJ is always replaced by the one in company configuration 1.
			var companyConfiguration = new CompanyConfigurationBusiness(installAttributes, logger).Get(1);
			brabedorNotificationInfo.NotificationCNPJ = companyConfiguration.Cnpj;
			var userQueue = new UserQueueBusiness(installAttributes, logger).GetByOperationTicket(operationTicket);
			// Notices are sent only when the queue operation exists and is Completed; the
			// notification info is saved in every case, after the send so the sent flags are
			// stored.
			if (userQueue != null && userQueue.Status == QueueOperationStatusEnum.Completed)
				BrabedorSendNotification(brabedorNotificationInfo, operationType, operationTicket);
			new BrabedorDataAccess(installAttributes, logger).UpdateNotificationInfoBrabedor(brabedorNotificationInfo, operationType, operationTicket);
		}

		/// <summary>
		/// Brabedor send notification
		/// </summary>
		/// <param name="notificationInfo"></param>
		/// <param name="operationType"></param>
		/// <param name="operationTicket"></param>
		public void BrabedorSendNotification(BrabedorNotificationInfo notificationInfo, QueueOperationTypes operationType, string operationTicket)
		{
			if (notificationInfo != null)
			{
				// Reduced to digits because the WhatsApp and email paths both parse it with
				// Convert.ToUInt64; a non-numeric or empty value throws inside each channel's try
				// and is logged there.
				string docNumber = notificationInfo.NotificationCNPJ.RemoveSpecialCharacters();
				//
				//	Send WhatsApp
				//
				if (!string.IsNullOrEmpty(notificationInfo.NotificationPhone))
				{
					try
					{
						// A separate BrabedorBusiness with the same attributes and logger is used;
						// the WhatsApp call runs synchronously here.
						new BrabedorBusiness(installAttributes, logger).BrabedorWLWhatsAppNotification(
															notificationInfo.NotificationCPF,
															notificationInfo.NotificationPhone,
															notificationInfo.NotificationName,
															Convert.ToUInt64(docNumber).ToString(@"00\.000\.000\/0000\-00"));
						notificationInfo.NotificationWhatsAppSent = true;
						// Saved right after each channel succeeds, so a failure in the email step
						// does not lose the WhatsApp flag.
						new BrabedorDataAccess(installAttributes, logger).UpdateNotificationInfoBrabedor(notificationInfo, operationType, operationTicket);
					}
					catch (Exception ex)
					{
						// Errors are logged and swallowed, so the email channel still runs after a
						// WhatsApp failure.
						logger.WriteError(ex, "BRABEDOR - Erro ao enviar whatsapp de processamento de arquivos -- " + ex.Message, null, MethodBase.GetCurrentMethod());
					}
				}
				//
				//	Send Email
				//
				if (!string.IsNullOrEmpty(notificationInfo.NotificationEmail))
				{
					try
					{
						// The sender domain comes from the current install, while the template and
						// sender use the Brabedor source.
						string domain = new BrabedorDataAccess(installAttributes, logger).GetDomainByInstallID(installAttributes.ClientId);
						string bodyEmail = Application.GetEmailTemplate("NotificationQueue.html", (int)InstallSources.Brabedor);
						bodyEmail = bodyEmail.Replace("[NotificationName]", notificationInfo.NotificationName);
						bodyEmail = bodyEmail.Replace("[NotificationCNPJ]", Convert.ToUInt64(docNumber).ToString(@"00\.000\.000\/0000\-00"));
						EmailConfig emailConfig = EmailConfig.CreateFromAppSettings();
						emailConfig.FromAddress = new MailAddress(Application.GetEmailRedirectClient(domain, (int)InstallSources.Brabedor));
						emailConfig.ToAddressList.Add(new MailAddress(notificationInfo.NotificationEmail));
						string subject = $"Emissor de NFe do Brabedor - Processamento de Arquivos - CNPJ {Convert.ToUInt64(docNumber).ToString(@"00\.000\.000\/0000\-00")}";
						Application.SendEmail(logger, emailConfig, subject, bodyEmail);
						notificationInfo.NotificationEmailSent = true;
						new BrabedorDataAccess(installAttributes, logger).UpdateNotificationInfoBrabedor(notificationInfo, operationType, operationTicket);
					}
					catch (Exception ex)
					{
						logger.WriteError(ex, "BRABEDOR - Erro ao enviar email de processamento de arquivos -- " + ex.Message, null, MethodBase.GetCurrentMethod());
					}
				}
			}
		}

		public CompanyData GetFocusCompanyData(string cnpj, DateTime? startDate = null)
		{
			// Reduced to digits so formatted and plain CNPJs find the same records.
			cnpj = RalsaZo.Library.Text.GetNumericCharacters(cnpj);
			return new BrabedorDataAccess(installAttributes, logger).GetFocusCompanyData(cnpj, startDate);
		}

		public CompanyDataDetails GetFocusCompanyDataDetails(string cnpj, DateTime? startDate = null)
		{
			// Same digit reduction as GetFocusCompanyData.
			cnpj = RalsaZo.Library.Text.GetNumericCharacters(cnpj);
			return new BrabedorDataAccess(installAttributes, logger).GetFocusCompanyDataDetails(cnpj, startDate);
		}

		public RalsaZo.Models.Common.PagedList<CompanyDataGPL> GetFocusPagedData(DateTime? startDate = null, int page = 1, int pageSize = 100)
		{
			// Defaults to the first page with 100 items when no page values are given.
			return new BrabedorDataAccess(installAttributes, logger).GetFocusPagedData(startDate, page, pageSize);
		}

		public BrabedorRightPriceResponse BrabedorRightPrice(string EAN, string UF)
		{
			// Direct pass-through; EAN and UF reach the data access unchanged.
			return new BrabedorDataAccess(installAttributes, logger).BrabedorRightPrice(EAN, UF);
		}
		public void CosmosWebhook(string payload)
		{
			// Rejects empty payloads before parsing; a payload that deserializes to null is
			// rejected next, and only a parsed ticket goes to the API client's Webhook.
			if (string.IsNullOrEmpty(payload))
			{
				throw new Exception("Empty payload");
			}
			RalsaZo.Business.Partners.Brabedor.BrabedorComosApiClient.TicketInfo payload_parsed = JsonHelper.Deserialize<RalsaZo.Business.Partners.Brabedor.BrabedorComosApiClient.TicketInfo>(payload);
			if (payload_parsed == null)
			{
				throw new Exception("Invalid payload");
			}
			new RalsaZo.Business.Partners.Brabedor.BrabedorComosApiClient(logger).Webhook(payload_parsed);
		}
	}
}
