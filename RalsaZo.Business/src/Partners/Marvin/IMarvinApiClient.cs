using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Library.TEF;
using RalsaZo.Models.Common;
using System.Collections.Concurrent;
using RalsaZo.Models.Partners.Marvin;
using System.Drawing.Imaging;

namespace RalsaZo.Business.Partners.Marvin
{
}
