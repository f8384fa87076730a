/*
 * Groups one tenant's partner configurations, its user and a marketplace-activity flag into a
 * single account record.
 */
namespace RalsaZo.Models.Partners.DevApi.BusinessModel
{
	public class DevApiAccounts
	{
		/// <summary>
		/// Bling and ContaAzul are not created here, so they stay null until assigned, unlike the
		/// other four configurations and User.
		/// </summary>
		public DevApiAccounts()
		{
			this.MagazineLuiza = new MagazineLuizaConfiguration();
			this.MercadoLivre = new MercadoLivreConfiguration();
			this.B2W = new B2wConfiguration();
			this.ViaVarejo = new ViaVarejoConfiguration();
			this.User = new Person.User();
		}

		public string TenantID { get; set; }
		public MagazineLuizaConfiguration MagazineLuiza { get; set; }
		public MercadoLivreConfiguration MercadoLivre { get; set; }
		public B2wConfiguration B2W { get; set; }
		public ViaVarejoConfiguration ViaVarejo { get; set; }
		public BlingConfiguration Bling { get; set; }
		public ContaAzulConfiguration ContaAzul { get; set; }
		public Person.User User { get; set; }
		public bool HasActiveMarkeplace { get; set; }
	}
}
