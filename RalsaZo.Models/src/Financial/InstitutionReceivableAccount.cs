/*
 * Institution data keyed by InstitutionAccountID, with a computed InstitutionNumber.
 */
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
    public class InstitutionReceivableAccount
    {
        [Key]
        public int InstitutionAccountID { get; set; }
        public string InstitutionName { get; set; }
        public string OpenFinanceLink { get; set; }
        public bool Active { get; set; }

        /// <summary>
        /// Número da Instituição bancária para cada Adquirente
        /// </summary>
        public int InstitutionNumber =>
            (InstitutionName.ToUpper()) switch
            {
                "REDE" => 1,
                "GETNET" => 2,
                "PAGSEGURO" => 3,
                "CIELO" => 4,
                "MERCADOPAGO" => 5,
                _ => 99
            };
    }
}
