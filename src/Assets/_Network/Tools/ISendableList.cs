using System.Collections.Generic;

namespace Assets._Network.Tools
{
    /// <summary>A list kept as a byte-keyed table, so it can be sent and updated by its changes.</summary>
    public interface ISendableList<T>
    {
        byte Count { get; }

        T this[byte index] { get; }

        Dictionary<byte, object> InternalDictionary { get; }

        void Add(T value);

        void Clear();

        void RemoveAt(byte i);

        void UpdateProperties(Dictionary<byte, object> properties);
    }
}
