// Stand-in for Photon (ExitGames.Client.Photon): its Hashtable, the key/value table that Photon
// events and properties carry. A real table: the indexer gives null for a missing key.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }

        public bool Contains(object key)
        {
            return ContainsKey(key);
        }
    }
}
