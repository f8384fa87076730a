/*
 * Gives access to JustaBusiness by resolving it from the service provider when asked, instead of
 * receiving it through the constructor. JustaBusiness itself takes a JustaMediator in its
 * constructor, so this indirection keeps the two constructors from requiring each other.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace RalsaZo.Business.Partners.Justa
{
    /// <summary>
    /// Acionar o Justa
    /// </summary>
    public class JustaMediator
    {
        private readonly IServiceProvider serviceProvider;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceProvider"></param>
        public JustaMediator(
            IServiceProvider serviceProvider
        )
        {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Business
        /// </summary>
        private JustaBusiness JustaBusiness
        {
            get
            {
                // GetRequiredService throws when JustaBusiness is not registered. Each read
                // resolves again, so whether the same instance returns depends on its registered
                // lifetime.
                return serviceProvider.GetRequiredService<JustaBusiness>();
            }
        }
    }
}
