namespace RalsaZo.Business
{
    public partial class PdvTableStructureBusiness
    {
        /// <summary>
        /// Names of the "Prototype" tables that ListTableStructure describes; each table is named
        /// after its member.
        /// </summary>
        public enum TablesEnum
        {
            Pdv,
            Address,
            TransactionNature,
            TransactionNatureTaxCfop,
            TransactionNatureTaxCfopItem,
            TaxCalculation,
            Country,
            State,
            City,
            User,
            Client,
            ClientAddress,
            ItemCategory,
            ItemBrand,
            ItemGrid,
            Item,
            Tag,
            ItemTag,
            ItemTagColor,
            ItemCombo,
            AdditionalItemTag,
            CombinedItemTag,
            ButtonGroup,
            Button,
            ButtonItemCombo,
            ButtonComboItem,
            ButtonGroupItem,
            ButtonItem,
            ButtonItemColor,
            BartabQuick,
            BartabQuickPrint,
            Register,
            Consumption,
            BartabQuickConsumptionPrint,
            PaymentType,
            PaymentMethod,
            Payment,
            RegisterPayment,
            OperationPDV,
            Operation,
            OperationItem,
            Cest,
            Ncm,
            TaxCfop,
            ClientDeliveryman,
            ClientDeliveryType,
            ClientDelivery,
            CombineReason,
            OperationItemReason,
            ConsumptionReason,
            Promotion,
            Category,
            Subcategory
        }
    }
}
