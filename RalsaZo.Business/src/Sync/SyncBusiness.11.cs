namespace RalsaZo.Business.Sync
{
	public partial class SyncBusiness
	{
	}
}
