/*
 * Declares the cdecl entry points of LePeso.dll, whose exported names start with an underscore.
 * `LePeso` wraps the raw pointer call and turns the returned ANSI C string into a managed string.
 */
using System;
using System.Runtime.InteropServices;

namespace RalsaZo.Library.Peripherals.Scales.Urano
{
    public class UranoInterop
    {
        [DllImport("LePeso.dll", EntryPoint = "_LePeso", CallingConvention = CallingConvention.Cdecl)]
        private extern static IntPtr _LePeso();

        [DllImport("LePeso.dll", EntryPoint = "_AbrePortaSerial", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint AbrePortaSerial(string nomePortaSerial);

        [DllImport("LePeso.dll", EntryPoint = "_FechaPortaSerial", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint FechaPortaSerial();

        [DllImport("LePeso.dll", EntryPoint = "_AlteraModoOperacao", CallingConvention = CallingConvention.Cdecl)]
        public static extern void AlteraModoOperacao(uint modoOperacao);

        [DllImport("LePeso.dll", EntryPoint = "_AlteraModeloBalanca", CallingConvention = CallingConvention.Cdecl)]
        public static extern void AlteraModeloBalanca(uint modelo);

        /// <summary>
        /// `PtrToStringAnsi` copies characters up to the first null byte. It returns null when the
        /// driver returns a null pointer, so callers must handle a null result.
        /// </summary>
        public static string LePeso()
        {
            return Marshal.PtrToStringAnsi(_LePeso());
        }
    }
}
