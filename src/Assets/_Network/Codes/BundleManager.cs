/*
 * Keeps shared game values in named bundles and carries every change to the other players over
 * Photon. A bundle's key comes from its owner id, its BundleType or nothing, and all its events
 * carry that key. Set stores the value locally, runs the change handlers and raises a
 * BundleEventCode event holding key, property and value. Every bundle listens for these events and
 * applies those that carry its own key, without raising them again. In offline mode no event is
 * sent, so values stay local.
 */
using System;
using Assets._Network.Photon;
using ExitGames.Client.Photon;

namespace Assets._Network.Codes
{
    /// <summary>
    /// Makes the bundles of shared values: a hero's, a map script's (by type) or the match's. Their
    /// values are kept in a Photon table as the room's properties would be; the game master's
    /// change comes back at once and reaches the other players of the room as an event.
    /// </summary>
    public static class BundleManager
    {
        /// <summary>
        /// Every bundle event is raised with this code, and OnEvent ignores events with any other
        /// code.
        /// </summary>
        public const byte BundleEventCode = 2;

        public static IDataBundle NewBundle(int ownerId)
        {
            // Owner 7 gives the key "owner7"; bundles made for the same owner receive each other's
            // changes.
            return new DataBundle("owner" + ownerId);
        }

        public static IDataBundle NewBundle(BundleType type)
        {
            // The enum name is the key, so all bundles of one BundleType share their changes.
            return new DataBundle(type.ToString());
        }

        public static IDataBundle NewBundle()
        {
            // Every bundle made this way has the same key, so all of them share their changes.
            return new DataBundle(string.Empty);
        }

        private class DataBundle : IDataBundle
        {
            private readonly string _key;
            private readonly PhotonGame _photon;
            private readonly Hashtable _values = new Hashtable();
            /// <summary>
            /// Starts as an empty delegate so Apply can call it without a null check.
            /// </summary>
            private Action<BundleProperty, object, Type> _onChange = delegate { };

            public DataBundle(string key)
            {
                _key = key;
                // In offline mode _photon stays null, so Set only applies locally and no events
                // are received.
                if (!NetworkManager.isOfflineMode)
                {
                    _photon = NetworkManager.instance.PhotonGame;
                    _photon.onEvent += OnEvent;
                }
            }

            public void addOnChangeEvent(BundleProperty property, Action<BundleProperty, object, Type> onChange)
            {
                // Each call wraps the handler in a filter on its property; several handlers per
                // property run in the order they were added.
                _onChange += (changed, value, type) =>
                {
                    if (changed == property)
                    {
                        onChange(changed, value, type);
                    }
                };
            }

            public int getInt(BundleProperty property, int defaultValue = 0)
            {
                object value = _values[property];
                // A missing property gives the default; a stored value must be a boxed int or the
                // cast throws.
                return value == null ? defaultValue : (int)value;
            }

            public void setInt(BundleProperty property, int value)
            {
                Set(property, value);
            }

            public float getFloat(BundleProperty property, float defaultValue = 0f)
            {
                object value = _values[property];
                return value == null ? defaultValue : (float)value;
            }

            public void setFloat(BundleProperty property, float value)
            {
                Set(property, value);
            }

            private void Set(BundleProperty property, object value)
            {
                // Applied locally first, so the sender sees its own change at once and does not
                // depend on the event returning.
                Apply(property, value);
                if (_photon != null)
                {
                    _photon.loadBalancingPeer.OpRaiseEvent(BundleEventCode, new object[] { _key, property, value });
                }
            }

            private void Apply(BundleProperty property, object value)
            {
                _values[property] = value;
                // value.GetType() needs a non-null value; the public setters only pass boxed ints
                // and floats.
                _onChange(property, value, value.GetType());
            }

            private void OnEvent(EventData photonEvent)
            {
                var content = photonEvent.CustomData as object[];
                // The code is tested before content is indexed, so events with other codes and
                // other data are never read as bundle data.
                if (photonEvent.Code == BundleEventCode && (string)content[0] == _key)
                {
                    // Goes to Apply, not Set, so a received change is never raised again and
                    // cannot bounce between players.
                    Apply((BundleProperty)content[1], content[2]);
                }
            }
        }
    }
}
