/*
 * Name has a private setter, so outside this class it can be changed only through setName.
 */
namespace RalsaZo.Models.Report
{
    public class ReportSalesByPeriodDeliveryPlus
    {
        public int PartnerID { get; set; }
        public int DeliveryTypeID { get; set; }
        public string Name { get; private set; }

        public void setName(string name)
        {
            Name = name;
        }
    }
}
