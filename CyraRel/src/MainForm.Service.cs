/*
 * Supplies the partial StartServiceHost: the given host starts with the Message service type and
 * its IMessage contract.
 */
using RalsaZo.Library.WCF;

namespace CyraRel
{
    public partial class MainForm
    {
        partial void StartServiceHost(TransferServiceHost serviceHost)
        {
            serviceHost.Start(typeof(Service.Message), typeof(Service.IMessage));
        }
    }
}
