/*
 * Contract for a record exposing a numeric type code and its rendering as one text line.
 */
namespace RalsaZo.Models.Partners.BoaVista
{
    public interface Registro
    {
        int TipoRegistro { get; }
        string GetAsTextLine();
    }
}
