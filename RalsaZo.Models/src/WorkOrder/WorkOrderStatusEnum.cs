using Ardalis.SmartEnum;

namespace RalsaZo.Models.WorkOrder
{
    /// <summary>
    /// Values 3 and 4 are not used, and there is no zero member, so default(WorkOrderStatusEnum)
    /// matches no status.
    /// </summary>
    public enum WorkOrderStatusEnum
    {
        Orçamento = 1,

        Aprovado = 2,

        /// <summary>
        /// Principalmente para serviços que necessitem de agendamentos e estejam fora do turno programado 
        /// </summary>
        Atrasado = 5,

        /// <summary>
        /// Finalizado, ordem em que o serviço foi concluido ou todos os produtos foram separados em tempo correto 
        /// </summary>
        Concluido = 6,

        /// <summary>
        /// Ordem de serviço cancelado
        /// </summary>
        Cancelado = 7,

        /// <summary>
        /// NotaFiscal = 8 is the highest status value.
        /// </summary>
        NotaFiscal = 8
    }
}
