using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.InvoiceIssuer.Utility.Validation;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Models.ViewModel;
using Newtonsoft.Json;
using RalsaZo.InvoiceIssuer.Exceptions;
using RalsaZo.Models.Fiscal;

namespace RalsaZo.InvoiceIssuer.Models.Configuration
{
    /// <summary>
    /// Classe que representa um Provider: São Paulo, Sefo Manaus, BH Bohu, Campo Grande etc.
    /// </summary>
    public class Provider
    {
        /// <summary>
        /// Nome do provider: SaoPaulo, BHISS, etc.
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Modelo do provider: NFe, NFSe, NFCe, etc.
        /// </summary>
        public string model { get; set; }

        /// <summary>
        /// Localidade deste provider
        /// </summary>
        public Location location { get; set; }

        /// <summary>
        /// Objeto com as url de homologação, produção e as suas configurações
        /// </summary>
        public Webservice webservice { get; set; }

        /// <summary>
        /// Versão da invoice
        /// </summary>
        public double version { get; set; }

        /// <summary>
        /// Indica se o provider está disponível
        /// </summary>
        public bool active { get; set; }

        /// <summary>
        /// Candidate templates by type; setDanfeTemplate copies the chosen one into danfe.
        /// </summary>
        public List<DanfeTemplate> danfeTemplateList { get; set; }
        public string danfe { get; set; }

        /// <summary>
        /// Flag de emissão do documento síncrono e assíncrono
        /// <para>0 - assíncrono</para>
        /// <para>1 - síncrono</para>
        /// <para>-1 ou null - sncrono e assíncrono, depende da configuração de ambiente</para>
        /// </summary>
        public int? emissionType { get; set; }

        /// <summary>
        /// Indica se o provider necessita de token de usuario na montagem do XML (NFS-e)
        /// </summary>
        public bool requireUserToken { get; set; }

        /// <summary>
        /// Nomes dos providers e os respectivos códigos IBGE das cidades que os utilizam
        /// </summary>
        public List<NfseProvider> nfseProviders { get; set; }

        /// <summary>
        /// Configuração do environment (dehomologação ou produção) do método caso específico
        /// </summary>
        public Environment config { get; set; }

        /// <summary>
        /// Configura o Provider: abre o arquivo .json correto em modo de leitura, deserializa e popula o objeto Config
        /// Requisitado o nome do provider e o ambiente (Production ou Homologation)
        /// </summary>
        /// <param name="environment">Environment (Homologation or Production</param>
        /// <param name="method">Método para emissão da invoice</param>
        public async Task SetEnvironmentAsync(EnumEnvironment environment, EnumMethodRequest method)
        {
            // The file is looked up by provider name under SoapClient/config next to the
            // executable, so name must match the JSON file name exactly.
            string path = $@"{IOTools.GetExecutableFolderPath()}/SoapClient/config/{this.name}.json";

            if (!File.Exists(path))
            {
                // A missing file fails immediately, before the environment is validated.
                throw new InvalidOperationException("Erro no método setEnvironment -- Arquivo não encontrado -- " + path);
            }

            using (StreamReader file = File.OpenText(path))
            {
                // Each call rereads and replaces webservice, so edits to the file take effect on
                // the next call.
                this.webservice = JsonConvert.DeserializeObject<Webservice>(await file.ReadToEndAsync());
            }

            //Checa se é produção ou homologação
            AssertionConcern.AssertRequestTrue(Enum.IsDefined(typeof(EnumEnvironment), environment), "Ambiente inválido, favor especificar 1 para produção ou 2 para homologação");

            if (environment == EnumEnvironment.Production)
            {
                // Entries are matched by the enum name of the method; if several match, the first
                // in the JSON wins.
                this.config = webservice.production.Where(x => x.method == method.ToString()).FirstOrDefault();
            }
            else
            {
                this.config = webservice.homologation.Where(x => x.method == method.ToString()).FirstOrDefault();
            }

            // Verifica se obteve os dados de configuração do provider escolhido
            if (config == null)
            {
                // A method that is absent from the chosen environment list is reported as
                // unsupported rather than returned as null.
                throw new ProviderNotSupportedException($"Provider indisponível: o provedor {this.name} não oferece o método {method} no ambiente informado.");
            }
        }

        /// <summary>
        /// Consome o Json do provider para criar o DanfeTemplate da invoice caso se aplique ao mesmo 
        /// </summary>
        /// <param name="templateType">Identifica qual template será usado para gerar o DANFE da Invoice</param>
        public void setDanfeTemplate(TemplateTypeEnum templateType)
        {
            //Caso o projeto do provider não possua o json que indica quais templates são compatíveis
            if(danfeTemplateList == null || !danfeTemplateList.Any())
            {
                // With no template list, danfe keeps whatever value it already had.
                return;
            }

            var danfeTemplate = danfeTemplateList.FirstOrDefault(x => x.templateType == templateType);
            // If no template of the requested type exists, danfe is left unchanged, with no error.
            if (danfeTemplate != null)
            {
                //Recebe o template correto para gerar
                this.danfe = danfeTemplate.template;
            }
        }
    }
}
