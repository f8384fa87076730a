using RalsaZo.Library.SAT.Models;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RalsaZo.Library.SAT
{
    /// <summary>
    /// Comunicação com o equipamento SAT-CF-e pela biblioteca do fabricante (SAT.dll, funções da especificação SAT-CF-e)
    /// </summary>
    public class SatBase
    {
        private const string LIBRARY = "SAT.dll";

        [DllImport(LIBRARY, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        private static extern IntPtr EnviarDadosVenda(int numeroSessao, string codigoDeAtivacao, string dadosVenda);

        [DllImport(LIBRARY, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        private static extern IntPtr CancelarUltimaVenda(int numeroSessao, string codigoDeAtivacao, string chave, string dadosCancelamento);

        [DllImport(LIBRARY, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        private static extern IntPtr ConsultarStatusOperacional(int numeroSessao, string codigoDeAtivacao);

        private static readonly Random random = new Random();

        private string ActivationCode { get; set; }

        /// <summary>
        /// Versão do layout do arquivo de dados (versaoDadosEnt)
        /// </summary>
        public string LayoutVersion { get; private set; }

        /// <summary>
        /// CNPJ e IE do contribuinte vinculado ao SAT e CNPJ da software house (configurações "SatIssuerCNPJ", "SatIssuerIE", "SatSoftwareHouseCNPJ")
        /// </summary>
        public string IssuerCNPJ { get; private set; }

        public string IssuerIE { get; private set; }

        public string SoftwareHouseCNPJ { get; private set; }

        /// <summary>
        /// Todas as marcas seguem a especificação SAT-CF-e pela biblioteca SAT.dll instalada pelo fabricante
        /// </summary>
        public static SatBase Create(string activationCode, SatModelEnum model, string version)
        {
            SatBase sat = new SatBase();
            sat.ActivationCode = activationCode;
            sat.LayoutVersion = version;
            sat.IssuerCNPJ = Configuration.GetString("SatIssuerCNPJ");
            sat.IssuerIE = Configuration.GetString("SatIssuerIE");
            sat.SoftwareHouseCNPJ = Configuration.GetString("SatSoftwareHouseCNPJ");
            return sat;
        }

        private SatBase()
        {
        }

        /// <summary>
        /// Envia a venda (XML do CF-e sem assinatura); sucesso quando ErrorCode = 06000
        /// </summary>
        public SatResponse Send(string xml)
        {
            int sessionCode = NewSessionCode();
            return ParseResponse(Marshal.PtrToStringAnsi(EnviarDadosVenda(sessionCode, ActivationCode, xml)), sessionCode);
        }

        /// <summary>
        /// Cancela a última venda (chave com o prefixo "CFe"); sucesso quando ErrorCode = 07000
        /// </summary>
        public SatResponse Cancel(string invoiceKey, string xml)
        {
            int sessionCode = NewSessionCode();
            return ParseResponse(Marshal.PtrToStringAnsi(CancelarUltimaVenda(sessionCode, ActivationCode, invoiceKey, xml)), sessionCode);
        }

        /// <summary>
        /// Retorno de ConsultarStatusOperacional como o equipamento devolve
        /// </summary>
        public string GetStatus()
        {
            return Marshal.PtrToStringAnsi(ConsultarStatusOperacional(NewSessionCode(), ActivationCode));
        }

        private static int NewSessionCode()
        {
            lock (random)
                return random.Next(100000, 999999);
        }

        private static SatResponse ParseResponse(string result, int sessionCode)
        {
            if (string.IsNullOrEmpty(result))
                throw new InvalidOperationException("O SAT não retornou resposta.");

            string[] fields = result.Split('|');
            var response = new SatResponse
            {
                SessionCode = int.TryParse(fields[0], out int returnedSession) ? returnedSession : sessionCode,
                ErrorCode = Field(fields, 1),
                ErrorMessage = Field(fields, 3),
            };

            string cfeBase64 = Field(fields, 6);
            if (!string.IsNullOrEmpty(cfeBase64))
                response.Xml = Encoding.UTF8.GetString(Convert.FromBase64String(cfeBase64));

            string key = Field(fields, 8);
            if (!string.IsNullOrEmpty(key))
            {
                response.InvoiceKey = key.StartsWith("CFe", StringComparison.OrdinalIgnoreCase) ? key.Substring(3) : key;
                response.QRCode = string.Join("|", response.InvoiceKey, Field(fields, 7), Field(fields, 9), Field(fields, 10), Field(fields, 11));
            }

            return response;
        }

        private static string Field(string[] fields, int index)
        {
            return fields.Length > index ? fields[index] : null;
        }
    }
}
