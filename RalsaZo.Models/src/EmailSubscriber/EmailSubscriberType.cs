namespace RalsaZo.Models.EmailSubscriber
{
    /// <summary>
    /// No member is 0 and values skip 2, 16 and 17, so never assume a contiguous range.
    /// </summary>
    public enum EmailSubscriberType
    {
        /// <summary>
        /// Informativo diário (Informativo diário).
        /// </summary>
        Informativo_Diario = 1,

        Teste_Boletim = 3,

        /// <summary>
        /// Informativo diário (Informativo diário).
        /// </summary>
        Informativo_Diario_BACKUP = 4,

        /// <summary>
        /// Boleto Galrator (Cadastro Email Boleto Galrator).
        /// </summary>
        Cadastro_Boleto_Galrator = 5,

        Incentivo_de_Cadastro = 6,
        Comunicado_de_Meta = 7,
        Comunicado_Esgotamento_de_Certificado = 8,
        Voucher_Indicado = 9,
        Voucher_Atingido_1 = 10,
        Voucher_Atingido_5 = 11,
        Voucher_Atingido_15 = 12,
        Continue_o_Registro = 13,
        email_marketing_ganhe_beneficios = 14,
        /// <summary>
        /// The name contains an accented character, so parsing by name needs that exact spelling.
        /// </summary>
        Produto_Indisponível_Ecommerce = 15,
        Contador_Envio_Invoice = 18,
        Convite_Acesso_Brabedor = 19,
        ProductAvailable = 20,
    }
}
