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
    /// <summary>
    /// Reads weight only; unit price and total stay zero in the response.
    /// </summary>
    public class ToledoSerialScale : BaseScale
    {
        private bool _serialPortOpened = false;

        public bool IsSerialPortOpened { get => _serialPortOpened; private set => _serialPortOpened = value; }
        public string? CurrentSerialPort { get => this._currentSerialPort; private set => this._currentSerialPort = value; }

        public override void Configure(ScaleConfiguration configuration)
        {
            try
            {
                // Keeps only the digits of the port name, so "COM3" becomes "3", which is then
                // passed to the driver as a port number.
                Regex regex = new("[^\\d]");
                // A null SerialPort throws here and is reported as a configuration failure.
                this.CurrentSerialPort = regex.Replace(configuration.SerialPort!, "");
            }
            catch (ExternalException excr)
            {
                throw new ExternalException($"Ocorreu um erro na comunicação com a biblioteca LePeso.dll. Favor entrar em contato com o suporte. HRESULT: {excr.ErrorCode}", excr);
            }
            catch (Exception ecr)
            {
                throw new Exception($"Não foi possível configurar a balança. Erro: {ecr.Message}", ecr);
            }
        }

        public override ScaleReadWeightResponse ReadWeight()
        {
            try
            {
                OpenSerialPort(this.CurrentSerialPort);
                // The driver is given the folder that holds this assembly.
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
            catch (ExternalException excr)
            {
                throw new Exception($"Ocorreu um erro na comunicação com a biblioteca LePeso.dll. Favor entrar em contato com o suporte. HRESULT: {excr.ErrorCode}", excr);
            }
            catch (InvalidOperationException iec)
            {
                throw new Exception(iec.Message);
            }
            catch (Exception ecr)
            {
                throw new Exception($"Não foi possível ler o peso. Erro: {ecr.Message}", ecr);
            }
        }

        private ScaleReadWeightResponse ParseReadWeightResponse(byte[] DadosPeso) 
        {
            if (DadosPeso.Length != 6)
            {
                throw new ArgumentException("Resposta da balança está em um formato não reconhecido");
            }

            // Each byte maps straight to one char, so the six bytes must be ASCII digits for the
            // parse to succeed.
            string strWeight = ToledoInterop.ListaBytesParaString(DadosPeso);

            CultureInfo culture = new("pt-BR");

            // Unparseable data yields zero weight rather than an exception.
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
                if (this.IsSerialPortOpened || this.CurrentSerialPort != serialPort)
                {
                    CloseSerialPort();
                }

                // Convert.ToInt32 turns a null port into zero and throws FormatException on an
                // empty string; the port runs at 4800 baud, 7 data bits, even parity.
                if(ToledoInterop.AbrePorta(Convert.ToInt32(serialPort), (int)SerialPortSpeedEnum.Speed_4800, (int)SerialPortDataBitsEnum.DataBits_7,(int)SerialPortParityEnum.Paridad_EVEN) == 0)
                    throw new InvalidOperationException("Não foi possível abrir a porta serial");

                IsSerialPortOpened = true;
                this.CurrentSerialPort = serialPort;
            }
            catch (ExternalException excr)
            {
                CloseSerialPort();
                throw new ExternalException($"Ocorreu um erro na comunicação com a biblioteca LePeso.dll. Favor entrar em contato com o suporte. HRESULT: {excr.ErrorCode}", excr);
            }
            catch (Exception ecr)
            {
                CloseSerialPort();
                throw new Exception($"Não foi possível abrir a porta serial. Erro: {ecr.Message}", ecr);
            }
        }

        private void CloseSerialPort()
        {
            try
            {
                ToledoInterop.FechaPorta();
                IsSerialPortOpened = false;
            }
            catch (ExternalException excr)
            {
                throw new ExternalException($"Ocorreu um erro na comunicação com a biblioteca LePeso.dll. Favor entrar em contato com o suporte. HRESULT: {excr.ErrorCode}", excr);
            }
            catch (Exception ecr)
            {
                throw new Exception($"Não foi possível fechar a porta serial. Erro: {ecr.Message}", ecr);
            }
        }

        public override void LoadProducts(ScaleLoadProduct products)
        {
            throw new NotImplementedException();
        }
    }
}
