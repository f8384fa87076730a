namespace RalsaZo.Models.Person
{
    /// <summary>
    /// A document category; IsPreDefined separates built-in types from user-created ones.
    /// </summary>
    public class DocumentType
    {
        public int DocumentTypeID { get; set; }
        public string Name { get; set; }
        public bool IsPreDefined { get; set; }
    }
}
