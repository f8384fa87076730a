namespace RalsaZo.Models.RalsaZoQueue
{
    /*
    None = 0
    Incluido = 1        queue 1
    Processando = 2     ResponseService.Status = 2       
    Processado = 3      ResponseService.Status = 3
    ResultadoObtido = 4 ResponseService.Status = 4
    */
    public enum QueueStatusEnum
    {
        /// <summary>
        /// Values mirror ResponseService.Status as given in the comment above.
        /// </summary>
        None = 0,
        Incluido = 1,
        Processando = 2,
        Processado = 3,
        ResultadoObtido = 4
    }
}
