namespace RalsaZo.Models.Partners
{
    /// <summary>
    /// No member is 0, so the default value names no transaction. Values skip 13 and 14 and 32
    /// through 34, so code must not assume a contiguous range or index arrays by value. Members are
    /// grouped by a provider prefix in their names, but numbers are not ordered by group: 3 sits
    /// between 2 and 4, which share another prefix. Select a provider's transactions by listing
    /// members, not by a numeric range. The last member has no trailing comma, so adding one after
    /// it needs a comma first. Casting an unlisted integer yields an undefined value without error;
    /// check with Enum.IsDefined where the number comes from outside.
    /// </summary>
    public enum PartnerTransactionType
    {
        /// <summary>
        /// Brinks - Recarga de Telefone
        /// </summary>
        Brinks_Phone_Recharge = 1,

        /// <summary>
        /// Brinks - Pagamento de Boleto
        /// </summary>
        Brinks_Billet_Payment = 2,


        /// <summary>
        /// Pedido de compras ponto de energia
        /// </summary>
        InfraCommerce_Purchase_Order = 3,


        /// <summary>
        /// Brinks - Consulta Boleto
        /// </summary>
        Brinks_Billet_Query = 4,


        /// <summary>
        /// Brinks - UP Simples
        /// </summary>
        Brinks_Pre_Registration = 5,


        /// <summary>
        /// Brinks - UP Simples Pessoa Física
        /// </summary>
        Brinks_Natural_Person_Registration = 6,

        /// <summary>
        /// Vivo - Ativação do serviço
        /// </summary>
        Vivo_Create_Installation = 7,

        /// <summary>
        /// Vivo - Cancelamento do serviço
        /// </summary>
        Vivo_Cancel_Installation = 8,

        /// <summary>
        /// Vivo - Inclusão de novo usuario no sistema
        /// </summary>
        Vivo_User_Event = 9,

        /// <summary>
        /// Vivo - Login no sistema
        /// </summary>
        Vivo_Single_Sign_on = 10,

        /// <summary>
        /// GarneRo - Consulta Cliente SuperC
        /// </summary>
        GarneRo_SuperC_GetClient = 11,

        /// <summary>
        /// GarneRo - Cadastro de Cliente SuperC
        /// </summary>
        GarneRo_SuperC_RegisterClient = 12,

        /// <summary>
        /// Lets Bank - Consulta Convite do Aprovação
        /// </summary>
        LetsBank_InviteApproval = 15,

        /// <summary>
        /// Lets Bank - Consulta Dados da Conta
        /// </summary>
        LetsBank_AccountData = 16,

        /// <summary>
        /// Lets Bank - Consulta Beneficiarios da Conta
        /// </summary>
        LetsBank_BeneficiaryData = 17,

        /// <summary>
        /// Lets Bank - Atualizar Boleto
        /// </summary>
        LetsBank_Billet_Update = 18,

        /// <summary>
        /// Lets Bank - Consulta Chave PIX
        /// </summary>
        LetsBank_Transfer_Key_PIX = 19,

        /// <summary>
        /// Lets Bank - Efetuar Transferência para Conta Bancária
        /// </summary>
        LetsBank_Transfer_Banking_Account = 20,

        /// <summary>
        /// Lets Bank - Efetuar Transferência com QR Code Estático PIX
        /// </summary>
        LetsBank_Transfer_Static_QRCode_PIX = 21,

        /// <summary>
        /// Lets Bank - Efetuar Transferência com QR Code Dinâmico PIX
        /// </summary>
        LetsBank_Transfer_Dynamic_QRCode_PIX = 22,

        /// <summary>
        /// Mercado Pago - Pesquisar Dispositivos
        /// </summary>
        MercadoPagoPoint_Get_Device_List = 23,

        /// <summary>
        /// Mercado Pago - Mudar Modo de Operação do Dispositivo
        /// </summary>
        MercadoPagoPoint_Change_Device_Mode = 24,

        /// <summary>
        /// Mercado Pago - Criar Intenção de Pagamento
        /// </summary>
        MercadoPagoPoint_Create_Payment_Intention = 25,

        /// <summary>
        /// Mercado Pago - Cancelar Intenção de Pagamento
        /// </summary>
        MercadoPagoPoint_Cancel_Payment_Intention = 26,

        /// <summary>
        /// Mercado Pago - Pesquisar Intenção de Pagamento
        /// </summary>
        MercadoPagoPoint_Get_Payment_Intention = 27,

        /// <summary>
        /// Mercado Pago - Pesquisar Status da Intenção de Pagamento
        /// </summary>
        MercadoPagoPoint_Get_Payment_Intention_Status = 28,

        /// <summary>
        /// Mercado Pago - Solicitar Extorno de Pagamento
        /// </summary>
        MercadoPagoPoint_Request_Payment_Refund = 29,

        /// <summary>
        /// Mercado Pago - Pesquisar Extorno de Pagamento
        /// </summary>
        MercadoPagoPoint_Get_Payment_Refund = 30,

        /// <summary>
        /// Mercado Pago - Pesquisar Pagamento
        /// </summary>
        MercadoPagoPoint_Get_Payment = 31,

        /// <summary>
        /// Integração Venddor - Efetuar sincronização de pedido de venda
        /// </summary>
        Venddor_Purchase_Order = 35,
        CancelTransaction = 36,
        LetsbankPixDynamicReceive = 37,
        RECEBIDA = 38,
        RecurrenceContract = 39,
        RefundPayment = 40,
        Transaction = 41,
        XmlImported = 42,
    }
}
