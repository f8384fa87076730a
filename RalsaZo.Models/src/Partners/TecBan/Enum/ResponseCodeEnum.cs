/*
 * Response codes with explicit values in no particular order; TransacaoAutorizada is 0, so an
 * unset field reads as authorized.
 */
namespace RalsaZo.Models.Partners.TecBan.Enum
{
    public enum ResponseCodeEnum
    {
        HashNaoAutorizado = 80,
        TransacaoAutorizada = 0,
        PedidoInvalido = 90,
        TransacaoNãoAutorizada = 93,
        PedidoDuplicado = 26,
        PedidoExpirado = 91
    }
}
