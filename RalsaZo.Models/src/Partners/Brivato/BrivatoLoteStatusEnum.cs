/*
 * Batch processing states numbered 1 to 4 with Portuguese Description text; 0, the default, is no
 * member, and "EmProcessamento" is written without a space.
 */
using RalsaZo.Models.Common;
using System.ComponentModel;

namespace RalsaZo.Models.Partners.Brivato
{
    [IgnoreAngularGenerator]
    public enum BrivatoLoteStatusEnum
    {
        [Description("Aguardando Processamento")]
        AwaitingProcessing = 1,
        
        [Description("EmProcessamento")]
        Processing = 2,

        [Description("Concluído")]
        Finished = 3,

        [Description("Erro")]
        Error = 4
    }
}
