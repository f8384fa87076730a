namespace RalsaZo.InvoiceIssuer.Models.Configuration
{
    /// <summary>
    /// Classe que repreentar a localidade de um Provider
    /// </summary>
    public class Location
    {
        /// <summary>
        /// Caso seja -1, então este provider tem abrangencia nacional
        /// </summary>
        public int city { get; set; }

        /// <summary>
        /// Caso seja None, então este provider tem abrangencia nacional
        /// </summary>
        public int state { get; set; }
    }
}
