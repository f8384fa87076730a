using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank
{
    /// <summary>
    /// Classe que define o objeto boleto.
    /// </summary>
    public class BankSlip
    {
        /// <summary>
        /// Lista de demonstrativos do boleto
        /// </summary>
        public List<string> Demonstrativos { get; set; }

        /// <summary>
        /// Carteira
        /// </summary>
        public string Carteira { get; set; }

        /// <summary>
        /// Categoria de Carteira da Caxa
        /// </summary>
        public int? Categoria { get; set; }

        /// <summary>
        /// Nosso número
        /// </summary>
        public string NossoNumero { get; set; }

        /// <summary>
        /// Dígito do nosso número
        /// </summary>
        public string DigitoNossoNumero { get; set; }

        /// <summary>
        /// Data de vencimento
        /// </summary>
        public DateTime? DataVencimento { get; set; }

        /// <summary>
        /// Data do documento
        /// </summary>
        public DateTime? DataDocumento { get; set; }

        /// <summary>
        /// Data de processamento
        /// </summary>
        public DateTime? DataProcessamento { get; set; }

        /// <summary>
        /// Número do documento
        /// </summary>
        public string NumeroDocumento { get; set; }

        /// <summary>
        /// Valor do boleto
        /// </summary>
        public decimal? ValorBoleto { get; set; }

        /// <summary>
        /// Valor cobrado do boleto
        /// </summary>
        public decimal? ValorCobrado { get; set; }

        /// <summary>
        /// Lista de instruções do boleto
        /// </summary>
        public List<string> Instrucoes { get; set; }

        /// <summary>
        /// Local de pagamento
        /// </summary>
        public string LocalPagamento { get; set; }

        /// <summary>
        /// Informação de que o boleto foi aceito
        /// </summary>
        public string Aceite { get; set; }

        /// <summary>
        /// Espécie do documento do boleto
        /// </summary>
        public string Especie { get; set; }

        /// <summary>
        /// Informações de tipo da espécie do documento do boleto
        /// </summary>
        public BankSlipTypeInfo EspecieDocumento { get; set; }

        /// <summary>
        /// Informações de cedente
        /// </summary>
        public BankSlipTransferor Cedente { get; set; }

        /// <summary>
        /// Código de barras do boleto
        /// </summary>
        public BankSlipBarcode CodigoBarra { get; set; }

        /// <summary>
        /// Informações do banco
        /// </summary>
        public BankSlipBankInfo Banco { get; set; }

        /// <summary>
        /// Lista de produtos
        /// </summary>
        public List<BankSlipProduct> Produtos { get; set; }

        /// <summary>
        /// Valor do primeiro desconto
        /// </summary>
        public decimal? ValorDesconto { get; set; }

        /// <summary>
        /// Valor do Segundo desconto
        /// </summary>
        public decimal? ValorDesconto2 { get; set; }

        /// <summary>
        /// Valor do terceiro desconto
        /// </summary>
        public decimal? ValorDesconto3 { get; set; }

        /// <summary>
        /// Informações do sacado
        /// </summary>
        public BankSlipDrawee Drawee { get; set; }

        /// <summary>
        /// Valor percentual dos juros
        /// </summary>
        public decimal? PercJurosMora { get; set; }

        /// <summary>
        /// Valor dos juros
        /// </summary>
        public decimal? JurosMora { get; set; }

        /// <summary>
        /// Modo mensal do juros
        /// </summary>
        public bool? ModoJurosMensal { get; set; }

        /// <summary>
        /// Informação de juros permanente
        /// </summary>
        public bool? JurosPermanente { get; set; }

        /// <summary>
        /// Valor do IOF
        /// </summary>
        public decimal? IOF { get; set; }

        /// <summary>
        /// Valor de redução de credito
        /// </summary>
        public decimal? RebateValue { get; set; }

        /// <summary>
        /// Valor percentual da multa
        /// </summary>
        public decimal? PercMulta { get; set; }

        /// <summary>
        /// Valor da multa
        /// </summary>
        public decimal? ValorMulta { get; set; }

        /// <summary>
        /// Data da cobrança dos juros
        /// </summary>
        public DateTime? DataJurosMora { get; set; }

        /// <summary>
        /// Data da multa
        /// </summary>
        public DateTime? DataMulta { get; set; }

        /// <summary>
        /// Data do desconto
        /// </summary>
        public DateTime? DataDesconto { get; set; }

        /// <summary>
        /// Data do segundo desconto
        /// </summary>
        public DateTime? DataDesconto2 { get; set; }

        /// <summary>
        /// Data do terçeiro desconto 
        /// </summary>
        public DateTime? DataDesconto3 { get; set; }

        /// <summary>
        /// Número do documento (Mesmo do NumeroDocumento)
        /// </summary>
        public string DocumentNumber { get; set; }

        /// <summary>
        /// Nome da moeda
        /// </summary>
        public int? Moeda { get; set; }

        /// <summary>
        /// Quantidade da moeda
        /// </summary>
        public int? QuantidadeMoeda { get; set; }

        /// <summary>
        /// Uso do banco
        /// </summary>
        public string UsoBanco { get; set; }

        /// <summary>
        /// Pagamento divergente
        /// </summary>
        public int? DivergentPaymentType { get; set; }

        /// <summary>
        /// Pagamentos mínimos conforme chave
        /// </summary>
        public decimal? MinPaymentValue { get; set; }

        /// <summary>
        /// Pagamentos máximos conforme chave
        /// </summary>
        public decimal? MaxPaymentValue { get; set; }
    }

    /// <summary>
    /// Classe que define a espécie do boleto.
    /// </summary>
    public class BankSlipTypeInfo
    {
        /// <summary>
        /// Instituição financeira do boleto
        /// </summary>
        public BankSlipBankInfo Banco { get; set; }

        /// <summary>
        /// Código da espécie do boleto
        /// </summary>
        public string Codigo { get; set; }

        /// <summary>
        /// Sigla da espécie do boleto
        /// </summary>
        public string Sigla { get; set; }

        /// <summary>
        /// Nome da espécie do boleto
        /// </summary>
        public string Especie { get; set; }
    }

    /// <summary>
    /// Classe que define o objeto Informações do Banco.
    /// </summary>
    public class BankSlipBankInfo
    {
        /// <summary>
        /// Identificador se é necessário o cabeçalho customizado
        /// </summary>
        public int IsCustomHeaderNeeded { get; set; }

        /// <summary>
        /// Código do banco
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// Dígito do banco
        /// </summary>
        public string Digit { get; set; }

        /// <summary>
        /// Nome do banco
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Diretório do banco
        /// </summary>
        public string Drawer { get; set; }

        /// <summary>
        /// Chave de aceite da ASBACE
        /// </summary>
        public string ChaveASBACE { get; set; }
    }

    /// <summary>
    /// Classe que define o objeto Cedente do boleto.
    /// </summary>
    public class BankSlipTransferor
    {
        /// <summary>
        /// Conta do cedente
        /// </summary>
        public string AccountToFile { get; set; }

        /// <summary>
        /// Suplemento do cedente
        /// </summary>
        public string AccountSupplement { get; set; }

        /// <summary>
        /// Código do cedente
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Dígito do cedente
        /// </summary>
        public string DigitoCedente { get; set; }

        /// <summary>
        /// Número do CPF/CNPJ do cedente
        /// </summary>
        public string TaxNumber { get; set; }

        /// <summary>
        /// Número do CPF/CNPJ do próprio cedente
        /// </summary>
        public string ContributorTaxNumber { get; set; }

        /// <summary>
        /// Nome do cedente
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Objeto informações de banco
        /// </summary>
        public BankSlipAccountInfo BankAccount { get; set; }

        /// <summary>
        /// Convenio
        /// </summary>
        public int Convenio { get; set; }

        /// <summary>
        /// Sequência
        /// </summary>
        public int NumeroSequencial { get; set; }

        /// <summary>
        /// Número do borderô
        /// </summary>
        public int NumeroBordero { get; set; }

        /// <summary>
        /// Carteira do cedente
        /// </summary>
        public string Carteira { get; set; }

        /// <summary>
        /// Endereço do cedente
        /// </summary>
        public string Endereco { get; set; }

        /// <summary>
        /// Instruções para o cedente
        /// </summary>
        public string Instrucoes { get; set; }

        /// <summary>
        /// Parãmetros adicionais de convenio
        /// </summary>
        public string AgreementParameters { get; set; }

        /// <summary>
        /// Nome completo da empresa do cedente
        /// </summary>
        public string FullName { get; set; }
    }

    /// <summary>
    /// Classe que define o objeto Informações da conta do cedente do boleto.
    /// </summary>
    public class BankSlipAccountInfo
    {
        /// <summary>
        /// Banco da conta
        /// </summary>
        public string Bank { get; set; }

        /// <summary>
        /// Nome do Banco
        /// </summary>
        public string BankName { get; set; }

        /// <summary>
        /// Agência da conta
        /// </summary>
        public string Branch { get; set; }

        /// <summary>
        /// Dígito da agência da conta
        /// </summary>
        public string DigitBranch { get; set; }

        /// <summary>
        /// Número da conta
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// Dígito da conta
        /// </summary>
        public string DigitAccount { get; set; }
    }

    /// <summary>
    /// Classe que define o objeto Código de barras do boleto.
    /// </summary>
    public class BankSlipBarcode
    {
        /// <summary>
        /// Código
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Imagem do código
        /// </summary>
        public string Image { get; set; }

        /// <summary>
        /// Linha tipada
        /// </summary>
        public string TypefulLine { get; set; }

        /// <summary>
        /// Chave
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Código do banco
        /// </summary>
        public string BankCode { get; set; }

        /// <summary>
        /// Código de moeda
        /// </summary>
        public int Currency { get; set; }

        /// <summary>
        /// Campo complementar
        /// </summary>
        public string FreeField { get; set; }

        /// <summary>
        /// Fator do vencimento
        /// </summary>
        public int DueFactor { get; set; }

        /// <summary>
        /// Valor do documento
        /// </summary>
        public string DocumentValue { get; set; }
    }

    /// <summary>
    /// Classe que define o objeto BankSlipDrawee do boleto.
    /// </summary>
    public class BankSlipDrawee
    {
        /// <summary>
        /// Objeto do endereço do sacado
        /// </summary>
        public BankSlipAddress Address { get; set; }

        /// <summary>
        /// Lista de informações do sacado
        /// </summary>
        public List<string> DraweeInformations { get; set; }

        /// <summary>
        /// Número do CPF/CNPJ do sacado
        /// </summary>
        public string TaxNumber { get; set; }

        /// <summary>
        /// Nome do sacado
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Instrução
        /// </summary>
        public string Instructions { get; set; }

        /// <summary>
        /// Conta
        /// </summary>
        public string BankAccount { get; set; }
    }

    /// <summary>
    /// Classe que define o objeto Informações do produto do boleto.
    /// </summary>
    public class BankSlipProduct
    {
        /// <summary>
        /// Banco
        /// </summary>
        public string Bank { get; set; }

        /// <summary>
        /// Nome do banco
        /// </summary>
        public string BankName { get; set; }

        /// <summary>
        /// Agência do produto
        /// </summary>
        public string Branch { get; set; }

        /// <summary>
        /// Dígito da agência do produto
        /// </summary>
        public string DigitBranch { get; set; }

        /// <summary>
        /// Número da conta do produto
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// Dígito da conta do produto
        /// </summary>
        public string DigitAccount { get; set; }
    }
}
