/*
 * A response record with hash, cnpj, date and name fields, the arquivo text, addpipe, and an Erros
 * block that holds an int cd_erro, dh_erro and ds_mensagem.
 */
namespace RalsaZo.Models.Partners.Valrolio
{
	public class FileResponse
    {
        public string ds_hash { get; set; }
        public string cnpj { get; set; }
        public string dt_movimento { get; set; }
        public string dt_arquivo { get; set; }
        public string nm_arquivo { get; set; }
        public string arquivo { get; set; }
        public Erros erros { get; set; }
        public string addpipe { get; set; }
    }

	public class Erros
    {
        public int cd_erro { get; set; }
        public string dh_erro { get; set; }
        public string ds_mensagem { get; set; }
    }
}
