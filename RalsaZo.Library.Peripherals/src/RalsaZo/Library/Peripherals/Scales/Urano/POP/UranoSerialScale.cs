/*
 * Reads weight, price per kilogram and total price from a serial scale through the native
 * LePeso.dll functions. `Configure` sets the driver's operation mode and model, then stores the
 * port name unchanged in the shared `_currentSerialPort`. Each `ReadWeight` opens that port, reads
 * a fixed-width text record, slices it into three pt-BR decimals and closes the port. Native
 * errors are rethrown with the HRESULT in the message. Other errors are wrapped with Portuguese
 * messages. `LoadProducts` throws `NotImplementedException`.
 */
using RalsaZo.Library.Peripherals.Models;
using RalsaZo.Library.Peripherals.Models.Responses;
using RalsaZo.Library.Peripherals.Scales.Urano;
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace RalsaZo.Library.Peripherals.Scales.Urano.POP
{
    public class UranoSerialScale : BaseScale
    {
        private bool _serialPortOpened = false;

        public bool IsSerialPortOpened { get => _serialPortOpened; private set => _serialPortOpened = value; }
        public string? CurrentSerialPort { get => this._currentSerialPort; private set => this._currentSerialPort = value; }

        public override void Configure(ScaleConfiguration configuration)
        {
            try
            {
                // Both driver calls run before the port is stored. If either throws, the configure
                // message is raised and `CurrentSerialPort` keeps its earlier value.
                UranoInterop.AlteraModoOperacao(0);
                UranoInterop.AlteraModeloBalanca(3);
                // The name is kept as given, for example "COM3", because `AbrePortaSerial` takes
                // the port name as a string.
                this.CurrentSerialPort = configuration.SerialPort;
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
                // A null pointer from the driver yields a null string. Reading its `Length` in the
                // parser then throws, and that error is rethrown with the "ler o peso" message.
                string formattedResponse = UranoInterop.LePeso();
                var result = ParseReadWeightResponse(formattedResponse);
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
        /// Expects exactly 55 characters. The weight is at index 17 (length 7), the price per
        /// kilogram at 29 (length 8) and the total price at 42 (length 8). `Trim` is needed because
        /// `AllowDecimalPoint` rejects surrounding spaces: "  1,250" becomes 1.250 with the pt-BR
        /// comma. Unlike the Toledo parser, the weight is not divided by 1000. Any field with a
        /// sign, a dot or other text parses as 0.
        /// </summary>
        private ScaleReadWeightResponse ParseReadWeightResponse(string rawResponse)
        {

            if (rawResponse.Length != 55)
            {
                throw new ArgumentException("Resposta da balança está em um formato não reconhecido");
            }

            string rawWeight = rawResponse.Substring(17, 7).Trim();
            string rawPricePerKilogram = rawResponse.Substring(29, 8).Trim();
            string rawTotalPrice = rawResponse.Substring(42, 8).Trim();

            CultureInfo culture = new CultureInfo("pt-BR");

            decimal.TryParse(rawWeight, NumberStyles.AllowDecimalPoint, culture, out decimal weight);
            decimal.TryParse(rawPricePerKilogram, NumberStyles.AllowDecimalPoint, culture, out decimal pricePerKilogram);
            decimal.TryParse(rawTotalPrice, NumberStyles.AllowDecimalPoint, culture, out decimal totalPrice);

            return new ScaleReadWeightResponse
            {
                Weight = weight,
                PricePerKilogram = pricePerKilogram,
                TotalPrice = totalPrice
            };
        }

        private void OpenSerialPort(string serialPort)
        {
            try
            {
                // Closes any open session before `AbrePortaSerial` is called again.
                if (this.IsSerialPortOpened || this.CurrentSerialPort != serialPort)
                {
                    CloseSerialPort();
                }

                // A zero result from the driver is treated as failure. It reaches the general
                // catch below, which closes the port and wraps the message.
                if (UranoInterop.AbrePortaSerial(serialPort) == 0)
                    throw new InvalidOperationException("Não foi possível abrir a porta serial");

                IsSerialPortOpened = true;
                this.CurrentSerialPort = serialPort;
            }
            catch (ExternalException ex)
            {
                CloseSerialPort();
                throw new ExternalException($"Ocorreu um erro na comunicação com a biblioteca LePeso.dll. Favor entrar em contato com o suporte. HRESULT: {ex.ErrorCode}", ex);
            }
            catch (Exception ex)
            {
                CloseSerialPort();
                throw new Exception($"Não foi possível abrir a porta serial. Erro: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// `IsSerialPortOpened` is cleared once `FechaPortaSerial` returns without throwing.
        /// </summary>
        private void CloseSerialPort()
        {
            try
            {
                UranoInterop.FechaPortaSerial();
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
