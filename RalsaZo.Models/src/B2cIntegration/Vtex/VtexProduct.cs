/*
 * Product record with no behaviour: a name, text fields for description, keywords, title and meta
 * tag, and integer ids for department, category, brand and supplier. It also holds visibility and
 * activity flags, a release date and a score. ReleaseDate is a non-nullable DateTime, so when
 * unset it stays at DateTime.MinValue.
 */
using System;
namespace RalsaZo.Models.B2cIntegration.Vtex
{
    public class VtexProduct
    {
        public string Name { get; set; }
        public int DepartmentId { get; set; }
        public int CategoryId { get; set; }
        public int BrandId { get; set; }
        public string LinkId { get; set; }
        public string RefId { get; set; }
        public bool IsVisible { get; set; }
        public string Description { get; set; }
        public string DescriptionShort { get; set; }
        public DateTime ReleaseDate { get; set; }
        public string KeyWords { get; set; }
        public string Title { get; set; }
        public bool IsActive { get; set; }
        public string MetaTagDescription { get; set; }
        public int SupplierId { get; set; }
        public bool ShowWithoutStock { get; set; }
        public int Score { get; set; }
        public string AdWordsRemarketingCode { get; set; }
        public string LomadeeCampaignCode { get; set; }
        public string TaxCode { get; set; }
        public int Id { get; set; }
    }
}
