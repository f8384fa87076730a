/*
 * Base for the serial scale drivers. Subclasses set `_currentSerialPort` in `Configure` and use it
 * in `ReadWeight`. `Create` maps a model to its driver, and `TestCommunication` runs one
 * configure-and-read cycle against a given port.
 */
using RalsaZo.Library.Peripherals.Models;
using RalsaZo.Library.Peripherals.Models.Responses;
using RalsaZo.Library.Peripherals.Scales.Toledo.POP;
using RalsaZo.Library.Peripherals.Scales.Urano.POP;

namespace RalsaZo.Library.Peripherals.Scales
{
    public abstract class BaseScale : IScale
    {
        internal string? _currentSerialPort;

        public abstract void Configure(ScaleConfiguration configuration);

        public abstract void LoadProducts(ScaleLoadProduct products);

        public abstract ScaleReadWeightResponse ReadWeight();

        /// <summary>
        /// Returns null for any model other than `ToledoPrix` and `UranoPOP`, so callers must check
        /// for null before use.
        /// </summary>
        public static BaseScale? Create(ScaleModelsEnum model)
        {
            switch (model)
            {
                case ScaleModelsEnum.ToledoPrix:
                    return new ToledoSerialScale();
                case ScaleModelsEnum.UranoPOP:
                    return new UranoSerialScale();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Realiza o teste de comunicação da portal serial. Retorna true caso tenha sucesso.
        /// </summary>
        public bool TestCommunication(string port)
        {
            try
            {
                Configure(new ScaleConfiguration { SerialPort = port });
                ReadWeight();
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                // Runs on success and on failure, so a test leaves no port stored on this
                // instance; `Configure` must be called again before the next `ReadWeight`.
                this._currentSerialPort = null;
            }
        }
    }
}
