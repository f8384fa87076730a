using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using System;
using System.Collections.Generic;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.ZenvoVo;
using RalsaZo.Models.Tax;

namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// Classe para InvoiceItem - Prospecto.
    /// </summary>
    public class InvoiceItem
    {
        /// <summary>
        /// Identificador do InvoiceItem.
        /// </summary>        
        public int InvoiceItemID { get; set; }

        /// <summary>
        /// Identificador da NF.
        /// </summary>        
        public int InvoiceID { get; set; }

        /// <summary>
        /// OriginKey do Item usado para indicar o aumento sequencial de cada um, será utilizado no ADM como InvoiceKey            
        /// </summary> 
        public long OriginKey { get; set; }

        /// <summary>
        /// Identificador do Item.
        /// </summary>        
        public int ItemID { get; set; }

        /// <summary>
        /// Identificador da grade do Item.
        /// </summary>        
        public int ItemGridID { get; set; }

        /// <summary>
        /// Identificador do Medida do Item.
        /// </summary>        
        public int? ItemUnitID { get; set; }

        /// <summary>
        /// Nome do Item.
        /// </summary>        
        public string Name { get; set; }

        /// <summary>
        /// Identificador do tipo do item.
        /// </summary> 
        public int? TaxItemTypeID { get; set; }

        /// <summary>
        /// Nome do tipo do item.
        /// </summary>        
        public string TaxItemTypeName { get; set; }

        /// <summary>
        /// Quantidade.
        /// </summary>        
        public double Amount { get; set; }

        /// <summary>
        /// Valor.
        /// </summary>        
        public double Value { get; set; }

        /// <summary>
        /// Total.
        /// </summary>        
        public double Total { get; set; }

        /// <summary>
        /// Desconto.
        /// </summary>        
        public double Discount { get; set; }

        /// <summary>
        /// Valor Quantidade * Preco - Desconto.
        /// </summary>        
        public decimal Subtotal { get; set; }

        /// <summary>
        /// Indica a propriedade de fragmentação.
        /// </summary>
        public bool InFragmentation { get; set; }

        /// <summary>
        /// Valor de fragmentação.
        /// </summary>
        public decimal FragmentationValue { get; set; }

        /// <summary>
        /// Valor de quantidade do item de fragmentação.
        /// </summary>
        public decimal FragmentationQuantity { get; set; }

        /// <summary>
        /// Identificador do NCM.
        /// </summary>        
        public int NcmID { get; set; }

        /// <summary>
        /// Código do NCM.
        /// </summary>        
        public string NcmCode { get; set; }

        /// <summary>
        /// Identificador do CFOP.
        /// </summary>        
        public int? TaxCfopID { get; set; }

        /// <summary>
        /// Código do CFOP.
        /// </summary>        
        public string TaxCfopCode { get; set; }

        /// <summary>
        /// Not filled by the order-line constructor, so it stays null unless set elsewhere.
        /// </summary>
        public double? Shipping { get; set; }

        public double? GeneralTaxes { get; set; }

        public double? Insurance { get; set; }

        /// <summary>
        /// Informa a porcentagem desse desconto
        /// </summary>        
        public decimal DiscountPercentage { get; set; }

        /// <summary>
        /// Informa disponibilidade do aplicação da aplicação do desconto
        /// </summary> 
        public bool ApplyDiscountPercentage { get; set; }

        /// <summary>
        /// The order-line constructor turns a null CST digit into 0.
        /// </summary>
        public int? CstDigit { get; set; }

        /// <summary>
        /// Kept as an int, not a bool. The order-line constructor turns null into 0. Item.IsService
        /// treats any nonzero value as true.
        /// </summary>
        public int? IsService { get; set; }

        public double FederalTax { get; set; }

        public double ImportTax { get; set; }

        public double StateTax { get; set; }

        public double TotalTax { get; set; }

        public double MunicipalTax { get; set; }

        /// <summary>
        /// Exceção do NCM.
        /// </summary>        
        public int NcmExCode { get; set; }

        public int? CestCodeID { get; set; }

        /// <summary>
        /// CEST do Item.
        /// </summary>        
        public string CestCode { get; set; }

        /// <summary>
        /// Sequencial do Item (nItem do XML).
        /// </summary>        
        public int InvoiceItemSequencial { get; set; }

        /// <summary>
        /// Ordem de Compra (OC) (rastreabilidade de compra).
        /// </summary>        
        public string PurchaseOrderNumber { get; set; }

        /// <summary>
        /// Rastreabilidade do item do pedido de compra (nItemPed).
        /// </summary>        
        public int? PurchaseOrderItemNumber { get; set; }

        public int TempID { get; set; }

        /// <summary>
        /// Informações adicionais de interesse do Contribuinte: [dados adicionais do produto.]        
        /// </summary>        
        public Item Item { get; set; }

        /// <summary>
        /// Informações adicionais de interesse do Contribuinte: [medida do produtO.]        
        /// </summary>        
        public ItemUnit ItemUnit { get; set; }

        /// <summary>
        /// Informações adicionais de interesse do Contribuinte: [grade do pedido.]        
        /// </summary>        
        public ItemGrid ItemGrid { get; set; }

        /// <summary>
        /// Lista de impostos do Item
        /// </summary>        
        public List<InvoiceItemTax> InvoiceItemTaxList { get; set; }

        /// <summary>
        /// código interno do produto (prefixo das ambientações)
        /// é uma string obrigatoriamente no formato [CFOPNÚMERO_DE_VENDA]
        /// Ex: CFOP.5000
        /// </summary>
        public string InternalCode { get; set; }

        /// <summary>
        /// código de barras minimo de 8
        /// ex: 07896000173378       
        /// </summary>        
        public string GTIN { get; set; }

        /// <summary>
        /// Conterá a informação se deve indicar modBCST = 3(Lista Positiva), 4(Lista Neutra) ou 5(Lista Negativa)
        /// </summary>
        public bool IsReturnCFOP { get; set; }

        /// <summary>
        /// Conterá a informação se deve indicar modBCST = 3(Lista Positiva)
        /// </summary>
        public bool IsCfopST { get; set; }

        public bool? IsCfopSale { get; set; }

        /// <summary>
        /// Ordem de insert na nota
        /// campo obrigatório para criar ordenação na DANFE
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Indica se há ou não advertencias relacionado ao IPI
        /// </summary>
        public bool HasWarnings { get; set; }

        public Boolean? IsTip { get; set; }

        public Double? IPIDev { get; set; }

        /// <summary>
        /// Enviar quantidade de itens para compor o campo de qtd_itens_ipi_dev
        /// Se o campo qtd_itens_ipi_dev não for enviado assumir como um item
        /// </summary>
        public int QtditemIpiDev { get; set; }

        /// <summary>
        /// Código de Produto ou Serviço de item fiscal, conforme tabela de ST da Secretaria da Fazenda do Estado de Minas Gerais.
        /// Campo para empresas do estado de Minas Gerais.
        /// </summary>
        public int? FiscalProductCode { get; set; }

        /// <summary>
        /// Código de Benefício para Imunidade ou Não Incidência do Imposto.
        /// </summary>
        public string BenefitCode { get; set; }

        /// <summary>
        /// Lista de Informações dos lotes do item.
        /// </summary>
        public List<InvoiceItemBatchInfo> BacthInfo { get; set; }

        /// <summary>
        /// Código ANVISA do produto.
        /// </summary>
        public string AnvisaCode { get; set; }

        /// <summary>
        /// Identificação do motivo de o produto não possuir um código ANVISA.
        /// </summary>
        public string AnvisaExemptionMotive { get; set; }

        /// <summary>
        /// Preço máximo do item.
        /// </summary>
        public decimal? MaxSaleValue { get; set; }

        /// <summary>
        /// Lista de Informações do armamento.
        /// </summary>
        public List<InvoiceItemWeaponInfo> WeaponInfo { get; set; }

        /// <summary>
        /// Identificação do tipo do armamento.
        /// </summary>
        public int? WeaponType { get; set; }

        /// <summary>
        /// Descrição da arma do item.
        /// </summary>
        public string WeaponDescription { get; set; }

        /// <summary>
        /// Código ANP do produto.
        /// </summary>
        public string ANPProductCode { get; set; }

        /// <summary>
        /// Descrição ANP do produto.
        /// </summary>
        public string ANPProductDescription { get; set; }

        /// <summary>
        /// porcentagem do Gás Liquefeito de Petróleo (GLP), derivado do petróleo ou de gás natural (GNn ou GNn)
        /// </summary>
        public double? GLPPercentage { get; set; }

        /// <summary>
        /// Gás Natural Nacional - GNn
        /// </summary>
        public double? NationalNaturalGasPercentage { get; set; }

        /// <summary>
        /// Gás Natural Importado - GNi
        /// </summary>
        public double? ImportedNaturalGasPercentage { get; set; }

        /// <summary>
        /// Valor de partida se o mesmo for maior que 0, caso igual a 0 não gerar a tag cProdANP.vPart
        /// </summary>
        public double? StartingValue { get; set; }

        /// <summary>
        /// Percentual do Biodiesel adicionado ao diesel
        /// </summary>
        public double? BiodieselBlend { get; set; }

        /// <summary>
        /// Origem do Combustível
        /// </summary>
        public List<ItemFuelOrigin> ItemFuelOrigins { get; set; }

        /// <summary>
        /// Código de autorização/registro do CODIF
        /// </summary>
        public string AuthorizationCode { get; set; }

        /// <summary>
        /// Quantidade de combustíveis faturados no CT e deduzido do AIDF com resolução na 9ª casa decimal
        /// </summary>
        public double? QuantityFuelBilled { get; set; }

        /// <summary>
        /// Partida fixa no CT, para mesma (UF) em operações interna ou origem (UF) do prestador em operações interestadual e pode serinformada apenas no registro emitido por refaturamento da origem
        /// </summary>
        public string ConsumptionUF { get; set; }

        /// <summary>
        /// Partida fixa no CT, para mesma (UF) em operações interna ou origem (UF) do prestador em operações interestadual e pode serinformada apenas no registro emitido por refaturamento da origem
        /// </summary>
        public int ConsumptionUFID { get; set; }

        /// <summary>
        /// Informações do veículo.
        /// </summary>
        public InvoiceItemVehicleInfo VehicleInfo { get; set; }

        /// <summary>
        /// Identificador de tipo de veículo.
        /// </summary>        
        public int VehicleTypeID { get; set; }
        /// <summary>
        /// Código fiscal do Tpo do veículo.
        /// </summary>        
        public int VehicleTypeCode { get; set; }

        /// <summary>
        /// Identificador da espécie do veículo.
        /// </summary>        
        public int VehicleSpecieID { get; set; }
        /// <summary>
        /// Código fiscal da espécie do veículo.
        /// </summary>        
        public int VehicleSpecieCode { get; set; }

        /// <summary>
        ///Potência Motor.
        /// </summary>        
        public string EnginePower { get; set; }

        /// <summary>
        /// Capacidade Cilindradas.
        /// </summary>        
        public string CylinderCapacity { get; set; }

        /// <summary>
        /// Peso Líquido.
        /// </summary>        
        public string WeightLiquid { get; set; }

        /// <summary>
        /// Peso Bruto.
        /// </summary>        
        public string WeightGross { get; set; }

        /// <summary>
        /// Cap. Máx. Tração.
        /// </summary>        
        public string MaximumTractionCapacity { get; set; }

        /// <summary>
        /// Dist. Entre Eixos
        /// </summary>        
        public string LengthBetweenAxis { get; set; }

        /// <summary>
        /// Cap. Máx. Lotação.
        /// </summary>        
        public int VehicleMaximumCapacity { get; set; }

        /// <summary>
        /// Precisa. combustível.
        /// </summary>        
        public int VehicleFuellTypeID { get; set; }
        /// <summary>
        /// Código fiscal do combustível.
        /// </summary>        
        public int VehicleFuellCode { get; set; }

        /// <summary>
        /// Lista de Informações dos dados de importação.
        /// </summary>
        public List<InvoiceItemImport> ItemImport { get; set; }


        /// <summary>
        /// Somatório dos tributos (imposto de importação, IOF e despesas aduaneiras) provenientes de comércio exterior, 
        /// a composição dos tributos o sistema irá fazer à parte conforme ficou acordado durante reunião, por isso, 
        /// enviar o somatório dos tributos provenientes do comércio exterior sempre. O cálculo do tributos provenientes 
        /// de comércio exterior é o indicado pela própria UP.
        /// </summary>
        public decimal? ImportCustomsExpenses { get; set; }

        /// <summary>
        /// Somatório dos tributos (imposto de importação, IOF e despesas aduaneiras) provenientes de comércio exterior, 
        /// a composição dos tributos o sistema irá fazer à parte conforme ficou acordado durante reunião, por isso, 
        /// enviar o somatório dos tributos provenientes do comércio exterior sempre. O cálculo do tributos provenientes 
        /// de comércio exterior é o indicado pela própria UP.
        /// </summary>
        public decimal? ImportIOF { get; set; }

        /// <summary>
        /// Altura do item
        /// </summary>
        public decimal? Heigth { get; set; }
        
        /// <summary>
        /// Comprimento do item
        /// </summary>
        public decimal? Length { get; set; }
        
        /// <summary>
        /// Largura do item
        /// </summary>
        public decimal? Width { get; set; }
        public int? WholesaleValue { get; set; }
        public int? WholeSaleValueWithoutDiscount { get; set; }
        public decimal?  WholesaleAmount { get; set; }
        public bool? IsWholesale { get; set; }
        public string ConstructionCode { get; set; } 
        public string ArtCode { get; set; } 
        public string CeiNumber { get; set; } 
        public string RegistrationCode { get; set; }

        /// <summary>
        /// Codigo opcional para informar encapsulamento da NF. Opção ao campo X03 do cte.
        /// X03 tem prioridade.
        /// </summary>
        public string EncapsulationNFCode { get; set; } 

        #region [ CONSTRUTORES ]

        public InvoiceItem()
        {
        }

        /// <summary>
        /// Builds an item from an order line. orderItem and orderItem.Item must not be null,
        /// because orderItem.Item is read directly for stock, fragmentation and composite data.
        /// Shipping, GeneralTaxes, Subtotal and the tax list are not filled here.
        /// </summary>
        public InvoiceItem(OrderItem orderItem)
        {
            Item = new Item();
            ItemUnit = new ItemUnit();
            // Item and ItemUnit are created first so the assignments to their members below have
            // an instance to write to.
            ItemGrid = new ItemGrid();

            //Tipo de item 0-ProdutoNacional 1-Serviço
            IsService = orderItem.IsService ?? 0;
            //Identificador do InvoiceItem.
            InvoiceID = 0;
            //Identificador do Item.
            ItemID = orderItem.ItemID;
            //Identificador do Item.
            ItemGrid = orderItem.ItemGrid;
            //Identificador da grade no Item.
            ItemGridID = orderItem.ItemGridID;

            Insurance = orderItem.Insurance;

            // A null CST digit from the order line is stored as 0.
            CstDigit = orderItem.CstDigit ?? 0;
            //Nome do Item.
            if (orderItem.Name != null)
                Item.Name = orderItem.Name;

            GTIN = orderItem.GTIN;
            //Estoque do item
            Item.InStock = orderItem.Item.InStock;
            // When BarCode is null, Item.BarCode and Item.IsService keep their defaults, and
            // InternalCode falls through to the CFOP value set further down.
            if (orderItem.BarCode != null)
            {
                // The barcode is trimmed and left-padded with zeros to 13 characters, e.g.
                // "789123" gives "0000000789123". Longer codes are not cut. A blank barcode gives
                // thirteen zeros, which is not empty, so the CFOP fallback is not used.
                if (string.IsNullOrEmpty(orderItem.InternalCode))
                    InternalCode = orderItem.BarCode.Trim().PadLeft(13, '0');
                else
                    InternalCode = orderItem.InternalCode;

                Item.BarCode = orderItem.BarCode.Trim();
                // A null IsService counts as 0 (false). Any nonzero value becomes true.
                Item.IsService = Convert.ToBoolean(orderItem.IsService ?? default(int));
            }
            //CEST!
            if (orderItem.Item != null)
            {
                // CEST data is copied only when both the ID and the Cest object are present.
                // Otherwise Item.Cest keeps whatever the new Item holds.
                if (orderItem.Item.CestID.HasValue)
                {
                    if (orderItem.Item.Cest != null)
                    {
                        Item.CestID = orderItem.Item.CestID ?? default(int);
                        Item.Cest = new Cest
                        {
                            CestID = Item.CestID ?? default(int),
                            CestCode = orderItem.Item.Cest.CestCode,
                            Name = orderItem.Item.Cest.Name
                        };
                    }
                }
            }

            //Tipo de item fiscal (mercado interno/externo)
            TaxItemTypeID = orderItem.TaxItemTypeID;


            //Tipo de item fiscal (mercado interno/externo)
            if (orderItem.TaxItemTypeName != null)
                TaxItemTypeName = orderItem.TaxItemTypeName.Trim();

            //Tipo de item padrão
            if (TaxItemTypeID.GetValueOrDefault() == 0)
            {
                // A null or 0 type becomes type 1 with a fixed name. This overrides any name
                // copied from the order line.
                TaxItemTypeID = (int)TaxItemTypeEnum.MercadoriaRevenda;
                TaxItemTypeName = "Mercadoria para revenda";
            }

            //Cest!
            CestCodeID = orderItem.CestID;
            // These item-level CEST fields come straight from the order line. They do not depend
            // on the Item.Cest block above.
            CestCode = orderItem.CestCode;

            //Código do NCM.
            NcmExCode = orderItem.NcmException;

            //Identificador do NCM.
            if (orderItem.NcmID.HasValue)
                NcmID = orderItem.NcmID.Value;

            //Código do NCM.
            if (orderItem.NcmCode != null)
                NcmCode = (orderItem.NcmCode.Trim()).PadLeft(8, '0');

            //Identificador da Medida do Produto.
            ItemUnitID = orderItem.ItemUnitID;

            //Código da medida do produto (pode enviar como "normal" o nome da medida).
            ItemUnit.Code = orderItem.ItemUnitCode;
            // When the order line has no unit ID, ItemUnit.ItemUnitID keeps its default.
            if (orderItem.ItemUnitID.HasValue)
                ItemUnit.ItemUnitID = orderItem.ItemUnitID.Value;

            // Item.ItemUnit is a separate instance. Changing ItemUnit after this point does not
            // change Item.ItemUnit.
            Item.ItemUnit = new ItemUnit
            {
                Code = ItemUnit.Code,
                ItemUnitID = ItemUnit.ItemUnitID
            };

            // Read from orderItem.Item with no null check, unlike the CEST block.
            Item.FragmentationItemUnitID = orderItem.Item.FragmentationItemUnitID;
            Item.FragmentationQuantity = orderItem.Item.FragmentationQuantity;
            Item.ItemCompositeList = orderItem.Item.ItemCompositeList;
            Item.InMoveStockComposite = orderItem.Item.InMoveStockComposite;

            //Quantidade do produto.
            Amount = orderItem.Amount;

            //Valor do produto / serviço.
            Value = Math.Round(orderItem.Value, 2);
            
            //Valor do produto / serviço (quantidade * valor unitario).
            double multiplier = Math.Pow(10, 2);
            // Uses the unrounded orderItem.Value, not the rounded Value. The multiply and divide
            // by 100 cancel out. Convert.ToDecimal keeps about 15 significant digits, which clears
            // binary noise before rounding half away from zero. Example: Amount 3 × Value 1.115
            // gives 3.3449999... as a double, then 3.345 as a decimal, then 3.35.
            var salesTotalValueToFloat = (double)Math.Round(Convert.ToDecimal(orderItem.Amount * orderItem.Value * multiplier / multiplier), 2,
            MidpointRounding.AwayFromZero); // Número arredondado
            // If the parse below fails, this stays 0 and Total becomes 0.
            decimal salesTotalValue = 0;
            // Round-trips through text. ToString and TryParse both use the current culture.
            decimal.TryParse(salesTotalValueToFloat.ToString(), out salesTotalValue);
            // Rounds again to two places, half away from zero. For an already rounded value the
            // result is the same, e.g. 3.35 × 100 = 335, then 3.35. Total is quantity × price
            // only. The discount is not subtracted.
            Total = Math.Round( ((double)salesTotalValue * multiplier), MidpointRounding.AwayFromZero) / multiplier; // Converte o resultado da primeira multiplicação de volta para o número decimal original 

            //Valor o desconto do item.
            Discount = orderItem.Discount;

            // Used when no barcode and no internal code were given. The null-conditional keeps a
            // missing CFOP code from throwing. The CFOP is the order line's, since the constructor
            // does not assign TaxCfopCode.
            if (string.IsNullOrEmpty(InternalCode))
                InternalCode = $"CFOP{orderItem.TaxCfopCode?.Trim()}";

            // Purchase order, IPI return, dimensions and construction fields are copied as given,
            // with no defaults.
            PurchaseOrderNumber = orderItem.PurchaseOrderNumber;
            PurchaseOrderItemNumber = orderItem.PurchaseOrderItemNumber;
            IPIDev = orderItem.IPIDev;
            QtditemIpiDev = orderItem.QtditemIpiDev;
            Heigth = orderItem.Heigth;
            Length = orderItem.Length;
            Width = orderItem.Width;
            ConstructionCode = orderItem.ConstructionCode;
            ArtCode = orderItem.ArtCode;
            CeiNumber = orderItem.CeiNumber;
            RegistrationCode = orderItem.RegistrationCode;
            EncapsulationNFCode = orderItem.EncapsulationNFCode;


        }


        #endregion
    }

}
