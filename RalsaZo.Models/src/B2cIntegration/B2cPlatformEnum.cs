using Ardalis.SmartEnum;

namespace RalsaZo.Models.B2cIntegration
{
    /// <summary>
    /// Values follow declaration order, from ERP as 0 to Cobasi as 7. Inserting or reordering
    /// members changes the number behind any stored or exchanged value.
    /// </summary>
    public enum B2cPlatformEnum
    {
        /// <summary>
        /// Plataforma criada pela RalsaZo
        /// </summary>
        ERP,
        /// <summary>
        /// Plataforma da empresa Xtech
        /// </summary>
        XtechCommerce,
        /// <summary>
        /// Plataforma da empresa Calindra
        /// </summary>
        Calindra,
        /// <summary>
        /// Plataforma da empresa Loja Integrada
        /// </summary>
        LojaIntegrada,
        /// <summary>
        /// Plataforma da empresa Calindra (Plataforma Antiga - Anterior ao ERP)
        /// </summary>
        CalindraDALVONEX,
        /// <summary>
        /// Plataforma fábrica de e-commerce
        /// </summary>
        OpenCart,
        /// <summary>
        /// Plataforma fábrica de e-commerce
        /// </summary>
        ExtraFarma,
        /// <summary>
        /// Plataforma fábrica de e-commerce
        /// </summary>
        Cobasi,
        Anymarket,
        Intelipost,
        LuckyLine,
        MVP,
        Mage,
        Magento,
        NetSuite,
        Nintendo,
        NuvemShop,
        Omie,
        RalsaZo,
        RalsaZoB2C,
        Rede,
        ReisMagos,
        VTEX,
        VblRosas,
        WooCommerce,
    }
}
