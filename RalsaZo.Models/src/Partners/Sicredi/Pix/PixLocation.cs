namespace RalsaZo.Models.Partners.Sicredi.Pix
{
    /// <summary>
    /// Localização. Obrigatório se o Pix for gerado a partir da localização contida na cobrança, indicado pela presença dela na resposta da criação da cobrança.
    /// </summary>
    public class PixLocation
    {
        /// <summary>
        /// Id da localização que gerou a cobrança
        /// </summary>
        public string id { get; set; }
    }

}
