namespace RalsaZo.InvoiceIssuer.Models.Configuration
{
    /// <summary>
    /// Dados de configuração do S3
    /// </summary>
    public class S3Config
    {
        /// <summary>
        /// Local onde irá ser salvo o XML
        /// </summary>
        public S3Places S3Place { get; set; }

        /// <summary>
        /// Nome do bucket para salvar o XML
        /// </summary>
        public string BucketName { get; set; }

        /// <summary>
        /// Url do bucket para salvar o XML
        /// </summary>
        public string BucketUrl { get; set; }

        /// <summary>
        /// Path do servidor para salvar o XML
        /// </summary>
        public string ServerPath { get; set; }

        /// <summary>
        /// Construtor local da classe.
        /// </summary>
        /// <param name="s3Place">Local onde irá ser salvo o XML</param>
        /// <param name="bucketName">Nome do bucket para salvar o XML</param>
        /// <param name="bucketUrl">Url do bucket para salvar o XML</param>
        /// <param name="serverPath">Path do server para salvar o XML</param>
        public S3Config(S3Places s3Place, string bucketName, string bucketUrl, string serverPath)
        {
            // Values are stored as given, with no validation.
            this.S3Place = s3Place;
            this.BucketName = bucketName;
            this.BucketUrl = bucketUrl;
            this.ServerPath = serverPath;
        }
    }
}
