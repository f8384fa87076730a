using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Sicredi.Pix
{
    /// <summary>
    /// Creation time and lifetime of a Pix charge. The charge's end is criacao plus expiracao
    /// seconds.
    /// </summary>
    public class PixCalendar
    {
        /// <summary>
        /// Data de criação da cobrança
        /// </summary>
        public string criacao { get; set; }

        /// <summary>
        /// Tempo de vida da cobrança, especificado em segundos a partir da data de criação.
        /// </summary>
        public int expiracao { get; set; }
    }

    /// <summary>
    /// Debtor data for a charge. Fill cpf for a person or cnpj for a company, as the field comments
    /// state.
    /// </summary>
    public class PixDebitor
    {
        /// <summary>
        /// CPF do cliente.Obrigatório se o campo devedor, quando preenchido, indicar uma pessoa física.
        /// </summary>
        public string cpf { get; set; }

        /// <summary>
        /// CNPJ do cliente.Obrigatório se o campo devedor, quando preenchido, indicar uma pessoa jurídica.
        /// </summary>
        public string cnpj { get; set; }

        /// <summary>
        /// Nome do cliente.
        /// </summary>
        public string nome { get; set; }
    }

    /*
     * Campos adicionais que valorizam a cobrança.
     */
    public class PixValue
    {
        /// <summary>
        /// Valor da transação, possui número de casas decimais sensível ao contexto.
        /// </summary>
        public string original { get; set; }

        /// <summary>
        /// Modalidade de alteração da instrução de pagamento.
        /// </summary>
        public int modalidadeAlteracao { get; set; }

    }

    /// <summary>
    /// Free name and value pair shown to the payer. The field comment limits valor to 1 to 140
    /// characters.
    /// </summary>
    public class PixInfoAdditional
    {
        /// <summary>
        /// Nome do campo.
        /// </summary>
        public string nome { get; set; }

        /// <summary>
        /// Dados do campo, String com entre 1 e 140 caracteres.
        /// </summary>
        public string valor { get; set; }
    }

    /// <summary>
    /// Payer data as reported back for a settled Pix.
    /// </summary>
    public class PixPayer
    {
        /// <summary>
        /// CPF do pagador.
        /// </summary>
        public string cpf { get; set; }

        /// <summary>
        /// CNPJ do pagador.
        /// </summary>
        public string cnpj { get; set; }

        /// <summary>
        /// Nome do pagador.
        /// </summary>
        public string nome { get; set; }

        /// <summary>
        /// Texto livre. Gerado pelo recebedor para o pagador.
        /// </summary>
        public string informacaoPagador { get; set; }
    }

    /*
     * Informações sobre a devolução, caso tenha ocorrido uma.
     */
    public class PixDevolution
    {
        /// <summary>
        /// Id gerado pelo cliente para representar unicamente uma devolução.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Id gerado pelo PSP recebedor para representar a devolução.
        /// </summary>
        public string rtrId { get; set; }
        /// <summary>
        /// Valor da devolução, possui número de casas decimais sensível ao contexto.
        /// </summary>
        public string Valor { get; set; }
    }

    /// <summary>
    /// Request and settlement times of a payment, kept as strings exactly as received.
    /// </summary>
    public class PixTime
    {
        /// <summary>
        /// Horário da solicitação do pagamento
        /// </summary>
        public string solicitacao { get; set; }

        /// <summary>
        /// Horário da liquidação do pagamento
        /// </summary>
        public string liquidacao { get; set; }

        public string Status { get; set; }
    }

    /// <summary>
    /// One received Pix, linked to its charge through txid.
    /// </summary>
    public class Pix
    {
        public string endToEndId { get; set; }
        public string txid { get; set; }
        public PixValue valor { get; set; }

        /// <summary>
        /// Informações sobre o tempo de vida da cobrança
        /// </summary>
        public string Horario { get; set; }
    }

    /// <summary>
    /// Body sent to create a dynamic QR code charge. Property names are the JSON keys, so renaming
    /// one changes the payload.
    /// </summary>
    public class SicrediPixQrCodeDynamicCreatePaymentRequest
    {
        /// <summary>
        /// Calendario de vencimento da solicitacão do pagamento
        /// </summary>
        public PixCalendar calendario { get; set; }
        /// <summary>
        /// Fill only one of cpf or cnpj, according to the debtor type.
        /// </summary>
        public PixDebitor devedor { get; set; }
        public PixValue valor { get; set; }

        /// <summary>
        /// Chave do Pix!
        /// </summary>
        public string chave { get; set; }
        /// <summary>
        /// Free text shown to the payer at payment time.
        /// </summary>
        public string solicitacaoPagador { get; set; }
        public List<PixInfoAdditional> infoAdicionais { get; set; }
    }

    /// <summary>
    /// Adds the charge fields to the shared error fields. A failed call can therefore fill only
    /// status, title and detail.
    /// </summary>
    public class SicrediPixQrCodeDynamicCreatePaymentResponse : SicrediApiBaseResponse
    {
        public PixCalendar calendario { get; set; }
        public string txid { get; set; }
        /// <summary>
        /// Revision number of the charge. The status query sends it back in revisao.
        /// </summary>
        public int revisao { get; set; }
        public string location { get; set; }
        public PixDebitor devedor { get; set; }
        public PixLocation loc { get; set; }
        public PixValue Valor { get; set; }
        public string chave { get; set; }
        public string solicitacaoPagador { get; set; }
        public List<PixInfoAdditional> infoAdicionais { get; set; }

        /*
         * Campos Extras fora da API Original, que retorna o QRCode.
         */
        public string pixCopiaECola { get; set; }
        /// <summary>
        /// Base64 text of the QR code image.
        /// </summary>
        public string QrCodeBase64 { get; set; }
    }
}
