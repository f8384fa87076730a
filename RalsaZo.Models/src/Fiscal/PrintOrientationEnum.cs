namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// Values are explicit and jump from 22 to 167; no member is 0. The first four apply to NF-e,
    /// the last two to NFC-e.
    /// </summary>
    public enum PrintOrientationEnum
    {
        /// <summary>
        /// Orientação de impressão Retrato (NF-e)
        /// </summary>
        Retrato = 21,

        /// <summary>
        /// Orientação de impressão Paisagem (NF-e)
        /// </summary>
        Paisagem = 22,

        /// <summary>
        /// Sem geração de DANFE (NF-e)
        /// </summary>
        SemgeracaodeDANFE = 167,

        /// <summary>
        /// DANFE Simplificado, quando possível, etc. (NF-e)
        /// </summary>
        DANFESimplificado = 168,

        /// <summary>
        /// DANFE NFC-e (NFC-e)
        /// </summary>
        DANFENFCe = 169,

        /// <summary>
        /// DANFE NFC-e em mensagem eletrônica (NFC-e)
        /// </summary>
        DANFENFCeemmensagem = 170,
        DANFE_Portrait = 171,
        DANFE_Thermic_80mm = 172,
        /// <summary>
        /// Landscape CT-e print (tpImp 2); the value is a guess: AutonomousCTe prints every ID but 21 in landscape.
        /// </summary>
        PaisagemLotada = 22,
    }
}
