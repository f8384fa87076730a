using System.Collections.Generic;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;

namespace RalsaZo.Interoperability.Wrappers.PKCS11
{
    /// <summary>
    /// A vendor PKCS#11 module (the token's library), through Pkcs11Interop.
    /// </summary>
    public class PKCS11Library
    {
        /// <summary>
        /// A module is initialized once per process (C_Initialize), so loaded modules are kept by path.
        /// </summary>
        private static readonly Dictionary<string, IPkcs11Library> _loadedLibraries = new Dictionary<string, IPkcs11Library>();

        private readonly IPkcs11Library _pkcs11Library;

        public string LibraryPath { get; private set; }

        public PKCS11Library(string vendorLibraryPath)
        {
            LibraryPath = vendorLibraryPath;
            lock (_loadedLibraries)
            {
                if (!_loadedLibraries.TryGetValue(vendorLibraryPath, out _pkcs11Library))
                {
                    var factories = new Pkcs11InteropFactories();
                    _pkcs11Library = factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, vendorLibraryPath, AppType.MultiThreaded);
                    _loadedLibraries.Add(vendorLibraryPath, _pkcs11Library);
                }
            }
        }

        /// <summary>
        /// The initialized tokens present, each with an open session; logged in as user when a PIN is given.
        /// </summary>
        public IList<PKCS11Token> ListTokens(string pinValue)
        {
            var tokens = new List<PKCS11Token>();
            foreach (var slot in _pkcs11Library.GetSlotList(SlotsType.WithTokenPresent))
                if (slot.GetTokenInfo().TokenFlags.TokenInitialized)
                    tokens.Add(new PKCS11Token(this, slot, pinValue));
            return tokens;
        }
    }
}
