/*
 * Carries one HTTP reply from the partner API: status code, content type, declared charset, raw
 * bytes and body text, elapsed milliseconds and a session-renewed flag.
 */
namespace RalsaZo.Business.Partners.BradescoSeguros;

public class BradescoSegurosResposta
{
    public int StatusCode { get; set; }
    public string? ContentType { get; set; }

    // Encoding declarado pelo Bradesco no Content-Type.
    public string? CharsetDeclarado { get; set; }
    public byte[] Bytes { get; set; }
    public string Corpo { get; set; }
    public long LatenciaMs { get; set; }
    public bool SessaoRenovada { get; set; }
}
