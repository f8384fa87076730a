using Microsoft.Extensions.Configuration;
using RalsaZo.InvoiceIssuer.Models.Fiscal;

namespace RalsaZo.InvoiceIssuer.Models.Constructor.Base
{
    /// <summary>
    /// Classe abstrata base para admnistrar as configurações e propriedades que define a invoice
    /// </summary>
    public abstract class BaseAutonomous
    {
        /// <summary>
        /// Invoice
        /// </summary>
        public Models.Fiscal.Invoice _invoice { get; private set; }

        /// <summary>
        /// Subclasses read this in Create; it is public and can be replaced after construction.
        /// </summary>
        public IConfiguration configuration;

        /// <summary>
        /// Both values are stored as given, with no null check.
        /// </summary>
        public BaseAutonomous(Invoice invoice, IConfiguration configuration)
        {
            this._invoice = invoice;
            this.configuration = configuration;
        }

        /// <summary>
        /// Métodos que cria a invoice
        /// </summary>
        public abstract BaseAutonomous Create();
    }
}
