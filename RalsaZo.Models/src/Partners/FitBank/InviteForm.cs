/*
 * Gathers an invite application: tax number, name, address, legal responsible, four InviteDocument
 * slots, a terms flag and the list of document types required.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank
{
    public class InviteForm
    {
        public string TaxNumber { get; set; }
        public string Name { get; set; }
        public Address Address { get; set; }
        public LegalResponsible Responsible { get; set; }
        /// <summary>
        /// TypePersonalDocument is a plain int, not DocumentTypeEnum, so no enum range applies to
        /// it.
        /// </summary>
        public int TypePersonalDocument { get; set; }
        public InviteDocument PersonalDocumentFront { get; set; }
        public InviteDocument PersonalDocumentBack { get; set; }
        public InviteDocument SocialContract { get; set; }
        public InviteDocument AddressProof { get; set; }
        public string LegalNature { get; set; }
        public bool Terms { get; set; }

        /// <summary>
        /// XmlSerializer writes RequiredDocuments as one wrapping element with a child per
        /// DocumentTypeEnum value; other serializers ignore these attributes.
        /// </summary>
        [System.Xml.Serialization.XmlArray, System.Xml.Serialization.XmlArrayItem(typeof(DocumentTypeEnum))]
        public List<DocumentTypeEnum> RequiredDocuments { get; set; }
        public bool HasValidCertificate { get; set; }
        public string Signature { get; set; }
        public bool PubliclyExposedPerson { get; set; }
    }
}
