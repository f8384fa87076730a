using RalsaZo.DataAccess.Billing;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Library.TEF;
using RalsaZo.Models.Billing;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Airvend;
using RalsaZo.Models.Sisloja;
using System.Collections.Concurrent;
using Constants = RalsaZo.Constants;
using RalsaZo.Models.Partners.Marvin;
using System.Drawing.Imaging;

namespace RalsaZo.Business.Partners.Marvin
{
}
