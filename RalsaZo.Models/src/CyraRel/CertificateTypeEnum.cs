namespace CyraRel.Models
{
    public enum CertificateTypeEnum
    {
        /// <summary>
        /// None is first, so an unset value reads as None.
        /// </summary>
        None,
        A1,
        A3,
        CerFile
    }
}
