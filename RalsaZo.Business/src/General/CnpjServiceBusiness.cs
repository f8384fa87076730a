/*
 * Looks up company registration data for a CNPJ across up to three external providers and turns it
 * into a RegisterLead. GetCnpjData sets the provider order: the Brabedor lookup runs only when
 * sourceId is 93, then CnpJa, then ExatoDigital. Each provider's exceptions are caught so the next
 * provider can run. Each provider method validates the number, calls its service or helper
 * business class, checks the fields it needs and maps the reply into a common CnpjData.
 * FillRegisterLead then merges that CnpjData with a zip-code lookup from LocationBusiness, and the
 * lookup's address fields take precedence. The only shared state is the injected logger, which
 * records failures and is passed to the helper business classes.
 */
using RalsaZo.Business.Location;
using RalsaZo.Business.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using RalsaZo.Models.Location;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.CnpJa;
using RalsaZo.Models.Partners.DirectDigital;
using RalsaZo.Models.Person;
using RalsaZo.Utils;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using static RalsaZo.Models.Partners.DirectDigital.DirectDigitalResult;

namespace RalsaZo.Business.General
{
    using Configuration = RalsaZo.Library.Configuration;

    /// <summary>
    /// Holds no state besides the logger; each call builds its own REST clients and helper business
    /// objects.
    /// </summary>
    public class CnpjServiceBusiness
    {
        /// <summary>
        /// Used for error logging in FillRegisterLead and the HTTP lookups, and handed to
        /// LocationBusiness and BrabedorBusiness.
        /// </summary>
        ILogger logger;
        public CnpjServiceBusiness(ILogger logger)
        {
            this.logger = logger;
        }
        /// <summary>
        /// Busca informações do CNPJ a partir do ERP configurado
        /// </summary>
        /// <param name="cnpj">CNPJ</param>
        /// <param name="fillPartners">Preencher os sócios do CNPJ</param>
        /// <param name="sourceId">1=automático (ERP), 92=cnpja, 93=Brabedor</param>
        /// <returns></returns>
        public CnpjData GetCnpjData(string cnpj, bool fillPartners = false, int sourceId = 1, bool skipFallback = false)
        {
            // adiciona validação de sourceId
            if (sourceId < 1)
            {
                // Zero and negative values become the automatic order. Only 93 changes the path
                // below, so 1, 92 and any other value go straight to CnpJa and then ExatoDigital.
                sourceId = 1;
            }

            // direto do Brabedor
            if (sourceId == 93)
            {
                // Brabedor is tried only when sourceId is 93. Any exception or null result there
                // falls through to CnpJa and then ExatoDigital, so callers cannot tell which
                // provider answered.
                try
                {
                    var data = BrabedorGetCnpjData(cnpj);
                    if (data != null)
                    {
                        return data;
                    }
                }
                catch (Exception)
                {
                }
            }

            // CnpJa is always tried unless Brabedor already returned data. Its exceptions are
            // swallowed so the next provider gets a chance.
            try
            {
                // cnpja
                var data = CnpJaGetCnpjData(cnpj);
                if (data != null)
                {
                    return data;
                }
            }
            catch (Exception)
            {
                // skipFallback is honoured only here: when CnpJa throws, the method returns null
                // without trying ExatoDigital. A null result from CnpJa still falls through.
                if (skipFallback) return null;
            }

            // fillPartners matters only to this provider. It asks ExatoDigital for partner data,
            // which ExatoDigitalGetCnpjData uses to set CpfFromCnpj.
            try
            {
                // exatodigital
                var data = ExatoDigitalGetCnpjData(cnpj, fillPartners);
                if (data != null)
                {
                    return data;
                }
            }
            catch (Exception)
            {
            }

            // Reached when every provider that was tried failed or returned null; FillRegisterLead
            // turns this into a not-found exception.
            return null;
        }
        /// <summary>
        /// Cria uma classe do tipo RegisterLead preenchendo as informações básicas do CNPJ
        /// </summary>
        /// <param name="requestCnpj">CNPJ</param>
        /// <param name="fillPartners">Preencher os sócios do CNPJ</param>
        /// <param name="sourceId">Fonte da consulta</param>
        /// <returns></returns>
        public RegisterLead FillRegisterLead(string requestCnpj, bool fillPartners = false, int sourceId = 1)
        {
            if (string.IsNullOrEmpty(requestCnpj))
            {
                logger.WriteError(null, "FillRegisterLead -- CNPJ não informado", requestCnpj, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(string.Format("Cnpj não informado"));
            }

            // Keeps only the digits after trimming, so a number formatted with dots, slash and
            // hyphen validates the same as the bare digits.
            var cnpj = Text.GetNumericCharacters(requestCnpj.Trim());

            if (!Validation.IsCnpj(cnpj))
            {
                logger.WriteError(null, "FillRegisterLead -- CNPJ inválido", requestCnpj, MethodBase.GetCurrentMethod());
                throw new Exception("Erro ao realizar consulta automática de dados do CNPJ, CNPJ inválido");
            }

            var result = new RegisterLead();

            try
            {
                // skipFallback keeps its default here, so a failed CnpJa lookup always falls back
                // to ExatoDigital for leads.
                var data = GetCnpjData(cnpj, fillPartners, sourceId);

                if (data == null)
                {
                    throw new Exception("Erro ao realizar consulta automática de dados do CNPJ, CNPJ não encontrado");
                }

                result.Cnpj = data.Cnpj;
                // Leads built here always start with UseSimpleTax false, whatever the provider
                // returned.
                result.UseSimpleTax = false;

                if (!string.IsNullOrEmpty(data.Name))
                {
                    result.OfficialName = data.Name;
                }

                // A trade name made only of asterisks, such as "****", is empty after Replace and
                // counts as missing. In that case the official name is copied, which is whatever
                // OfficialName holds when the provider gave no name.
                if (!string.IsNullOrEmpty(data.AlternativeName) && !string.IsNullOrEmpty(data.AlternativeName.Replace("*", "")))
                {
                    result.AlternativeName = data.AlternativeName;
                }
                else
                {
                    result.AlternativeName = result.OfficialName;
                }

                if (!string.IsNullOrEmpty(data.CompanySituation))
                {
                    // Exact, case-sensitive comparison. Active is left untouched when the
                    // situation text is empty.
                    result.Active = data.CompanySituation == "ATIVA";
                }

                if (!string.IsNullOrEmpty(data.AddressZipCode))
                {
                    result.ZipCode = Text.GetNumericCharacters(data.AddressZipCode);

                    // A fake install context with id 0 is used, the same as in the Brabedor lookup.
                    var locationBusiness = new LocationBusiness(InstallAttributes.CreateFake(0), logger);
                    // Looks up the digits-only zip code. The street and quarter below are filled
                    // from the provider only when still empty, so the lookup's address fields win
                    // over the provider's.
                    var locationInfo = locationBusiness.GetZipcodeAddressInfo(result.ZipCode);

                    // Reset to 0 so the check below falls back to the provider's city and state
                    // when the lookup returns nothing or no positive IBGE code.
                    result.CityIbgeCode = 0;

                    if (locationInfo != null && locationInfo.Ibgecode > 0)
                    {
                        result.CityIbgeCode = locationInfo.Ibgecode;
                        result.StateUF = locationInfo.State;
                        result.City = locationInfo.City;
                        result.Quarter = locationInfo.Neighborhood;
                        result.StreetName = locationInfo.Address;
                    }
                }

                // Uses the provider's city and state only when no IBGE code was resolved, so a
                // matched zip code overrides them. On the Brabedor path, this is where its fixed
                // city placeholder can reach the lead.
                if(result.CityIbgeCode == 0)
                {
                    if (!string.IsNullOrEmpty(data.AddressCity))
                    {
                        result.City = data.AddressCity;
                    }
                    if (!string.IsNullOrEmpty(data.AddressState))
                    {
                        result.StateUF = data.AddressState;
                    }
                }

                if (string.IsNullOrEmpty(result.StreetName) && !string.IsNullOrEmpty(data.AddressStreet))
                {
                    result.StreetName = data.AddressStreet;
                }
                if (string.IsNullOrEmpty(result.Quarter) && !string.IsNullOrEmpty(data.AddressQuarter))
                {
                    result.Quarter = data.AddressQuarter;
                }
                if (!string.IsNullOrEmpty(data.AddressNumber))
                {
                    result.StreetNumber = data.AddressNumber;
                }
                if (!string.IsNullOrEmpty(data.AddressComplement))
                {
                    result.AddressComplement = data.AddressComplement;
                }

                if (!string.IsNullOrEmpty(data.Phone))
                {
                    result.Phone = data.Phone;
                }

                // The Brabedor mapping sets no CnaeList, so leads from that path get no CNAEs from
                // this loop.
                if (data.CnaeList != null)
                {
                    foreach (var atividade in data.CnaeList)
                    {
                        var cnae = new RegisterCNAE();
                        // result was just created, so this copies its initial RegisterLeadID.
                        cnae.RegisterLeadID = result.RegisterLeadID;
                        cnae.Code = atividade.Code;
                        cnae.Description = atividade.Description;
                        cnae.IsMain = atividade.IsMain;
                        result.CnaeList.Add(cnae);
                    }
                }

                // Atenção: optamos a usar a data de abertura da empresa em vez da data de registro do CNPJ
                result.Since = data.SinceDate;
            }
            catch (Exception e)
            {
                // Logs every failure inside the try, including the not-found case. The bare throw
                // rethrows the original exception with its stack trace.
                logger.WriteError(e, "Erro ao realizar consulta automática de dados do CNPJ", requestCnpj, MethodBase.GetCurrentMethod());
                throw;
            }

            return result;
        }
        /// <summary>
        /// Formata a data de 2018-10-03T00:00:00 para 2018-10-03
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private DateTime? AdjustDate(string date)
        {
            // Parses only the first ten characters as yyyy-MM-dd in the invariant culture. For
            // example, "2018-10-03T00:00:00" gives 2018-10-03 at midnight. Empty or non-matching
            // text gives null instead of throwing.
            if (!string.IsNullOrEmpty(date) && DateTime.TryParseExact(date.Substring(0,10), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
            {
                return result;
            }

            return null;
        }

        #region ExatoDigital

        /// <summary>
        /// Obtém um retorno do web serivce da ExatoDigital
        /// </summary>
        /// <param name="cnpj">CNPJ</param>
        /// <param name="fillPartners">Preencher os sócios no retorno</param>
        /// <returns></returns>
        DirectDigitalResult ExatoDigitalGet(string cnpj, bool fillPartners = false)
        {
            // Validates the number and strips it to digits itself, so it accepts a formatted
            // number; both checks throw before any HTTP call.
            if (string.IsNullOrEmpty(cnpj))
            {
                throw new InvalidOperationException(string.Format("Cnpj não informado"));
            }

            var numericCnpj = Text.GetNumericCharacters(cnpj.Trim());

            if (!Validation.IsCnpj(numericCnpj))
            {
                throw new Exception("Erro ao realizar consulta automática de dados do CNPJ, CNPJ inválido");
            }

            // Obtém configurações de acesso
            var token = Configuration.GetString("ExatoDigital:Token");
            var host = Configuration.GetString("ExatoDigital:Url");

            // Mount URL
            var fillPartnersParam = fillPartners ? "true" : "false";
            // The token travels in the query string, which is why the catch block masks it before
            // logging. fillPartners becomes the literal true or false sent as
            // consultar_socios_base_dados.
            string urlBase = $"{host}/receita-federal/cnpj?format=json&token={token}&cnpj={numericCnpj}&consultar_socios_base_dados={fillPartnersParam}";

            // Create the request object (the resource, i.e. the method and anything in the path
            // below the host name)
            var jsonResponseReal = string.Empty;

            try
            {
                // The full URL, query included, goes to the client and the request resource is
                // empty, so the call targets urlBase exactly.
                var client = new RestClient(urlBase);

                var request = new RestRequest("");
                request.AddHeader("Accept", "application/json");

                var jsonResponse = client.Execute(request);

                // A failed call throws with the numeric status code, and the catch below wraps it
                // like every other failure.
                if (!jsonResponse.IsSuccessful)
                {
                    throw new InvalidOperationException(string.Format("Consulta retornou um status de erro -- StatusCode: {0}", (int)jsonResponse.StatusCode));
                }

                // Declared before the try so the raw body can be logged if parsing or validation
                // fails. On success it is stored in response.Json.
                jsonResponseReal = jsonResponse.Content;

                var response = JsonHelper.Deserialize<DirectDigitalResult>(jsonResponseReal);
                if(response == null)
                {
                    throw new InvalidOperationException(string.Format("Erro na consulta de CNPJ -- Response = null", (int)jsonResponse.StatusCode));
                }

                // The provider's result code must be a key of DirectDigitalResultTypes. An unknown
                // code becomes a descriptive error here instead of a KeyNotFoundException from the
                // indexer below.
                if (!DirectDigitalResult.DirectDigitalResultTypes.ContainsKey(response.TransactionResultTypeCode))
                {
                    throw new InvalidOperationException(string.Format("TransactionResultTypeCode={0} é inválido", response.TransactionResultTypeCode));
                }

                var resultType = DirectDigitalResult.DirectDigitalResultTypes[response.TransactionResultTypeCode];

                // Known codes flagged as Error throw with both the mapped message and the
                // provider's own message.
                if (resultType.Error)
                {
                    throw new InvalidOperationException(string.Format("Código de erro retornado pela consulta de CNPJ -- {0} {1} - {2}", resultType.ResultTypeCode, resultType.Message, response.Message));
                }

                if(response.Result == null)
                {
                    throw new InvalidOperationException("Erro na consulta de CNPJ -- Response.Result = null");
                }

                // These checks guarantee the fields that ExatoDigitalGetCnpjData reads without
                // null checks, such as CEP, are non-empty on return.
                if (string.IsNullOrEmpty(response.Result.NomeEmpresarial))
                {
                    throw new InvalidOperationException("Erro na consulta de CNPJ -- Nome da empresa inválido");
                }
                if (string.IsNullOrEmpty(response.Result.NumeroInscricao))
                {
                    throw new InvalidOperationException("Erro na consulta de CNPJ -- Numero de inscrição inválido");
                }
                if (string.IsNullOrEmpty(response.Result.AtividadeEconomicaPrincipal))
                {
                    throw new InvalidOperationException("Erro na consulta de CNPJ -- Atividade Economica Principal inválido");
                }
                if (string.IsNullOrEmpty(response.Result.CEP) || string.IsNullOrEmpty(response.Result.UF) || string.IsNullOrEmpty(response.Result.Municipio))
                {
                    throw new InvalidOperationException("Erro na consulta de CNPJ -- Endereço inválido");
                }

                response.Json = jsonResponseReal;

                return response;
            }
            catch (Exception e)
            {
                var mensagem = $"Erro na consulta do CNPJ -- {e.Message}";
                // Replaces the token with *** in the logged URL. The empty check matters because
                // string.Replace throws ArgumentException when the old value is empty.
                var urlLog = string.IsNullOrEmpty(token) ? urlBase : urlBase.Replace(token, "***");

                logger.WriteError(e, mensagem, $"cnpj={cnpj}, url={urlLog}, jsonResponse={jsonResponseReal}", MethodBase.GetCurrentMethod());
                // Every failure, including the validation throws above, leaves as an
                // InvalidOperationException with the original as inner exception.
                throw new InvalidOperationException(mensagem, e);
            }
        }
        /// <summary>
        /// Monta uma lista de CNAEs objeto retornado por uma propriedade do objeto DirectDigitalResult
        /// </summary>
        /// <param name="atividadeEconomicaPrincipal">Atividade principal no formato 4686/90-1-07 - Comércio atacadista de alimentos com comercialização destinada a outros estabelecimentos comerciais</param>
        /// <param name="atividadesEconomicasSecundarias">Lista das atividades secundárias no formato 5612/09-0 - Preparação de leite</param>
        /// <param name="cnpj">CNPJ da empresa para rastreabilidade</param>
        /// <returns></returns>
        List<CnpjDataCNAE> ExatoDigitalAdjustCnae(string atividadeEconomicaPrincipal, List<string> atividadesEconomicasSecundarias, string cnpj)
        {
            // Returns the main activity first, flagged IsMain, then the secondary activities in
            // input order; each entry carries the cnpj passed in.
            string[] arr;
            //Atividade principal está no formato "4686/90-1-07 - Comércio atacadista de alimentos com comercialização destinada a outros estabelecimentos comerciais"
            // Poderia ser usado por mesclar ponto com hifén. Fica mais fácil separar
            var atividades = new List<CnpjDataCNAE>();
            if(!string.IsNullOrEmpty(atividadeEconomicaPrincipal) && atividadeEconomicaPrincipal.Contains(" - "))
            {
                // Splits on " - ". For example, "5612/09-0 - Preparação de leite" gives Code
                // "5612/09-0" and Description "Preparação de leite". Only the first two pieces are
                // used, so text after a second " - " is dropped.
                arr = atividadeEconomicaPrincipal.Split(new string[] { " - " }, StringSplitOptions.None);
                atividades.Add(new CnpjDataCNAE { Code = arr[0].Trim(), Description = arr[1].Trim(), IsMain = true, Cnpj = cnpj});
            }
            if(atividadesEconomicasSecundarias.Count > 0)
            {
                foreach (string cnae in atividadesEconomicasSecundarias)
                {
                    // Vem no formato "5612/09-0 - Preparação de leite"
                    if(!string.IsNullOrEmpty(cnae) && cnae.Contains(" - "))
                    {
                        arr = cnae.Split(new string[] { " - " }, StringSplitOptions.None);
                        // Same split as the main activity, but IsMain is false. Entries without
                        // the separator are skipped.
                        atividades.Add(new CnpjDataCNAE { Code = arr[0].Trim(), Description = arr[1].Trim(), IsMain = false, Cnpj = cnpj });
                    }
                }
            }

            return atividades;
        }
        /// <summary>
        /// Busca informações do CNPJ no serviço ExatoDigital
        /// </summary>
        /// <param name="cnpj"></param>
        /// <param name="fillPartners">Preencher os sócios</param>
        /// <returns></returns>
        CnpjData ExatoDigitalGetCnpjData(string cnpj, bool fillPartners = false)
        {
            // Strips to digits before the empty check, so input with no digits at all is rejected
            // here.
            cnpj = Text.GetNumericCharacters(cnpj);
            if (string.IsNullOrEmpty(cnpj))
            {
                throw new InvalidOperationException("Parâmetro CNPJ não preenchido");
            }

            // ExatoDigitalGet throws on every failure, so the mapping below can rely on Result,
            // CEP, UF and Municipio being set.
            var data = ExatoDigitalGet(cnpj, fillPartners);

            if (data == null)
            {
                return null;
            }

            var consulta = new CnpjData();

            consulta.Cnpj = cnpj;
            consulta.AddressCity = data.Result.Municipio;
            consulta.AddressComplement = data.Result.Complemento;
            consulta.AddressNumber = data.Result.Numero;
            consulta.AddressQuarter = data.Result.BairroDistrito;
            consulta.AddressState = data.Result.UF;
            consulta.AddressStreet = data.Result.Logradouro;
            // Removes dots and hyphens, e.g. "12.345-678" becomes "12345678".
            consulta.AddressZipCode = data.Result.CEP.Replace(".", "").Replace("-", "");
            consulta.AlternativeName = data.Result.NomeFantasia;
            consulta.CompanySituation = data.Result.SituacaoCadastral;
            consulta.Email = data.Result.EnderecoEletronico;
            consulta.IsMainCompany = data.Result.Matriz;
            consulta.Json = data.Json;
            consulta.LegalNature = data.Result.NaturezaJuridica;
            consulta.Name = data.Result.NomeEmpresarial;
            // Prefers PdfUrl and uses OriginalFilesUrl only when PdfUrl is null; an empty PdfUrl
            // is kept.
            if (data.PdfUrl == null)
            {
                consulta.PdfUrl = data.OriginalFilesUrl;
            }
            else
            {
                consulta.PdfUrl = data.PdfUrl;
            }
            
            consulta.Phone = data.Result.Telefone;
            consulta.RegistrationNumber = data.Result.NumeroInscricao;
            consulta.CnaeList = ExatoDigitalAdjustCnae(data.Result.AtividadeEconomicaPrincipal, data.Result.AtividadesEconomicasSecundarias, cnpj);

            consulta.SinceDate = AdjustDate(data.Result.DataAbertura);
            consulta.CompanySituationDate = AdjustDate(data.Result.DataSituacaoCadastral);
            consulta.CompanySituationReason = data.Result.MotivoSituacaoCadastral;

            if(data.Result.SociosBaseDados != null)
            {
                // Preenche o CPF do responsável pelo qualificação tipo 2 = sócio administrador
                if (data.Result.SociosBaseDados.Any(x => x.Tipo == 2 && !string.IsNullOrEmpty(x.Documento)))
                {
                    // Takes the Documento of the first partner with Tipo 2 and a non-empty
                    // document. The Any check guarantees that FirstOrDefault finds an entry, so no
                    // null is dereferenced.
                    consulta.CpfFromCnpj = data.Result.SociosBaseDados.FirstOrDefault(x => x.Tipo == 2 && !string.IsNullOrEmpty(x.Documento)).Documento;
                }
            }            

            return consulta;
        }

        #endregion
        #region CnpJa

        /// <summary>
        /// Obtém um retorno do web serivce da CnpJa
        /// </summary>
        /// <param name="cnpj">CNPJ</param>
        /// <returns></returns>
        CnpjResponse CnpJaGet(string cnpj)
        {
            // Empty or invalid input throws before any HTTP call; GetCnpjData catches this and
            // moves on to ExatoDigital unless skipFallback is set.
            if (string.IsNullOrEmpty(cnpj))
            {
                throw new InvalidOperationException(string.Format("Cnpj não informado"));
            }

            var numericCnpj = Text.GetNumericCharacters(cnpj.Trim());

            if (!Validation.IsCnpj(numericCnpj))
            {
                throw new Exception("Erro ao realizar consulta automática de dados do CNPJ, CNPJ inválido");
            }

            var token = Configuration.GetString("CnpJa:Token");
            var host = Configuration.GetString("CnpJa:Url");

            // strategy=CACHE is a query parameter. The token is sent in a header, not in the URL,
            // so the URL is logged without masking.
            string urlBase = $"{host}/rfb?taxId={cnpj}&strategy=CACHE";

            // The request will be made to the authenticated HTTPS host.
            var jsonResponseReal = string.Empty;

            try
            {
                var client = new RestClient(urlBase);

                // Create the request object (the resource, i.e. the method and anything in the path
                // below the host name)
                var request = new RestRequest("");
                request.AddHeader("Accept", "application/json");
                // The configured token is sent as the whole Authorization value, with no scheme
                // prefix added.
                request.AddHeader("Authorization", token);

                // Make the API request (assumed to be a GET request, as per this example)
                var response = client.Execute<CnpjResponse>(request);

                // Content is captured before the success check so error bodies appear in the log.
                jsonResponseReal = response.Content;

                if (!response.IsSuccessful)
                {
                    throw new InvalidOperationException(string.Format("Consulta retornou um status de erro -- StatusCode: {0}", (int)response.StatusCode));
                }

                // Data holds the body deserialized by RestSharp into CnpjResponse.
                var data = response.Data;

                if (data == null)
                {
                    throw new InvalidOperationException(string.Format("Erro na consulta de CNPJ -- Response = null", (int)response.StatusCode));
                }
                if (string.IsNullOrEmpty(data.name))
                {
                    throw new InvalidOperationException("Erro na consulta de CNPJ -- Nome da empresa inválido");
                }
                if (string.IsNullOrEmpty(data.taxId))
                {
                    throw new InvalidOperationException("Erro na consulta de CNPJ -- Numero de inscrição inválido");
                }
                // The null-conditional access makes a missing mainActivity or address fail these
                // checks instead of throwing NullReferenceException; either way the catch wraps
                // the error.
                if (string.IsNullOrEmpty(data.mainActivity?.text))
                {
                    throw new InvalidOperationException("Erro na consulta de CNPJ -- Atividade Economica Principal inválido");
                }
                if (string.IsNullOrEmpty(data.address?.zip) || string.IsNullOrEmpty(data.address?.state) || string.IsNullOrEmpty(data.address?.city))
                {
                    throw new InvalidOperationException("Erro na consulta de CNPJ -- Endereço inválido");
                }

                return data;
            }
            catch (Exception e)
            {
                var mensagem = $"Erro na consulta do CNPJ -- {e.Message}";

                logger.WriteError(e, mensagem, $"cnpj={cnpj}, url={urlBase}, jsonResponse={jsonResponseReal}", MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(mensagem, e);
            }
        }
        /// <summary>
        /// Monta uma lista de CNAEs a partir das atividades retornadas pela CnpJa
        /// </summary>
        /// <param name="atividadeEconomicaPrincipal">Atividade principal</param>
        /// <param name="atividadesEconomicasSecundarias">Lista das atividades secundárias</param>
        /// <param name="cnpj">CNPJ da empresa para rastreabilidade</param>
        /// <returns></returns>
        List<CnpjDataCNAE> CnpJaAdjustCnae(Activity atividadeEconomicaPrincipal, List<Activity> atividadesEconomicasSecundarias, string cnpj)
        {
            var atividades = new List<CnpjDataCNAE>();

            // atividade principal
            if (!string.IsNullOrEmpty(atividadeEconomicaPrincipal?.text))
            {
                // Code is the string form of the activity id, with no separators added, unlike the
                // ExatoDigital codes, which keep the slash and hyphen.
                atividades.Add(new CnpjDataCNAE { Code = atividadeEconomicaPrincipal.id.ToString(), Description = atividadeEconomicaPrincipal.text.Trim(), IsMain = true, Cnpj = cnpj });
            }
            // atividades secundarias
            if (atividadesEconomicasSecundarias.Any())
            {
                foreach (var cnae in atividadesEconomicasSecundarias)
                {
                    // Null entries and entries with empty text are skipped.
                    if (!string.IsNullOrEmpty(cnae?.text))
                    {
                        atividades.Add(new CnpjDataCNAE { Code = cnae.id.ToString(), Description = cnae.text.Trim(), IsMain = false, Cnpj = cnpj });
                    }
                }
            }

            return atividades;
        }
        /// <summary>
        /// Busca informações do CNPJ no serviço CnpJa
        /// </summary>
        /// <param name="cnpj"></param>
        /// <returns></returns>
        CnpjData CnpJaGetCnpjData(string cnpj)
        {
            // CnpJaGet throws instead of returning null, so this method never returns null; its
            // exceptions reach GetCnpjData.
            var data = CnpJaGet(cnpj);

            var consulta = new CnpjData();

            // Both fields take the provider's taxId rather than the input, so the lead's Cnpj
            // comes from the response.
            consulta.Cnpj = data.taxId;
            consulta.RegistrationNumber = data.taxId;
            // Appends the size acronym to the name: name "X" with acronym "ME" gives "X ME", and a
            // missing acronym gives "X" after Trim.
            consulta.Name = $"{data.name} {data.size?.acronym ?? ""}".Trim();
            consulta.AlternativeName = data.alias;
            consulta.IsMainCompany = data.head;
            consulta.LegalNature = data.nature?.text ?? "";
            consulta.SinceDate = AdjustDate(data.founded);
            consulta.CompanySituation = data.status?.text ?? "";
            consulta.CompanySituationDate = AdjustDate(data.statusDate);
            consulta.CompanySituationReason = string.Empty;

            // Endereço
            consulta.AddressCity = data.address?.city ?? "";
            consulta.AddressComplement = data.address?.details ?? "";
            consulta.AddressNumber = data.address?.number ?? "";
            consulta.AddressQuarter = data.address?.district ?? "";
            consulta.AddressState = data.address?.state ?? "";
            consulta.AddressStreet = data.address?.street ?? "";
            consulta.AddressZipCode = (data.address?.zip ?? "").Replace(".", "").Replace("-", "");

            // Email e telefone
            consulta.Email = data.emails?.FirstOrDefault()?.address ?? "";
            // Joins the area and number of the first phone with no separator: area "11" and number
            // "40000000" give "1140000000". Missing parts become empty.
            consulta.Phone = (data.phones?.FirstOrDefault()?.area ?? "") + (data.phones?.FirstOrDefault()?.number ?? "");

            // CNAEs
            consulta.CnaeList = CnpJaAdjustCnae(data.mainActivity, data.sideActivities, data.taxId);
            // Json is the re-serialized CnpjResponse, not the raw body, so fields not mapped in
            // CnpjResponse are absent.
            consulta.Json = JsonHelper.Serialize(data);

            return consulta;
        }
        #endregion

        #region BRABEDOR

        /// <summary>
        /// Busca informações do CNPJ no serviço da Brabedor (Serasa)
        /// </summary>
        /// <param name="cnpj"></param>
        /// <returns></returns>
        CnpjData BrabedorGetCnpjData(string cnpj)
        {
            if (string.IsNullOrEmpty(cnpj))
            {
                throw new InvalidOperationException(string.Format("Cnpj não informado"));
            }

            var numericCnpj = Text.GetNumericCharacters(cnpj.Trim());

            if (!Validation.IsCnpj(numericCnpj))
            {
                throw new Exception("Erro ao realizar consulta automática de dados do CNPJ, CNPJ inválido");
            }

            // Builds the helper with a fake install context with id 0. The digits-only CNPJ is
            // then passed with PersonEntityTypesEnum.NotRecognized.
            var business = new BrabedorBusiness(InstallAttributes.CreateFake(0), logger);

            var response = business.BrabedorPersonGet(PersonEntityTypesEnum.NotRecognized, numericCnpj);

            if (response == null)
            {
                // A null response returns null so GetCnpjData moves on to CnpJa.
                return null;
            }            

            // Cnpj keeps the caller's string rather than numericCnpj. LegalNature, IsMainCompany
            // and AddressCity are fixed values, and no CNAEs, dates, phone or Json are set.
            // FillRegisterLead replaces the city when the zip lookup resolves an IBGE code.
            return new CnpjData
            {
                Cnpj = cnpj,
                AddressComplement = response.complemento,
                AddressNumber = response.numeroLogradouro,
                AddressQuarter = response.bairro,
                AddressState = response.uf,
                AddressStreet = response.logradouro,
                AddressZipCode = response.cep.Replace(".", "").Replace("-", ""),
                AlternativeName = response.nomeFantasia,
                CompanySituation = response.situacaoCadastral,
                Name = response.razaoSocial,
                LegalNature = "",
                IsMainCompany = true,
                AddressCity = "Não informado"
            };
        }

        #endregion
    }
}
