namespace RalsaZo.Models.Partners.Iti.ItiViewModels
{
    /// <summary>
    /// Flat view of Cashier without JSON mapping, so values are copied field by field.
    /// </summary>
    public class CashierViewModel
    {
        /// <summary>
        /// Codigo do caixa ex. 1
        /// </summary>
        public string CashierId { get; set; }

        /// <summary>
        /// Descrição do Caixa Ex. Caixa Virtual
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Status do Caixa, no caso pode se passar o valor 1 para ativo
        /// ou 0 para inativo.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Código da Loja que está Cadastrada na lista de Lojas. Ex. 10 (O 10 
        /// não é uma regra é apenas para exemplificar o cadastro de uma loja com o
        /// código 10 e que costumamos chamar o CaixaVirtual de Código 10).
        /// </summary>
        public string StoreId { get; set; }

        /// <summary>
        /// vai retornar  Disabled se desativar o caixa, vai retornar Enabled 
        /// se ativar
        /// </summary>
        public string Hash { get; set; }

        /// <summary>
        /// vai retornar o qrcode da loja
        /// </summary>
        public string QrCode { get; set; }
    }
}
