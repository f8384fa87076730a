namespace RalsaZo.Models.Sync
{
    /// <summary>
    /// Interfache que detém propriedades para configurar os indexes da base de dados local da PDV.
    /// </summary>
    public interface IDBIndexParameters
    {
        /// <summary>
        /// Determina se um ou mais atributos do index deve ser único. Por padrão é 'false'. Para setar esta propriedade 
        /// pode-se utilizar os métodos de extensão para IIndexBuilder 'RalsaZoUnique()' e 'RalsaZoUniqueMultiEntry()'.
        /// </summary>
        bool unique { get; }

        /// <summary>
        /// Determina se um ou mais atributos do index é um arranjo de atributos ou não. Por padrão é 'false'. Para setar esta 
        /// propriedade pode-se utilizar os métodos de extensão para IIndexBuilder 'RalsaZoMultiEntry' e 
        /// 'RalsaZoUniqueMultiEntry()'.
        /// </summary>
        bool multiEntry { get; }
    }
}
