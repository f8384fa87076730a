namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Cardholder data
    /// </summary>
    public class EntityCardHolder
    {
        /// <summary>
        /// ID
        /// </summary>
        public int? id { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Cellphone number
        /// </summary>
        public string phoneCelular { get; set; }

        /// <summary>
        /// Email
        /// </summary>
        public string email { get; set; }

        /// <summary>
        /// Cardholder vat
        /// </summary>
        public string vatNumber { get; set; }

        /// <summary>
        /// <para>NULL/[EMPTY]: Not informed</para>
        /// <para>1: Male</para>
        /// <para>2: Female</para>
        /// <para>0: Other</para>
        /// </summary>
        public int? genderId { get; set; }

        /// <summary>
        /// <para>1: Politically exposed</para>
        /// <para>2: Not informed</para>
        /// </summary>
        public int? politicalExposure { get; set; }

        /// <summary>
        /// Person type
        /// </summary>
        public int? entityTypeId { get; set; }

        /// <summary>
        /// Observations
        /// </summary>
        public string obs { get; set; }

        /// <summary>
        /// Cardholder birthdate
        /// </summary>
        public string birthDate { get; set; }

        /// <summary>
        /// Cardholder GUI
        /// </summary>
        public string idUUID { get; set; }
    }
}
