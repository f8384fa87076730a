/*
 * Tab log events; Open is 1 and the rest count up to ItemCancel at 6.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Pos
{
    public enum BartabLogType
    {
        Open = 1,
        Close,
        Cancel,
        Send,
        ItemAdd,
        ItemCancel,
    }
}
