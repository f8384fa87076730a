/*
 * Reads weight from a serial scale through the native P05.DLL functions. `Configure` only stores
 * the digits of the port name in the shared `_currentSerialPort`, so it must run before
 * `ReadWeight`. Each `ReadWeight` opens the port, fills a six-byte buffer via `PegaPeso`, parses
 * it into kilograms and closes the port again, so no port stays open between reads. Native and
 * other failures come back as exceptions with Portuguese messages, with the native HRESULT added
 * when it is an `ExternalException`. `LoadProducts` throws `NotImplementedException`.
 */
using RalsaZo.Library.Peripherals.Models;
using RalsaZo.Library.Peripherals.Models.Responses;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace RalsaZo.Library.Peripherals.Scales.Toledo.POP
{
    public class ToledoSerialScale : BaseScale
    {
        /// <summary>
        /// True only between a successful `AbrePorta` and the next `CloseSerialPort`;
        /// `OpenSerialPort` checks it to close a previous session first.
        /// </summary>
        private bool _serialPortOpened = false;

        public bool IsSerialPortOpened { get => _serialPortOpened; private set => _serialPortOpened = value; }
        public string? CurrentSerialPort { get => this._currentSerialPort; private set => this._currentSerialPort = value; }

        public override void Configure(ScaleConfiguration configuration)
        {
            try
            {
                // Removes every non-digit, so "COM3" becomes "3", which `OpenSerialPort` later
                // turns into the integer 3. A null `SerialPort` makes `Replace` throw
                // `ArgumentNullException`, which is rethrown with the configure message.
                Regex regex = new("[^\\d]");
                this.CurrentSerialPort = regex.Replace(configuration.SerialPort!, "");
            }
            catch (ExternalException ex)
            {
                throw new ExternalException($"Ocorreu um erro na comunicação com a biblioteca LePeso.dll. Favor entrar em contato com o suporte. HRESULT: {ex.ErrorCode}", ex);
            }
            catch (Exception ex)
            {
                throw new Exception($"Não foi possível configurar a balança. Erro: {ex.Message}", ex);
            }
        }

        public override ScaleReadWeightResponse ReadWeight()
        {
            try
            {
                OpenSerialPort(this.CurrentSerialPort);
                // The folder of the running assembly is handed to `PegaPeso` as its directory
                // argument.
                string AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!;
                // The driver fills six bytes; a zero return from PegaPeso means the read failed.
                Byte[] DadosPeso = new Byte[6];
                var readWeight = ToledoInterop.PegaPeso(0, DadosPeso, AppPath);
                if (readWeight == 0)
                {
                    CloseSerialPort();
                    throw new InvalidOperationException("Não foi possível ler o peso da balança");
                }
                var result = ParseReadWeightResponse(DadosPeso);
                CloseSerialPort();
                return result;
            }
            catch (ExternalException ex)
            {
                throw new Exception($"Ocorreu um erro na comunicação com a biblioteca LePeso.dll. Favor entrar em contato com o suporte. HRESULT: {ex.ErrorCode}", ex);
            }
            catch (InvalidOperationException ex)
            {
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                throw new Exception($"Não foi possível ler o peso. Erro: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Turns each byte into the character with the same code, then parses the result with pt-BR
        /// rules, where only digits and a comma decimal separator are accepted. The value is then
        /// divided by 1000: "001250" gives 1250, which becomes 1.25. A string that does not parse,
        /// for example one with a sign, a space or a dot, leaves the weight at 0. Only `Weight` is
        /// set, so both price fields stay 0.
        /// </summary>
        private ScaleReadWeightResponse ParseReadWeightResponse(byte[] DadosPeso) 
        {
            if (DadosPeso.Length != 6)
            {
                throw new ArgumentException("Resposta da balança está em um formato não reconhecido");
            }

            string strWeight = ToledoInterop.ListaBytesParaString(DadosPeso);

            CultureInfo culture = new("pt-BR");

            decimal.TryParse(strWeight, NumberStyles.AllowDecimalPoint, culture, out decimal weight);

            return new ScaleReadWeightResponse
            {
                Weight = weight / 1000,
            };
        }
        private void OpenSerialPort(string? serialPort)
        {
            try
            {
                // A session already open is closed before `AbrePorta` runs again, which keeps at
                // most one session per instance.
                if (this.IsSerialPortOpened || this.CurrentSerialPort != serialPort)
                {
                    CloseSerialPort();
                }

                // Opens the port number at the speed, data bits and parity named by the enum
                // members. A zero return is treated as failure and reaches the general catch
                // below, which closes the port and wraps the message.
                if(ToledoInterop.AbrePorta(Convert.ToInt32(serialPort), (int)SerialPortSpeedEnum.Speed_4800, (int)SerialPortDataBitsEnum.DataBits_7,(int)SerialPortParityEnum.Paridad_EVEN) == 0)
                    throw new InvalidOperationException("Não foi possível abrir a porta serial");

                IsSerialPortOpened = true;
                this.CurrentSerialPort = serialPort;
            }
            catch (ExternalException ex)
            {
                // Closing on failure resets `IsSerialPortOpened`, so the next read starts from a
                // closed state.
                CloseSerialPort();
                throw new ExternalException($"Ocorreu um erro na comunicação com a biblioteca LePeso.dll. Favor entrar em contato com o suporte. HRESULT: {ex.ErrorCode}", ex);
            }
            catch (Exception ex)
            {
                CloseSerialPort();
                throw new Exception($"Não foi possível abrir a porta serial. Erro: {ex.Message}", ex);
            }
        }

        private void CloseSerialPort()
        {
            try
            {
                ToledoInterop.FechaPorta();
                IsSerialPortOpened = false;
            }
            catch (ExternalException ex)
            {
                throw new ExternalException($"Ocorreu um erro na comunicação com a biblioteca LePeso.dll. Favor entrar em contato com o suporte. HRESULT: {ex.ErrorCode}", ex);
            }
            catch (Exception ex)
            {
                throw new Exception($"Não foi possível fechar a porta serial. Erro: {ex.Message}", ex);
            }
        }

        public override void LoadProducts(ScaleLoadProduct products)
        {
            throw new NotImplementedException();
        }
    }
}
