/*
 * Holds a user's identity and contact data: ID, full name, CPF and CNPJ strings, a separate person
 * name, phone, email, a hash string and an optional birthday.
 */
using System;

namespace RalsaZo.Models.UpStore
{
    public class UpStoreUser
    {
        #region Properties
        public int UserID { get; set; }
        public string FullName { get; set; }
        public string CPF { get; set; }
        public string CNPJ { get; set; }
        public string FullNamePerson { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string Hash { get; set; }
        public DateTime? BirthDay { get; set; }
        public UpStoreUser()
        { }
        #endregion
    }
}
