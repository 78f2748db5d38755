/*
 * Wraps a SendableList and mirrors each change into modified as key-to-value entries, where null
 * means the key is gone. This is the form that SendableList.UpdateProperties applies.
 */
using System.Collections.Generic;
using Assets._Debug;

namespace Assets._Network.Tools
{
    public class ListSender<T> : ISendableList<T> where T : class
    {
        private readonly SendableList<T> list;
        public Dictionary<byte, object> modified;

        public ListSender(SendableList<T> list)
        {
            this.list = list;
            modified = new Dictionary<byte, object>();
        }

        public void Add(T value)
        {
            modified[list.Count] = value;
            list.Add(value);
        }

        public void Clear()
        {
            // Every existing key is recorded as null so the peer removes them all; the nulls
            // already recorded for removed keys stay.
            foreach (var pair in list.internalDictionary)
            {
                modified[pair.Key] = null;
            }

            list.Clear();
        }

        public byte Count
        {
            get { return list.Count; }
        }

        public void RemoveAt(byte i)
        {
            // SendableList fills slot i with the last element. So the new value at i is recorded
            // unless i was the last key, and the vacated last key is recorded as null. Example:
            // with three items, RemoveAt(0) records 0 = old item 2 and 2 = null.
            list.RemoveAt(i);
            if (i != list.Count)
            {
                modified[i] = list[i];
            }

            modified[list.Count] = null;
        }

        public T this[byte index]
        {
            get { return list[index]; }
        }

        public void UpdateProperties(Dictionary<byte, object> properties)
        {
            list.UpdateProperties(properties);
        }

        public Dictionary<byte, object> InternalDictionary
        {
            get { return list.internalDictionary; }
        }
    }
}
