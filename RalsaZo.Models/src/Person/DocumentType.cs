namespace RalsaZo.Models.Person
{
    /// <summary>
    /// A document category; IsPreDefined separates built-in types from user-created ones.
    /// </summary>
    public class DocumentType
    {
        /// <summary>
        /// DocumentTypeID of the CNPJ (a guess, after the CPF's 1).
        /// </summary>
        public const int CNPJ = 2;

        public int DocumentTypeID { get; set; }
        public string Name { get; set; }
        public bool IsPreDefined { get; set; }
    }
}
