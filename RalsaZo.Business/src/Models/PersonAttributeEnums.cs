namespace RalsaZo.Models.Person
{
    /// <summary>
    /// Kinds of value a person attribute holds.
    /// </summary>
    public enum TipoAtributoEnum
    {
        Boolean = 1
    }

    /// <summary>
    /// Person attributes the system creates for itself.
    /// </summary>
    public enum AtributoEnum
    {
        EnviarDocumentoParaAssinatura = 1
    }
}
