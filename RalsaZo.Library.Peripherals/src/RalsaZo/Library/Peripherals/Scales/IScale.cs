using RalsaZo.Library.Peripherals.Models;
using RalsaZo.Library.Peripherals.Models.Responses;

namespace RalsaZo.Library.Peripherals.Scales
{
    /// <summary>
    /// Methods may throw on driver failures; ReadWeight blocks while it waits for the scale, so
    /// callers should keep it off UI threads.
    /// </summary>
    public interface IScale
    {
        /// <summary>
        /// Configura a balança, selecionando a porta serial e o modelo
        /// </summary>
        public abstract void Configure(ScaleConfiguration configuration);

        /// <summary>
        /// Realiza a leitura do peso da balança. Função bloqueante.
        /// </summary>
        public abstract ScaleReadWeightResponse ReadWeight();

        /// <summary>
        /// Envia os dados do produto para a balança.
        /// Deixando salvos na balança para leitura automática externa.
        /// </summary>
        public abstract void LoadProducts(ScaleLoadProduct products);
    }
}
