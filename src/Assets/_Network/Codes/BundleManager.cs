using System;
using ExitGames.Client.Photon;

namespace Assets._Network.Codes
{
    /// <summary>
    /// Makes the bundles of shared values. Their values are kept in a Photon table as the room's
    /// properties would be; offline the game master's change comes back at once.
    /// </summary>
    public static class BundleManager
    {
        public static IDataBundle NewBundle(int ownerId = 0)
        {
            return new DataBundle();
        }

        private class DataBundle : IDataBundle
        {
            private readonly Hashtable _values = new Hashtable();
            private Action<BundleProperty, object, Type> _onChange = delegate { };

            public void addOnChangeEvent(BundleProperty property, Action<BundleProperty, object, Type> onChange)
            {
                _onChange += (changed, value, type) =>
                {
                    if (changed == property)
                    {
                        onChange(changed, value, type);
                    }
                };
            }

            public int getInt(BundleProperty property)
            {
                object value = _values[property];
                return value == null ? 0 : (int)value;
            }

            public void setInt(BundleProperty property, int value)
            {
                _values[property] = value;
                _onChange(property, value, typeof(int));
            }

            public float getFloat(BundleProperty property)
            {
                object value = _values[property];
                return value == null ? 0f : (float)value;
            }

            public void setFloat(BundleProperty property, float value)
            {
                _values[property] = value;
                _onChange(property, value, typeof(float));
            }
        }
    }
}
