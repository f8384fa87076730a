/*
 * Uppercase invoice send states. NOVA is 0 and the default, a value NfeSendStatusEnum lacks; this
 * enum has no 186, 110, 205 or 301 to 303.
 */
namespace RalsaZo.Models.Fiscal
{
    public enum SendStatusEnum
    {
        NOVA = 0,
        PRONTA_PARA_ENVIO = 58,
        PROCESSANDO = 59,
        NF_COM_ERROS = 60,
        EMITIDA = 61,
        CANCELADA = 62,
        RECEBIDA = 161,
        CANCELAMENTO_COM_ERROS = 183,

        // CC-e
        CARTA_CORRECAO_PRONTA_PARA_ENVIO = 184,
        CARTA_CORRECAO_EMITIDA = 185,

        // Manifestos
        MANIFESTO_ENVIO = 63,
        MANIFESTO_COM_ERROS = 64,
        MANIFESTO_EMITIDO = 65
    }
}
