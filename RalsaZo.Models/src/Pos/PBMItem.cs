using RalsaZo.Models.Pos.Enums;
using System;


namespace RalsaZo.Models.Pos
{
    /// <summary>
    /// One item of a benefit authorization exchange, including the outcome in Success and Message.
    /// </summary>
    public class PBMItem
    {

        #region *** Constructors ***

        /// <summary>
        /// Parameterless constructor for serializers.
        /// </summary>
        public PBMItem()
        {
        }

        /// <summary>
        /// Prices are ints, not decimals, so the value scale is fixed by the provider format.
        /// PBMType, RejectionDescription and the batch and date fields are not set here.
        /// </summary>
        public PBMItem(
            string pbmAuthID,
            string sku,
            int pbmAmount,
            int maxSalePrice,
            int salePrice,
            string internalCode,
            int discountPercentage,
            int factoryPrice,
            int purchasePrice,
            int retailTransferValue,
            int posAmount,
            int rejectionConde,
            string pbmStartDateTime,
            string posOperatorName,
            string posCouponNumber,
            string pbmProviderCode,
            string complementaryData,
            string packageType,
            bool success = true,
            string message = "")
        {
            // Success and message default to true and empty, so callers building an item that
            // succeeded can leave them out.
            Message = message;
            Success = success;
            SKU = sku;
            InternalCode = internalCode;
            POSAmount = posAmount;
            POSOperatorName = posOperatorName;
            POSCouponNumber = posCouponNumber;
            PBMAuthID = pbmAuthID;
            PBMStartDateTime = pbmStartDateTime;
            PBMAmount = pbmAmount;
            PBMProviderCode = pbmProviderCode;
            MaxSalePrice = maxSalePrice;
            SalePrice = salePrice;
            FactoryPrice = factoryPrice;
            PurchasePrice = purchasePrice;
            RetailTransferValue = retailTransferValue;
            DiscountPercentage = discountPercentage;
            // The parameter name is used as it stands.
            RejectionCode = rejectionConde;
            ComplementaryData = complementaryData;
            PackageType = packageType;
        }

        #endregion

        #region *** Properties ***

        public bool Success { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// SKU LINX
        /// </summary>
        public string SKU { get; set; }

        public string InternalCode { get; set; }

        /// <summary>
        /// Quantidade VENDAS
        /// </summary>
        public int POSAmount { get; set; }

        /// <summary>
        /// Operador VENDAS
        /// </summary>
        public string POSOperatorName { get; set; }

        /// <summary>
        /// Numero do Cupom VENDAS
        /// </summary>
        public string POSCouponNumber { get; set; }

        /// <summary>
        /// Numero Autorizador LINXBENEFICIOS
        /// </summary>
        public string PBMAuthID { get; set; }

        /// <summary>
        /// Set apart from the constructor.
        /// </summary>
        public PBMType PBMType { get; set; }

        /// <summary>
        /// Data/Hora Venda Remota LINXBENEFICIOS -> DD/MM/YYYY hh:mm:ss
        /// </summary>
        public string PBMStartDateTime { get; set; }

        /// <summary>
        /// 7 - Quantidade LINXBENEFICIOS
        /// </summary>
        public int PBMAmount { get; set; }

        /// <summary>
        /// 8 - Codigo Do Provedor LINXBENEFICIOS
        /// </summary>
        public string PBMProviderCode { get; set; }

        /// <summary>
        /// 9 - Valor de Venda(PMC)(Max) LINXBENEFICIOS
        /// </summary>
        public int MaxSalePrice { get; set; }

        /// <summary>
        /// 10 - Valor de Venda(PMC) LINXBENEFICIOS
        /// </summary>
        public int SalePrice { get; set; }

        /// <summary>
        /// 11 - Valor do Laboratorio LINXBENEFICIOS
        /// </summary>
        public int FactoryPrice { get; set; }

        /// <summary>
        /// 12 - Valor da compra LINXBENEFICIOS
        /// </summary>
        public int PurchasePrice { get; set; }

        /// <summary>
        /// 13 - Valor Farmacia(PTF) LINXBENEFICIOS
        /// </summary>
        public int RetailTransferValue { get; set; }

        /// <summary>
        /// 14 - Percentual Desconto LINXBENEFICIOS
        /// </summary>
        public int DiscountPercentage { get; set; }

        /// <summary>
        /// 15 - Codigo de Rejeicao LINXBENEFICIOS
        /// </summary>
        public int RejectionCode { get; set; }

        /// <summary>
        /// 16 - Descricao Rejeicao LINXBENEFICIOS
        /// </summary>
        public string RejectionDescription { get; set; }

        /// <summary>
        /// 18 - Dados Complementares LINXBENEFICIOS
        /// </summary>
        public string ComplementaryData { get; set; }

        /// <summary>
        /// 20 - Tipo de Embalagem LINXBENEFICIOS
        /// </summary>
        public string PackageType { get; set; }

        /// <summary>
        /// 21 - Codigo Fiscal do Produto LINXBENEFICIOS
        /// </summary>
        public string FiscalProductCode { get; set; }

        /// <summary>
        /// 22 - Lote LINXBENEFICIOS
        /// </summary>
        public string Batch { get; set; }

        /// <summary>
        /// 23 - Data Fabricacao LINXBENEFICIOS
        /// </summary>
        public DateTime? ManufactureDate { get; set; }

        /// <summary>
        /// 24 - Data Validade LINXBENEFICIOS
        /// </summary>
        public DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// 25 - PreSaleID LINXBENEFICIOS
        /// </summary>
        public int? PreSaleID { get; set; }

        #endregion

    }
}
