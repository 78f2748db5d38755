/*
 * Stores a list as a dictionary keyed by byte index 0..Count-1. Removal keeps the keys contiguous
 * by moving the last element into the gap. UpdateProperties applies received entries, where a null
 * value deletes its key.
 */
using System;
using System.Collections.Generic;
using Assets._Debug;

namespace Assets._Network.Tools
{
    public class SendableList<T> : ISendableList<T> where T : class
    {
        public Dictionary<byte, object> internalDictionary;

        public SendableList()
        {
            internalDictionary = new Dictionary<byte, object>();
        }

        public void Add(T value)
        {
            // The next key is Count. That key can already be taken when received updates left a
            // gap below it, and after the warning the write overwrites that entry.
            if (internalDictionary.ContainsKey((byte) internalDictionary.Count))
            {
                DebugManager.LogWarning("Duplicate key w SendableList !");
            }
            internalDictionary[(byte) internalDictionary.Count] = value;
        }

        public void Clear()
        {
            internalDictionary.Clear();
        }

        public byte Count
        {
            get { return (byte) internalDictionary.Count; }
        }

        public void RemoveAt(byte i)
        {
            // Order is not kept, because the last element moves into slot i. Example: with keys 0,
            // 1 and 2, RemoveAt(0) puts item 2 at key 0 and deletes key 2.
            var key = (byte) (internalDictionary.Count - 1);

            internalDictionary[i] = internalDictionary[key];
            internalDictionary.Remove(key);
        }

        public T this[byte index]
        {
            get
            {
                // An index at or past Count returns null without logging. A missing key below
                // Count logs an error and also returns null.
                if (internalDictionary.Count <= index)
                {
                    return null;
                }

                object result;
                if (internalDictionary.TryGetValue(index, out result))
                {
                    return (T) result;
                }

                DebugManager.LogError("No key in SendableList", this);
                return null;
            }
        }

        public void UpdateProperties(Dictionary<byte, object> properties)
        {
            foreach (var item in properties)
            {
                DebugManager.Log("Update SendableList key: " + item.Key + " value: " + item.Value);

                if (item.Value != null)
                {
                    internalDictionary[item.Key] = item.Value;
                }
                else
                {
                    if (internalDictionary.ContainsKey(item.Key))
                    {
                        internalDictionary.Remove(item.Key);
                    }
                }
            }
        }

        public Dictionary<byte, object> InternalDictionary
        {
            get { return this.internalDictionary; }
        }
    }
}
