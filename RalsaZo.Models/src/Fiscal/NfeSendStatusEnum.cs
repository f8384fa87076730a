/*
 * Invoice send states with scattered explicit values: 58 to 65, 161, 183 to 186, 110, 205 and 301
 * to 303. Values 58 to 65, 161, 183 and 184 match SendStatusEnum, but 185 is CartaCorrecaoResposta
 * here and CARTA_CORRECAO_EMITIDA there.
 */
namespace RalsaZo.Models.Fiscal
{
    public enum NfeSendStatusEnum
    {
        ProntaParaEnvio = 58,
        Processando = 59,
        NFcomErros = 60,
        Emitida = 61,
        Cancelada = 62,
        ManifestoEnvio = 63,
        ManifestoComErros = 64,
        ManifestoEmitido = 65,
        Recebida = 161,
        CancelamentoComErros = 183,

        //CC-e
        CartaCorrecaoEnvio = 184,
        CartaCorrecaoResposta = 185,
        CartaCorrecaoErro = 186,

        Denegada = 110,
        DenegadaStatus = 205,
        DenegadaEmitente = 301,
        DenegadaDestinatario = 302,
        DenegadaHabilitado = 303
    }
}
