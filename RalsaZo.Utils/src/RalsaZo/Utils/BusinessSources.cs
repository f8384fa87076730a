namespace RalsaZo.Utils
{
    /// <summary>
    /// Install source ids (InstallAttributes.SourceId) of the partners that get their own domains,
    /// e-mail addresses and templates. VIVO is 89, the id the helpers also name by number; the
    /// others are ids of the white-label list in InstallAttributes.IsWhiteLabel.
    /// </summary>
    public static class BusinessSources
    {
        public const int GESTAO_MEI = 46;
        public const int WAVE = 57;
        public const int CYLENO = 64;
        public const int FENVALIX = 74;
        public const int GESTOR_RECIFE = 78;
        public const int VIVO = 89;
        public const int TERRA = 93;
        public const int BRABEDOR = 94;
        public const int CLARO = 100;
        public const int GARNERO = 103;
    }
}
