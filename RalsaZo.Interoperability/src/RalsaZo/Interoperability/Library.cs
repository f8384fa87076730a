namespace RalsaZo.Interoperability
{
    /// <summary>
    /// Indica alguma biblioteca que deve ser resolvida em algum método como <see cref="Resolver.ResolveApplicationLibrary(Library)"/>.
    /// </summary>
    public enum Library
    {
        /// <summary>
        /// [Win] Indica a inclusão da biblioteca CURL instalada (libcurl.dll / libcurl.so).
        /// </summary>
        CURL,

        /// <summary>
        /// [Win] Indica a inclusão do engine PKCS#11 da CURL instalada (libcurl-pkcs11.dll).
        /// </summary>
        PKCS11Engine,

        /// <summary>
        /// [Win] Indica a inclusão da biblioteca de acesso ao token (eToken / safenet).
        /// </summary>
        PKCS11Module
    }
}
