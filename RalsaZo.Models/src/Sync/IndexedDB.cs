/*
 * Describes a database by name and version as a list of object stores, each naming its key and a
 * list of indexes.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Converters;

namespace RalsaZo.Models.Sync
{
    public class IndexedDB
    {
        public int Version { get; set; }
        public string Name { get; set; }
        public List<ObjectStore> ObjectStores { get; set; }
    }

    public class ObjectStore
    {
        public string Name { get; set; }
        public string Key { get; set; }
        public List<ObjectStoreIndex> Indexes { get; set; }
    }

    public class ObjectStoreIndex
    {
        public string Name { get; set; }
        /// <summary>
        /// An index may span several keys, so Keys is an array rather than one string.
        /// </summary>
        public string[] Keys { get; set; }
        public IDBIndexParameters Parameters { get; set; }
    }



}
