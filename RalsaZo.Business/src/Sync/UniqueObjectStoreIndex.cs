namespace RalsaZo.Models.Sync
{
    /// <summary>
    /// Index parameters of an IndexedDB index whose key must be unique in its store.
    /// </summary>
    public class UniqueObjectStoreIndex : IDBIndexParameters
    {
        public bool unique { get { return true; } }
        public bool multiEntry { get { return false; } }
    }
}
