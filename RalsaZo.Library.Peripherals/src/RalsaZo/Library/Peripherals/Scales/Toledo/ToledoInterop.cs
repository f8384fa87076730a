/*
 * Declares the P05.DLL entry points used by the Toledo driver. It also turns the byte buffer
 * filled by `PegaPeso` into a string.
 */
using System.Runtime.InteropServices;

namespace RalsaZo.Library.Peripherals.Scales.Toledo
{
    public class ToledoInterop
    {
        [DllImport("P05.DLL")]
        public static extern int AbrePorta(int porta, int velocidade, int dataBits, int paridade);

        [DllImport("P05.DLL")]
        public extern static int FechaPorta();

        [DllImport("P05.DLL")]
        public extern static int PegaPeso(int tipoEscrita, byte[] peso, string diretorio);

        /// <summary>
        /// Maps each byte to the char with the same numeric code, so 0x31 becomes '1'. The output
        /// length always equals the input length.
        /// </summary>
        public static string ListaBytesParaString(byte[] lista)
        {
            char[] listaChar = new char[lista.Length];

            for (int i = 0; i < lista.Length; i++)
            {
                listaChar[i] =
                    (char)lista[i];
            }
            return new string(listaChar);
        }
    }
}
